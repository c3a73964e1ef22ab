using System;
using System.Runtime.Serialization;

namespace Belbedor.API.Dto
{
    /// <summary>
    /// A hyperlink to a singleton object that represents a call to a URL (web
    /// address)
    /// </summary>
    [Serializable]
    [DataContract]
    public class HyperlinkWebTarget
    {
        /// <summary>
        /// Gets or sets the website address
        /// </summary>
        [DataMember]
        public string Url { get; set; }

        /// <summary>
        /// Gets or sets a description of this hyperlink target
        /// </summary>
        [DataMember]
        public string Description { get; set; }
    }
}
