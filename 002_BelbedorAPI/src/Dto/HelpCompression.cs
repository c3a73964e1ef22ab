#pragma warning disable 1591

using System.Runtime.Serialization;

namespace Belbedor.API.Dto
{
    /// <summary>
    /// Help Compression Options (bitfield)
    /// </summary>
    /// <remarks>Used by Output, see <see cref="OutputDefinition"/></remarks>
    [DataContract]
    public enum HelpCompression
    {
        /// <summary>
        /// Bit values meant for OR-ing, for example PhraseOnText | RLEOnBitmaps = 18.
        /// </summary>
        [EnumMember] None = 0,
        [EnumMember] Maximum = 1,
        [EnumMember] PhraseOnText = 2,
        [EnumMember] HallOnText = 4,
        [EnumMember] ZeckOnText = 8,
        [EnumMember] RLEOnBitmaps = 16,
        [EnumMember] ZeckOnBitmaps = 32
    }
}
