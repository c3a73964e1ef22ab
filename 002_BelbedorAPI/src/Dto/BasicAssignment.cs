/*
 * Holds a variable id and value pair, with an equality comparer that treats two pairs as equal
 * when both VariableId and Value match, for use in hash-based sets or Distinct.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Belbedor.API.Dto
{
    [DataContract]
    public class BasicAssignment
    {
        [DataMember]
        public int VariableId { get; set; }

        [DataMember]
        public string Value { get; set; }
    }

    class BasicAssignmentComparer : IEqualityComparer<BasicAssignment>
    {
        public bool Equals(BasicAssignment x, BasicAssignment y)
        {
            if (ReferenceEquals(x, y)) return true;

            if (ReferenceEquals(x, null) || ReferenceEquals(y, null)) return false;

            return x.VariableId == y.VariableId && x.Value == y.Value;
        }

        public int GetHashCode(BasicAssignment basicAssignment)
        {
            if (ReferenceEquals(basicAssignment, null)) return 0;

            int hashId = basicAssignment.VariableId.GetHashCode();
            // A null Value hashes as 0, so id 5 with no value hashes to 5 XOR 0 = 5; equal pairs
            // always give equal hashes.
            int hashValue = basicAssignment.Value == null ? 0 : basicAssignment.Value.GetHashCode();
            return hashId ^ hashValue;
        }
    }
}
