using System;
using System.Drawing;
using System.Runtime.Serialization;

namespace Belbedor.API.Dto
{
    /// <summary>
    /// DTO for representing an BelbeDor release state.
    /// </summary>
    [DataContract]
    [Serializable]
    public class ReleaseState
    {
        /// <summary>
        /// Gets and sets the ID of the release state.
        /// </summary>
        [DataMember]
        public int ReleaseStateId { get; set; }

        /// <summary>
        /// Gets and sets the globally unique identifier of the release state.
        /// </summary>
        [DataMember]
        public Guid Guid { get; set; }

        /// <summary>
        /// Gets and sets the name of the release state.
        /// </summary>
        [DataMember]
        public string Name { get; set; }

        /// <summary>
        /// Gets and sets the foreground colour for the release state.
        /// </summary>
        [DataMember]
        public Color ForegroundColor { get; set; }

        /// <summary>
        /// Gets and sets the background color of the release state.
        /// </summary>
        [DataMember]
        public Color BackgroundColor { get; set; }
    }
}
