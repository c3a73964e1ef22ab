using System.Runtime.Serialization;

namespace Belbedor.API.Dto
{
    /// <summary>
    /// Identifies the Type of Label
    /// </summary>
	public enum FileLabelType
	{
        /// <summary>
        /// None, as a new File has it
        /// </summary>
        [EnumMember]
        None = 0,

        /// <summary>
        /// Equation Label
        /// </summary>
        [EnumMember]
        Equation = 1,

        /// <summary>
        /// Figure Label
        /// </summary>
        [EnumMember]
        Figure = 2,

        /// <summary>
        /// Table Label
        /// </summary>
        [EnumMember]
        Table = 3
	}
}
