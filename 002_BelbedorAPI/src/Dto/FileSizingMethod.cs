using System.Runtime.Serialization;

namespace Belbedor.API.Dto
{
    /// <summary>
    /// File Sizing Method
    /// </summary>
	public enum FileSizingMethod
	{
        /// <summary>
        /// None, as a new File has it
        /// </summary>
        [EnumMember]
        None = 0,

        /// <summary>
        /// Scale
        /// </summary>
        [EnumMember]
        Scale = 1,

        /// <summary>
        /// Size
        /// </summary>
        [EnumMember]
        Size = 2
	}
}
