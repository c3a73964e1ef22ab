/*
 * Describes a tree of structure rules. Each rule belongs to a structure, has a type, sequence,
 * name, occurrence bounds and allowed ids, and nests further rules in Children, with ParentRuleId
 * holding the parent's id. StructureTableCellRule adds a table rule type and a minimum and maximum
 * range.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Belbedor.API.Dto
{
    [Serializable]
    [DataContract]
    [KnownType(typeof(StructureTableCellRule))]
    public class StructureRule
    {
        [DataMember]
        public int StructureId
        { 
            get; 
            set; 
        }
        [DataMember]
        public int StructureRuleId
        { 
            get; 
            set; 
        }
        [DataMember]
        public StructureRuleType RuleType
        {
            get;
            set;
        }
        [DataMember]
        public int ParentRuleId
        {
            get;
            set;
        }
        [DataMember]
        public StructureRuleSequence Sequence
        {
            get;
            set;
        }
        [DataMember]
        public string Name 
        { 
            get; 
            set; 
        }
        [DataMember]
        public string Description
        { 
            get; 
            set; 
        }
        [DataMember]
        public int MinimumOccurrence 
        {
             get; 
             set; 
        }
        [DataMember]
        public int MaximumOccurrence 
        {
            get; 
            set; 
        }
        [DataMember]
        public IList<int> AllowedIds
        {
            get;
            set;
        }
        /// <summary>
        /// Children makes the rule recursive, so a whole rule tree serializes from its root.
        /// </summary>
        [DataMember]
        public IList<StructureRule> Children
        {
            get;
            set;
        }

        /// <summary>
        /// Both lists start empty so that rules built in code can be filled with Add at once;
        /// deserialization skips this constructor.
        /// </summary>
        public StructureRule()
        {
            AllowedIds = new List<int>();
            Children = new List<StructureRule>();
        }
    }

    [Serializable]
    [DataContract]
    public class StructureTableCellRule : StructureRule
    {
        [DataMember]
        public StructureTableCellRuleType TableRuleType
        {
            get;
            set;
        }
        [DataMember]
        public int MinimumRange
        {
            get;
            set;
        }
        [DataMember]
        public int MaximumRange
        {
            get;
            set;
        }
    }
}
