/*
 * Roles a participant can hold in a review, numbered 1 to 3; 0 names no role.
 */
using System.Runtime.Serialization;

namespace Belbedor.API.Dto.Reviewer
{
    /// <summary>
    /// Review Participant Types
    /// </summary>
    [DataContract]
    public enum ReviewParticipantType
    {
        [EnumMember]mandatory = 1,
        [EnumMember]optionalParticipant = 2,
        [EnumMember]editor = 3
    }
}
