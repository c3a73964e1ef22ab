/*
 * How suggestions are shown to a reviewer, numbered 1 to 3; the default 0 names no member.
 */
using System.Runtime.Serialization;

namespace Belbedor.API.Dto.Reviewer
{
    /// <summary>
    /// Suggestion display types
    /// </summary>
    [DataContract]
    public enum SuggestionDisplayType
    {
        [EnumMember]readOnlySuggestions = 1,
        [EnumMember]editableSuggestions = 2,
        [EnumMember]noSuggestions = 3
    }
}
