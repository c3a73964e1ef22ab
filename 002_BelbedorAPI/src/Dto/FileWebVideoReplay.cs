#pragma warning disable 1591

using System.Runtime.Serialization;

namespace Belbedor.API.Dto
{
    /// <summary>
    /// Web Output Video Replay Options for Files
    /// </summary>
    /// <remarks>Used by File, see <see cref="FileDefinition"/></remarks>
    [DataContract]
    public enum FileWebVideoReplay
    {
        /// <summary>
        /// No member has 0, so a default-initialized value matches neither named option.
        /// </summary>
        [EnumMember] Continuous = 1,
        [EnumMember] Specific = 2,
    }
}
