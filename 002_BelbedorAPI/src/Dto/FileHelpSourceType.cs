using System.Runtime.Serialization;

namespace Belbedor.API.Dto
{
    /// <summary>
    /// Help Source File Type
    /// </summary>
    [DataContract]
	public enum FileHelpSourceType
	{
        /// <summary>
        /// Linked Picture
        /// </summary>
        [EnumMember]
        LinkedPicture = 0,

        /// <summary>
        /// Linked Video
        /// </summary>
        [EnumMember]
        LinkedVideo = 1,

        /// <summary>
        /// Linked Rich Text
        /// </summary>
        [EnumMember]
        LinkedRtf = 2,

        /// <summary>
        /// Linked OLE
        /// </summary>
        [EnumMember]
        LinkedOle = 3,

        /// <summary>
        /// Embedded File
        /// </summary>
        [EnumMember]
        Embedded = 4,

        /// <summary>
        /// Linked URL
        /// </summary>
        [EnumMember]
        LinkedUrl = 6
	}
}
