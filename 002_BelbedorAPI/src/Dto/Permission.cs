#pragma warning disable 1591

using System;
using System.Runtime.Serialization;

namespace Belbedor.API.Dto
{
    /// <summary>
    /// Permission Types
    /// <para/>When creating a permissions object <see cref="ObjectPermission"/>,
    /// each item should be combined with the OR operator (|)
    /// </summary>
    [Flags]
    [DataContract]
    public enum Permission
    {
        /// <summary>
        /// Bit flags starting at 2, so bit 0 has no named permission.
        /// </summary>
        [EnumMember] None = 0,
        [EnumMember] List = 2,
        [EnumMember] Read = 4,
        [EnumMember] Publish = 8,
        [EnumMember] Write = 16,
        [EnumMember] Delete = 32,
        [EnumMember] ChangeReleaseState = 64,
        [EnumMember] ChangeVersion = 128,
        [EnumMember] ChangePermission = 256,
        [EnumMember] ModifyFolders = 512,
        /// <summary>
        /// 1022 sets bits 1 through 9, every flag from List (2) to ModifyFolders (512).
        /// </summary>
        [EnumMember] All = 1022
    }
}
