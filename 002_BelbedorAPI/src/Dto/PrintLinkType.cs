using System.Runtime.Serialization;

namespace Belbedor.API.Dto
{
    /// <summary>
    /// Print Link Options
    /// </summary>
    /// <remarks>Used by LinkOptions, see <see cref="LinkOptions"/></remarks>
    [DataContract]
    public enum PrintLinkType
    {
        /// <summary>
        /// Values 1 to 4 are explicit. A default 0 matches no print link type.
        /// </summary>
        [EnumMember] CrossReference = 1,
        [EnumMember] FootNote = 2,
        [EnumMember] EmbeddedInline = 3,
        [EnumMember] EmbeddedBlock = 4
    }
}
