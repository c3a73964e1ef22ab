#pragma warning disable 1591

using System.Runtime.Serialization;

namespace Belbedor.API.Dto
{
    /// <summary>
    /// Contents Display Options
    /// </summary>
    /// <remarks>Used by Output, see <see cref="ContentsDefinition"/></remarks>
    [DataContract]
    public enum HelpTocDisplayType
    {
        /// <summary>
        /// Explicit values 1 to 5. An unset field (0) matches no display option.
        /// </summary>
        [EnumMember] Popup = 1,
        [EnumMember] DefaultWindow = 2,
        [EnumMember] HeadingOnly = 3,
        [EnumMember] Hide = 4,
        [EnumMember] ExecuteMacro = 5
    }
}
