#pragma warning disable 1591

using System;
using System.Runtime.Serialization;

namespace Belbedor.API.Dto
{
    /// <summary>
    /// Help Link Type Options
    /// </summary>
    /// <remarks>Used by PublishJobRequest, see <see cref="PublishJobRequest.HelpLinkType"/></remarks>
    [DataContract]
    public enum HelpLinkType
    {
        /// <summary>
        /// Starts at 1, so 0 is never a named link type.
        /// </summary>
        [EnumMember] Default = 1,
        [EnumMember] Popup = 2,
        [EnumMember] Window = 3
    }
}
