using System.Runtime.Serialization;

namespace Belbedor.API.Dto
{
    /// <summary>
    /// Web Link Options
    /// </summary>
    /// <remarks>Used by LinkOptions, see <see cref="LinkOptions"/></remarks>
    [DataContract]
    public enum WebLinkType
    {
        /// <summary>
        /// Explicit values 1 to 7. Zero is not a valid web link option.
        /// </summary>
        [EnumMember] Default = 1,
        [EnumMember] NewWindow = 2,
        [EnumMember] PopupNative = 3,
        [EnumMember] ExpandBlock = 4,
        [EnumMember] ExpandInline = 5,
        [EnumMember] PopupClick = 6,
        [EnumMember] PopupHover = 7
    }
}
