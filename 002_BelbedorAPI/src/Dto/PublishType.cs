/*
 * Serializable publish formats with explicit values from Word at 1 to Aspect at 13, so 0 names no
 * format.
 */
using System;
using System.Runtime.Serialization;

namespace Belbedor.API.Dto
{
    /// <summary>
    /// Publish Type Options
    /// </summary>
    /// <remarks>Used by Output, see <see cref="OutputDefinition"/></remarks>
    [DataContract]
    public enum PublishType
    {
        [EnumMember] Word = 1,
        [EnumMember] WinHelp = 2,
        [EnumMember] HTML = 3,
        /// <summary>
        /// No member takes 4; values jump from HTML at 3 to HTMLHelp at 5.
        /// </summary>
        [EnumMember] HTMLHelp = 5,
        [EnumMember] XHTML = 6,
        [EnumMember] JavaHelp = 7,
        [EnumMember] OracleHelp = 8,
        [EnumMember] PDF = 9,
        [EnumMember] DITA = 10,
        [EnumMember] XML = 11,
        [EnumMember] Website = 12,
        [EnumMember] Aspect = 13
    }
}
