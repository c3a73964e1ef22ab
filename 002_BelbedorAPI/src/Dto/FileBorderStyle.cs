using System.Runtime.Serialization;

namespace Belbedor.API.Dto
{
    /// <summary>
    /// HelpEngine File Border Style
    /// </summary>
	public enum FileBorderStyle
	{
        /// <summary>
        /// None
        /// </summary>
        [EnumMember]
        None = 0,

        /// <summary>
        /// Solid (0.75 pt)
        /// </summary>
        [EnumMember]
        Solid0_75pt = 1,

        /// <summary>
        /// Solid (1.5 pt)
        /// </summary>
        [EnumMember]
        Solid1_5pt = 2,
		
        /// <summary>
        /// Solid (2.25 pt)
        /// </summary>
        [EnumMember]
        Solid2_25pt = 3,
		
        /// <summary>
        /// Solid (3 pt)
        /// </summary>
        [EnumMember]
        Solid3pt = 4,
		
        /// <summary>
        /// Solid (4.5 pt)
        /// </summary>
        [EnumMember]
        Solid4_5pt = 5,
		
        /// <summary>
        /// Solid (6 pt)
        /// </summary>
        [EnumMember]
        Solid6pt = 6,
		
        /// <summary>
        /// Double (0.75 pt)
        /// </summary>
        [EnumMember]
        Double0_75pt = 7,
		
        /// <summary>
        /// Double (1.5 pt)
        /// </summary>
        [EnumMember]
        Double1_5 = 8,
		
        /// <summary>
        /// Double (2.25 pt)
        /// </summary>
        [EnumMember]
        Double2_25pt = 9,
		
        /// <summary>
        /// Dotted (0.75 pt)
        /// </summary>
        [EnumMember]
        Dotted0_75pt = 10,
		
        /// <summary>
        /// Dashed (0.75 pt)
        /// </summary>
        [EnumMember]
        Dashed0_75pt = 11
	}
}
