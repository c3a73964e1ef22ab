/*
 * Serializable output families, numbered 1 to 3; 0 names no member.
 */
using System.Runtime.Serialization;

namespace Belbedor.API.Dto
{
    [DataContractAttribute]
    public enum OutputType
    {
        [EnumMember] Print = 1,
        [EnumMember] Help = 2,
        [EnumMember] Web = 3
    }
}
