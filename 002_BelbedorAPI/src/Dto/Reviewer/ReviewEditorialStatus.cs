/*
 * Serializable editorial outcome of a review item; notEdited is 0 and the default.
 */
using System.Runtime.Serialization;

namespace Belbedor.API.Dto.Reviewer
{
    [DataContractAttribute]
    public enum ReviewEditorialStatus
    {
        [EnumMember]
        notEdited,
        [EnumMember]
        accepted,
        [EnumMember]
        rejected
    }
}
