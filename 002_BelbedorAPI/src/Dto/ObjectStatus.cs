using System;
using System.Runtime.Serialization;

namespace Belbedor.API.Dto
{
    /// <summary>
    /// Object status indicator. Indicates whether or not the object is enabled for use
    /// </summary>
    [DataContractAttribute]
    public enum ObjectStatus
    {
        /// <summary>
        /// Implicit values: Inactive 0, Active 1, Redundant 2. A default value therefore reads as
        /// Inactive.
        /// </summary>
        [EnumMember] Inactive,
        [EnumMember] Active,
        [EnumMember] Redundant
    }
}
