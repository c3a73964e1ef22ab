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
