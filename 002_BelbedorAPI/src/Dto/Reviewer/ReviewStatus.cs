/*
 * Review statuses with explicit values; Pending is 0, so an unset value reads as Pending, and
 * CompletedManually is 4.
 */
using System.Runtime.Serialization;

namespace Belbedor.API.Dto.Reviewer
{
    /// <summary>
    /// Review Statuses
    /// </summary>
    [DataContract]
    public enum ReviewStatus
    {
        [EnumMember]Pending = 0,
        [EnumMember]InProgress = 1,
        [EnumMember]Completed = 2,
        [EnumMember]Cancelled = 3,
        [EnumMember]CompletedManually = 4
    }
}
