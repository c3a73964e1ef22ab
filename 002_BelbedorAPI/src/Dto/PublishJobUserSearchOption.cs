/*
 * Publish job search scope; AllJobs is 0, the default, and MyJobs is 1.
 */
namespace Belbedor.API.Dto
{
    using System.Runtime.Serialization;

    public enum PublishJobUserSearchOption
    {
        [EnumMember]
        AllJobs,
        [EnumMember]
        MyJobs
    }
}
