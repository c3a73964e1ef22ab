/*
 * Kinds of structure rule, valued 0 to 17 with ParagraphStyle at 0 as the default; Topic through
 * Book name object kinds.
 */
using System;
using System.Runtime.Serialization;

namespace Belbedor.API.Dto
{
    /// <summary>
    /// Specifies the type of Structure Rule
    /// </summary>
    /// <remarks>Used by StructureRuleBase see <see cref="BelbeDor.ObjectStructureRule"/></remarks>
    [DataContract]
    public enum StructureRuleType
    {
        [EnumMember] ParagraphStyle = 0,
        [EnumMember] CharacterStyle = 1,
        [EnumMember] TextRequired = 2,
        [EnumMember] File = 3,
        [EnumMember] EmbeddedTopic = 4,
        [EnumMember] Hyperlink = 5,
        [EnumMember] Macro = 6,
        [EnumMember] Variable = 7,
        [EnumMember] Table = 8,
        [EnumMember] Group = 9,
        [EnumMember] TableCell = 10,
        /// <summary>
        /// Object kinds start here, but their numbers differ from ObjectType, where Topic is 2, so
        /// casting between the two enums mismatches kinds.
        /// </summary>
        [EnumMember] Topic = 11,
        [EnumMember] TableOfContents = 12,
        [EnumMember] TableOfFigures = 13,
        [EnumMember] Index = 14,
        [EnumMember] Glossary = 15,
        [EnumMember] TitlePage = 16,
        [EnumMember] Book= 17
    }
}
