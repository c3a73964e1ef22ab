/*
 * Automatic (1) or Custom (2) print footnote numbering; 0 is unnamed.
 */
using System.Runtime.Serialization;

namespace Belbedor.API.Dto
{
    [DataContract]
    public enum PrintFootnoteNumberType
    {
        [EnumMember] Automatic = 1,
        [EnumMember] Custom = 2
    }
}
