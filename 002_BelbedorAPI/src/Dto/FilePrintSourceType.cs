using System.Runtime.Serialization;

namespace Belbedor.API.Dto
{
    /// <summary>
    /// Identifies the print source type
    /// </summary>
    [DataContract]
	public enum FilePrintSourceType
	{
        /// <summary>
        /// Linked picture
        /// </summary>
        [EnumMember]
        LinkedPicture = 0,

        /// <summary>
        /// Linked document
        /// </summary>
        [EnumMember]
        LinkedDocument = 1,

        /// <summary>
        /// Linked OLE
        /// </summary>
        [EnumMember]
        LinkedOle = 2,

        /// <summary>
        /// Embedded object
        /// </summary>
        [EnumMember]
        Embedded = 3,

        /// <summary>
        /// Linked URL
        /// </summary>
        [EnumMember]
        LinkedUrl = 5
	}
}
