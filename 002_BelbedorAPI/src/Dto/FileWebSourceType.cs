#pragma warning disable 1591

using System.Runtime.Serialization;

namespace Belbedor.API.Dto
{
    /// <summary>
    /// Web Source Options for Files
    /// </summary>
    /// <remarks>Used by File, see <see cref="FileDefinition"/></remarks>
    [DataContract]
    public enum FileWebSourceType
    {
        /// <summary>
        /// These three take 0, 1 and 2. Values 3 and 4 are unused, and the rest are pinned
        /// explicitly.
        /// </summary>
        [EnumMember] LinkedPicture,
        [EnumMember] LinkedVideo,
        [EnumMember] LinkedHtml,
        [EnumMember] Embedded = 5,
        [EnumMember] LinkedUrl = 6,
    }
}
