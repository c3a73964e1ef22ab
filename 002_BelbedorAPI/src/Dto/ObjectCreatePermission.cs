/*
 * Flag set of create rights per object type, meant to be combined with OR. Each object type has a
 * pair of adjacent bits, the plain create right followed by the matching template create right,
 * starting at bit 1; value 1 is never assigned, so no member sets bit 0.
 */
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
    [DataContractAttribute]
    [Flags]
    public enum ObjectCreatePermission
    {
        [EnumMember] None = 0,
        /// <summary>
        /// The lowest assigned bit is 2, not 1; for example, TopicCreate | FileCreate is 8 + 32 =
        /// 40.
        /// </summary>
        [EnumMember] BookCreate = 2,
        [EnumMember] BookCreateTemplate = 4,
        [EnumMember] TopicCreate = 8,
        [EnumMember] TopicCreateTemplate = 16,
        [EnumMember] FileCreate = 32,
        [EnumMember] FileCreateTemplate = 64,
        [EnumMember] GlossaryCreate = 128,
        [EnumMember] GlossaryCreateTemplate = 256,
        [EnumMember] MacroCreate = 512,
        [EnumMember] MacroCreateTemplate = 1024,
        [EnumMember] MediaCreate = 2048,
        [EnumMember] MediaCreateTemplate = 4096,
        [EnumMember] HyperlinkCreate = 8192,
        [EnumMember] HyperlinkCreateTemplate = 16384,
        [EnumMember] IndexCreate = 32768,
        [EnumMember] IndexCreateTemplate = 65536,
        [EnumMember] IndexEntryCreate = 131072,
        [EnumMember] IndexEntryCreateTemplate = 262144,
        [EnumMember] StyleCreate = 524288,
        [EnumMember] StyleCreateTemplate = 1048576,
        [EnumMember] TOCCreate = 2097152,
        [EnumMember] TOCCreateTemplate = 4194304,
        [EnumMember] TOFCreate = 8388608,
        [EnumMember] TOFCreateTemplate = 16777216,
        [EnumMember] TPageCreate = 33554432,
        [EnumMember] TPageCreateTemplate = 67108864,
        [EnumMember] PublishProfileCreate = 134217728,
        [EnumMember] PublishProfileCreateTemplate = 268435456,
        /// <summary>
        /// All equals 2^29 − 2, the sum of every member from 2 up to 268435456, so it sets bits 1
        /// to 28 and leaves bit 0 clear.
        /// </summary>
        [EnumMember] All = 536870910,
    }
}
