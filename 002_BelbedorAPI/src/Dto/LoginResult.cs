/*
 * Outcomes of a login attempt. Values are implicit: Success is 0 and each failure follows in
 * declaration order, up to FailureInvalidApiToken at 10, so a zero or default value reads as
 * Success.
 */
#pragma warning disable 1591

using System.Runtime.Serialization;

namespace Belbedor.API.Dto
{
    /// <summary>
    /// Login Result Options
    /// </summary>
    /// <remarks>Used by <see cref="ILibraryService.Login"/></remarks>
    [DataContract]
    public enum LoginResult
    {
        [EnumMember] Success,
        [EnumMember] FailureError,
        [EnumMember] FailureDatabaseNotFound,
        [EnumMember] FailureLibraryOpen,
        [EnumMember] FailureLibraryUpgradeNeeded,
        [EnumMember] FailureLibraryFutureVersion,
        [EnumMember] FailureIncorrectUsernameOrPassword,
        [EnumMember] FailureLicensing,
        [EnumMember] FailureBadMethod,
        [EnumMember] FailureTooManyTries,
        [EnumMember] FailureInvalidApiToken
    }
}
