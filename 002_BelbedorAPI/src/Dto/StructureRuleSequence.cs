using System;
using System.Runtime.Serialization;

namespace Belbedor.API.Dto
{
    /// <summary>
    /// Object (sequence) sequence ordering options
    /// </summary>
    /// <remarks>Used by StructureRule see <see cref="BelbeDor.ObjectStructureRule"/></remarks>
    [DataContract]
    public enum StructureRuleSequence
    {
        /// <summary>
        /// Fixed is 0, so a rule with no sequence set is treated as Fixed.
        /// </summary>
        [EnumMember] Fixed = 0,
        [EnumMember] Flexible = 1
    }
}
