// Stand-in for the closed core library (BelbeDor): structures of structured authoring. A
// structure belongs to a template and lists rules that the objects based on it must meet.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml;

namespace BelbeDor.StructuredAuthoring
{
    public enum ObjectStructureValidity
    {
        Invalid = 0,
        Valid = 1,
        NotValidated = 2,
        NotApplicable = 3
    }

    /// <summary>
    /// RuleType (the API's numbers): File 3, EmbeddedTopic 4, Hyperlink 5, Topic 11, Book 17 and
    /// the others; ValidateSequence Fixed 0, Flexible 1.
    /// </summary>
    public class StructureRule
    {
        public int StructureId { get; internal set; }
        public int StructureRuleId { get; internal set; }
        public int RuleType { get; internal set; }
        public int ParentRuleId { get; internal set; }
        public int ValidateSequence { get; internal set; }
        public string Name { get; internal set; }
        public string Description { get; internal set; }
        public int ValidateMin { get; internal set; }
        public int ValidateMax { get; internal set; }
        public IEnumerable<int> AllowedObjects { get; internal set; }
        public IEnumerable<int> AllowedVariables { get; internal set; }
        public IList<StructureRule> ChildRules { get; internal set; }

        /// <summary>
        /// The object type code that the rule counts, or null for rules on text.
        /// </summary>
        internal string ObjectTypeCode
        {
            get
            {
                switch (RuleType)
                {
                    case 3: return "FILE";
                    case 4: return "TOPIC";
                    case 5: return "HYPERLINK";
                    case 11: return "TOPIC";
                    case 12: return "TOC";
                    case 13: return "TOF";
                    case 14: return "INDEX";
                    case 15: return "GLOSSARY";
                    case 16: return "TITLEPAGE";
                    case 17: return "BOOK";
                    default: return null;
                }
            }
        }
    }

    public class TableCellRule : StructureRule
    {
        public int TableRuleType { get; internal set; }
        public int RangeMin { get; internal set; }
        public int RangeMax { get; internal set; }
    }

    public class ObjectStructure
    {
        public int StructureId { get; internal set; }
        public int ObjectId { get; internal set; }
        public string Name { get; internal set; }
        public string Description { get; internal set; }
        public int ExampleObjectId { get; internal set; }

        /// <summary>
        /// The release states in which the structure is enforced.
        /// </summary>
        public IEnumerable<int> ReleaseStates { get; internal set; }
        public IList<StructureRule> Rules { get; internal set; }
    }

    /// <summary>
    /// Structures are rows of the Structure table: TemplateID, Name, Description,
    /// ExampleObjectId, ReleaseStates and Rules, an XML list of &lt;Rule&gt; elements whose
    /// attributes are the rule's properties (nested rules are child rules).
    /// </summary>
    public static class StructureFunctions
    {
        internal const string StructureTable = "Structure";

        public static ObjectStructure GetTemplateStructure(int templateId, Library library)
        {
            Row row = library.Store.Rows(StructureTable).FirstOrDefault(r => r.Get<int>("TemplateID") == templateId);
            if (row == null)
            {
                return null;
            }
            var structure = new ObjectStructure
            {
                StructureId = row.Id,
                ObjectId = templateId,
                Name = row["Name"],
                Description = row["Description"],
                ExampleObjectId = row.Get<int>("ExampleObjectId"),
                ReleaseStates = row.Get<List<int>>("ReleaseStates") ?? new List<int>()
            };
            var doc = new XmlDocument();
            doc.LoadXml(row["Rules"] ?? "<Rules />");
            structure.Rules = ReadRules(doc.DocumentElement, row.Id, 0);
            return structure;
        }

        public static ObjectStructure ObjectStructureFromObject(Library library, int templateId)
        {
            return GetTemplateStructure(templateId, library);
        }

        private static IList<StructureRule> ReadRules(XmlElement parent, int structureId, int parentRuleId)
        {
            var rules = new List<StructureRule>();
            foreach (XmlElement element in parent.SelectNodes("Rule"))
            {
                StructureRule rule = element.HasAttribute("TableRuleType")
                    ? new TableCellRule { TableRuleType = Number(element, "TableRuleType"), RangeMin = Number(element, "RangeMin"), RangeMax = Number(element, "RangeMax") }
                    : new StructureRule();
                rule.StructureId = structureId;
                rule.StructureRuleId = Number(element, "Id");
                rule.ParentRuleId = parentRuleId;
                rule.RuleType = Number(element, "RuleType");
                rule.ValidateSequence = Number(element, "ValidateSequence");
                rule.Name = element.GetAttribute("Name");
                rule.Description = element.GetAttribute("Description");
                rule.ValidateMin = Number(element, "ValidateMin");
                rule.ValidateMax = Number(element, "ValidateMax");
                rule.AllowedObjects = Numbers(element, "AllowedObjects");
                rule.AllowedVariables = Numbers(element, "AllowedVariables");
                rule.ChildRules = ReadRules(element, structureId, rule.StructureRuleId);
                rules.Add(rule);
            }
            return rules;
        }

        private static int Number(XmlElement element, string name)
        {
            return element.HasAttribute(name) ? int.Parse(element.GetAttribute(name), CultureInfo.InvariantCulture) : 0;
        }

        private static List<int> Numbers(XmlElement element, string name)
        {
            return element.HasAttribute(name) ? (List<int>)Store.FromText(element.GetAttribute(name), typeof(List<int>)) : null;
        }

        /// <summary>
        /// NotApplicable without a structure; Invalid when a rule's object type occurs fewer times
        /// than its minimum or more than its maximum (0: no maximum) among the children, or a
        /// child is not among the rule's allowed objects; else Valid.
        /// </summary>
        internal static ObjectStructureValidity Validate(Library library, int templateId, IEnumerable<int> childIds)
        {
            ObjectStructure structure = templateId > 0 ? GetTemplateStructure(templateId, library) : null;
            if (structure == null)
            {
                return ObjectStructureValidity.NotApplicable;
            }
            var children = childIds.ToList();
            foreach (StructureRule rule in structure.Rules.Where(r => r.ObjectTypeCode != null))
            {
                var matching = children.Where(id => library.ObjectTypeFromID(id) == rule.ObjectTypeCode).ToList();
                if (matching.Count < rule.ValidateMin || (rule.ValidateMax > 0 && matching.Count > rule.ValidateMax))
                {
                    return ObjectStructureValidity.Invalid;
                }
                if (rule.AllowedObjects != null && rule.AllowedObjects.Any() && matching.Any(id => !rule.AllowedObjects.Contains(id)))
                {
                    return ObjectStructureValidity.Invalid;
                }
            }
            return ObjectStructureValidity.Valid;
        }
    }
}
