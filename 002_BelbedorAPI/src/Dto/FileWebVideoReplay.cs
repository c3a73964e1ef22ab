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
        /// None is 0, the value a new File has.
        /// </summary>
        [EnumMember] None = 0,
        [EnumMember] Continuous = 1,
        [EnumMember] Specific = 2,
    }
}
