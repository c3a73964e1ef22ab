/*
 * Carries a structure's ids, name and description through data-contract serialization. The release
 * states, example object id and rules have no DataMember attribute, so DataContractSerializer
 * leaves them out.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Belbedor.API.Dto
{
    [Serializable]
    [DataContract]
    public class Structure
    {
        [DataMember]
        public int StructureId { get; set; }

        [DataMember]
        public int ObjectId { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string Description { get; set; }

        public IList<int> EnforcedReleaseStates { get; set; }

        public int ExampleObjectId { get; set; }

        public IList<StructureRule> Rules { get; set; }

        /// <summary>
        /// Both lists start empty, so callers can add to them without a null check.
        /// </summary>
        public Structure()
        {
            EnforcedReleaseStates = new List<int>();
            Rules = new List<StructureRule>();
        }
    }
}
