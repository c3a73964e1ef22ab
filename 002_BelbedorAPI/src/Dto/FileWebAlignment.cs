#pragma warning disable 1591

using System.Runtime.Serialization;

namespace Belbedor.API.Dto
{
    /// <summary>
    /// Web Alignment Options for Files
    /// </summary>
    /// <remarks>Use by File, see <see cref="FileDefinition"/></remarks>
    [DataContract]
    public enum FileWebAlignment
    {
        /// <summary>
        /// Members are numbered implicitly from 0, so inserting or reordering them shifts the
        /// serialized values.
        /// </summary>
        [EnumMember] Bottom,
        [EnumMember] Top,
        [EnumMember] Middle,
        [EnumMember] Left,
        [EnumMember] Right,
    }
}
