/*
 * Publish job states with implicit values; Queued is 0, the default, and Pending comes last at 4.
 */
namespace Belbedor.API.Dto
{
    using System.Runtime.Serialization;

    public enum PublishStatus
    {
        [EnumMember]
        Queued,
        [EnumMember]
        Started,
        [EnumMember]
        Completed,
        [EnumMember]
        Cancelled,
        [EnumMember]
        Pending
    }
}
