/*
 * Serializable print break kinds; implicit values make None 0, the default.
 */
using System.Runtime.Serialization;

namespace Belbedor.API.Dto
{
    [DataContract]
    public enum PrintBreakType
    {
        [EnumMember] None,
        [EnumMember] Page,
        [EnumMember] Column,
        [EnumMember] Section
    }
}
