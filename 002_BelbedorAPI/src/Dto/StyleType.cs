/*
 * Paragraph (1) or character (2) style kind; 0 names neither.
 */
using System.Runtime.Serialization;

namespace Belbedor.API.Dto
{
    [DataContractAttribute]
    public enum StyleType
    {
        [EnumMember] Paragraph = 1,
        [EnumMember] Character = 2
    }
}
