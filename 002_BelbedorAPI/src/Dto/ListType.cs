/*
 * Serializable list kinds numbered from 1, so a default value of 0 names no member.
 */
using System.Runtime.Serialization;

namespace Belbedor.API.Dto
{
    [DataContract]
    public enum ListType
    {
        [EnumMember] NotList = 1,
        [EnumMember] Bulleted = 2,
        [EnumMember] Numbered = 3,
        [EnumMember] ListContinue = 4
    }
}
