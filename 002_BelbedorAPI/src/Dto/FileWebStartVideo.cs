#pragma warning disable 1591

using System.Runtime.Serialization;

namespace Belbedor.API.Dto
{
    /// <summary>
    /// Web Output Video Start Options for Files
    /// </summary>
    /// <remarks>Used by File, see <see cref="FileDefinition"/></remarks>
    [DataContract]
    public enum FileWebStartVideo
    {
        /// <summary>
        /// Implicit values 0 to 3. Append new members at the end to keep existing stored values.
        /// </summary>
        [EnumMember] Open,
        [EnumMember] MouseOver,
        [EnumMember] Both,
        [EnumMember] Manual,
    }
}
