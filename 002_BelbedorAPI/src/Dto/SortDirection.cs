/*
 * Sort order; implicit values make Ascending 0, the default.
 */
using System.Runtime.Serialization;

namespace Belbedor.API.Dto
{
    [DataContract]
    public enum SortDirection
    {
        [EnumMember] Ascending,
        [EnumMember] Descending
    }
}
