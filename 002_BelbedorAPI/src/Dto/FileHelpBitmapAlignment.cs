using System.Runtime.Serialization;

namespace Belbedor.API.Dto
{
    /// <summary>
    /// File Help Bitmap Alignment
    /// </summary>
    [DataContract]
    public enum FileHelpBitmapAlignment
    {
        /// <summary>
        /// None, as a new File has it
        /// </summary>
        [EnumMember]
        None = 0,

        /// <summary>
        /// Text Character
        /// </summary>
        [EnumMember]
        TextCharacter = 1,

        /// <summary>
        /// Left Margin
        /// </summary>
        [EnumMember]
        LeftMargin = 2,

        /// <summary>
        /// Right Margin
        /// </summary>
        [EnumMember]
        RightMargin = 3
    }
}
