/*
 * Review states with explicit values; Unavailable is 0, so an unset field reads as Unavailable.
 */
using System.Runtime.Serialization;

namespace Belbedor.API.Dto.Reviewer
{
    /// <summary>
    /// Review States
    /// </summary>
    [DataContract]
    public enum ReviewState
    {
        [EnumMember]Unavailable = 0,
        [EnumMember]ToBeReviewed = 1,
        [EnumMember]ReviewedByUser = 2,
        [EnumMember]NewReviewNotesAdded = 3,
        [EnumMember]Editorial = 4
    }
}
