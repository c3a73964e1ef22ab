using System.Runtime.Serialization;

namespace Belbedor.API.Dto
{
    /// <summary>
    /// HelpEngine File Position in Relation to Content
    /// </summary>
	public enum FileCaptionPosition
	{
        /// <summary>
        /// Above
        /// </summary>
        [EnumMember]
        Above = 0,

        /// <summary>
        /// Below
        /// </summary>
        [EnumMember]
        Below = 1
	}
}
