/*
 * User access outcomes; implicit values make Succeeded 0, so an unset result reads as success.
 */
namespace Belbedor.API.Dto
{
    using System.Runtime.Serialization;

    public enum UserAccessResult
    {
        [EnumMember]
        Succeeded,
        [EnumMember]
        Failed,
        [EnumMember]
        LockedOut,
        [EnumMember]
        LockoutCleared
    }
}
