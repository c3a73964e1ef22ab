using System.Runtime.Serialization;

namespace Belbedor.API.Dto
{
    /// <summary>
    /// Relationships that can be queried for an object.
    /// This is bit field with the following values:
    /// <list type="table">
    /// <listheader>
    /// <term>Value</term><description>Description</description>
    /// </listheader>
    /// <item><term>1</term><description>Uses</description></item>
    /// <item><term>2</term><description>Used by</description></item>
    /// </list>
    /// </summary>
    [DataContractAttribute]
    public enum ObjectRelationship
    {
        /// <summary>
        /// UsedBy is implicitly 2, which matches the bit-field table in the summary, so Uses |
        /// UsedBy = 3 asks for both.
        /// </summary>
        [EnumMember] Uses = 1,
        [EnumMember] UsedBy
    }
}
