/*
 * Serializable print footnote numbering formats; values are implicit, so Digits is 0 and the
 * default.
 */
using System.Runtime.Serialization;

namespace Belbedor.API.Dto
{
    [DataContract]
    public enum PrintFootnoteNumberFormat
    {
        [EnumMember] Digits,
        [EnumMember] AlphabeticalLowerCase,
        [EnumMember] AlphabeticalUpperCase,
        [EnumMember] RomanLowerCase,
        [EnumMember] RomanUpperCase
    }
}
