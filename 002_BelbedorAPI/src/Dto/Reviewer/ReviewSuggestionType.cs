/*
 * Kinds of reviewer suggestion, numbered 1 to 9 with no zero member; the lowercase names serialize
 * as written, so renaming one changes the serialized value.
 */
using System.Runtime.Serialization;

namespace Belbedor.API.Dto.Reviewer
{
    /// <summary>
    /// Suggestion Types
    /// </summary>
    [DataContract]
    public enum ReviewSuggestionType
    {
        [EnumMember]insert = 1,
        [EnumMember]delete = 2,
        [EnumMember]comment = 3,
        [EnumMember]replace = 4,
        [EnumMember]reply = 5,
        [EnumMember]agree = 6,
        [EnumMember]disagree = 7,
        [EnumMember]accept = 8,
        [EnumMember]reject = 9
    }
}
