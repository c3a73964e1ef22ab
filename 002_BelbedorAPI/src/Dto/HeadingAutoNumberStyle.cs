/*
 * Serializable choices for how headings are auto-numbered; members carry no explicit values, so
 * they count up from None at 0 to Ordinals at 8.
 */
#pragma warning disable 1591

using System.Runtime.Serialization;

namespace Belbedor.API.Dto
{
    /// <summary>
    /// Auto Number Style Options
    /// </summary>
    [DataContract]
    public enum HeadingAutoNumberStyle
    {
        [EnumMember] None,
        [EnumMember] Digits,
        [EnumMember] AlphabeticalLowerCase,
        [EnumMember] AlphabeticalUpperCase,
        [EnumMember] RomanLowerCase,
        [EnumMember] RomanUpperCase,
        [EnumMember] OrdinalsAbbreviated,
        [EnumMember] DigitsText,
        [EnumMember] Ordinals
    }
}
