/*
 * When print cross-references include the heading; numbered 1 to 3, 0 unnamed.
 */
using System.Runtime.Serialization;

namespace Belbedor.API.Dto
{
    [DataContract]
    public enum PrintCrossReferenceIncludeHeading
    {
        [EnumMember] Never = 1,
        [EnumMember] WhenDifferent = 2,
        [EnumMember] Always = 3
    }
}
