// Stand-in for the closed core library (BelbeDor): variables, their values and their assignments
// to objects, and the resolving of variables and variants.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace BelbeDor
{
    public class Variable : StoredItem
    {
        internal const string VariableTable = "Variable";
        internal const string ValueTable = "VariableValue";

        public Variable(Library library)
            : base(library)
        {
        }

        internal override string TableName { get { return VariableTable; } }

        internal override int Id { get { return VariableID; } set { VariableID = value; } }

        public int VariableID { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string DisplayName { get; set; }
        public string VariableValue { get; set; }
        public int ValueObjectID { get; set; }
        public int Style { get; set; }

        /// <summary>
        /// Text 0, ListOfValues 1, System 2, FileObject 3.
        /// </summary>
        public int VariableType { get; set; }
        public bool IsVariantCriteria { get; set; }
        public bool PublishPrompt { get; set; }
        public int Priority { get; set; }
        public bool Hidden { get; set; }
        public bool MultiSelect { get; set; }

        /// <summary>
        /// The list of values of a list variable; null for other variables.
        /// </summary>
        public VariableLOV VariableLOV
        {
            get { return VariableType == 1 ? new VariableLOV(Library, VariableID) : null; }
        }

        /// <summary>
        /// Loads the variable; with an object id, VariableValue is the value assigned to that
        /// object where there is one.
        /// </summary>
        public void Load(int variableId, int objectId)
        {
            if (!LoadRow(variableId))
            {
                VariableID = 0;
                return;
            }
            Row assignment = Store.Rows(VariableAssignment.AssignmentTable).FirstOrDefault(r => r.Get<int>("ObjectID") == objectId && r.Get<int>("VariableID") == variableId);
            if (objectId > 0 && assignment != null)
            {
                VariableValue = assignment["Value"];
                ValueObjectID = assignment.Get<int>("ValueObjectID");
            }
        }
    }

    public class VariableValue
    {
        public int VariableLovId { get; internal set; }
        public VariableValue Parent { get; internal set; }
        public string Value { get; internal set; }
    }

    public class VariableLOV
    {
        internal VariableLOV(Library library, int variableId)
        {
            var values = new Dictionary<int, VariableValue>();
            var rows = library.Store.Rows(Variable.ValueTable).Where(r => r.Get<int>("VariableID") == variableId).ToList();
            foreach (Row row in rows)
            {
                values[row.Id] = new VariableValue { VariableLovId = row.Id, Value = row["Value"] };
            }
            foreach (Row row in rows)
            {
                VariableValue parent;
                if (values.TryGetValue(row.Get<int>("ParentID"), out parent))
                {
                    values[row.Id].Parent = parent;
                }
            }
            Values = values.Values.ToList();
        }

        public List<VariableValue> Values { get; private set; }

        public IEnumerable<string> ListOfValuesForUIControl
        {
            get { return Values.Select(v => v.Value); }
        }
    }

    public class Variables
    {
        private readonly Library _library;

        public Variables(Library library)
        {
            _library = library;
            Values = new List<Variable>();
        }

        public List<Variable> Values { get; private set; }

        /// <summary>
        /// Loads every variable that is not a system variable; variant criteria too unless only
        /// those are excluded.
        /// </summary>
        public void LoadVariablesExcludeSys(bool excludeVariantCriteria)
        {
            Values = StoredItem.LoadAll(_library, () => new Variable(_library))
                .Where(v => v.VariableType != 2 && !(excludeVariantCriteria && v.IsVariantCriteria)).ToList();
        }

        public static Variables VariantVariablesCached(Library library)
        {
            var variables = new Variables(library);
            variables.LoadVariablesExcludeSys(false);
            variables.Values = variables.Values.Where(v => v.IsVariantCriteria).ToList();
            return variables;
        }

        public static Variable GetVariableObject(Library library, int variableId)
        {
            var variable = new Variable(library);
            variable.Load(variableId, 0);
            return variable;
        }
    }

    public class VariableAssignment : StoredItem
    {
        internal const string AssignmentTable = "Assignment";

        private bool? _isVariant;
        private string _variableName;

        public VariableAssignment(Library library)
            : base(library)
        {
        }

        internal override string TableName { get { return AssignmentTable; } }

        internal override int Id { get; set; }

        public int ObjectID { get; set; }
        public int VariableID { get; set; }
        public string Value { get; set; }
        public int ValueObjectID { get; set; }
        public int PublishJobID { get; set; }
        public int StyleID { get; set; }
        public bool PublishPrompt { get; set; }

        /// <summary>
        /// Whether the assignment is a variant criterion; unless set, whether its variable is a
        /// variant variable.
        /// </summary>
        public bool IsVariant
        {
            get { return _isVariant ?? Variables.GetVariableObject(Library, VariableID).IsVariantCriteria; }
            set { _isVariant = value; }
        }

        /// <summary>
        /// The variable's name; unless set, looked up by VariableID.
        /// </summary>
        public string VariableName
        {
            get { return _variableName ?? Variables.GetVariableObject(Library, VariableID).Name; }
            set { _variableName = value; }
        }

        /// <summary>
        /// Saves the assignment, replacing the object's earlier value of the variable.
        /// </summary>
        public void Commit()
        {
            foreach (Row row in Store.Rows(AssignmentTable).Where(r => r.Id != Id && r.Get<int>("ObjectID") == ObjectID && r.Get<int>("VariableID") == VariableID && r.Get<int>("PublishJobID") == PublishJobID))
            {
                Store.Delete(AssignmentTable, row.Id);
            }
            SaveRow();
        }

        internal VariableAssignment CopyFor(int objectId)
        {
            return new VariableAssignment(Library)
            {
                ObjectID = objectId, VariableID = VariableID, Value = Value, ValueObjectID = ValueObjectID,
                PublishPrompt = PublishPrompt, StyleID = StyleID, IsVariant = IsVariant
            };
        }
    }

    /// <summary>
    /// The assignments of one object, keyed by variable id.
    /// </summary>
    public class VariableAssignments : IEnumerable<KeyValuePair<int, VariableAssignment>>
    {
        private readonly Library _library;
        private readonly List<VariableAssignment> _assignments = new List<VariableAssignment>();

        public VariableAssignments(Library library)
        {
            _library = library;
        }

        public int ObjectID { get; set; }

        public int Count { get { return _assignments.Count; } }

        public List<VariableAssignment> Values { get { return _assignments.ToList(); } }

        internal void Load()
        {
            _assignments.Clear();
            _assignments.AddRange(StoredItem.LoadAll(_library, () => new VariableAssignment(_library), r => r.Get<int>("ObjectID") == ObjectID && r.Get<int>("PublishJobID") == 0));
        }

        public void LoadVariantCriteria()
        {
            Load();
            _assignments.RemoveAll(a => !a.IsVariant);
        }

        public void Add(VariableAssignment assignment)
        {
            _assignments.Add(assignment);
        }

        public void Remove(ref string variableId)
        {
            int id = int.Parse(variableId);
            _assignments.RemoveAll(a => a.VariableID == id);
        }

        public void Clear()
        {
            _assignments.Clear();
        }

        /// <summary>
        /// Replaces the object's stored assignments with these.
        /// </summary>
        public void Commit()
        {
            Store store = _library.Store;
            foreach (Row row in store.Rows(VariableAssignment.AssignmentTable).Where(r => r.Get<int>("ObjectID") == ObjectID && r.Get<int>("PublishJobID") == 0))
            {
                store.Delete(VariableAssignment.AssignmentTable, row.Id);
            }
            for (int i = 0; i < _assignments.Count; i++)
            {
                _assignments[i] = _assignments[i].CopyFor(ObjectID);
                _assignments[i].Commit();
            }
        }

        public IEnumerator<KeyValuePair<int, VariableAssignment>> GetEnumerator()
        {
            return _assignments.Select(a => new KeyValuePair<int, VariableAssignment>(a.VariableID, a)).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    /// <summary>
    /// Replaces variable tokens in topic text with the values assigned to a set of objects
    /// (earlier objects win), else with the variables' own values.
    /// </summary>
    public class VariableResolve
    {
        private readonly Library _library;
        private Dictionary<string, string> _values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public VariableResolve(Library library)
        {
            _library = library;
            RelationIds = new ListOfIDs();
        }

        public ListOfIDs RelationIds { get; set; }

        public void VariablesLoad()
        {
            _values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            var variables = StoredItem.LoadAll(_library, () => new Variable(_library));
            foreach (int objectId in RelationIds)
            {
                var assignments = new VariableAssignments(_library) { ObjectID = objectId };
                assignments.Load();
                foreach (VariableAssignment assignment in assignments.Values)
                {
                    Variable variable = variables.FirstOrDefault(v => v.VariableID == assignment.VariableID);
                    if (variable != null && !_values.ContainsKey(variable.Name))
                    {
                        _values[variable.Name] = assignment.Value;
                    }
                }
            }
            foreach (Variable variable in variables.Where(v => !_values.ContainsKey(v.Name)))
            {
                _values[variable.Name] = variable.VariableValue;
            }
        }

        /// <summary>
        /// Replaces each token startToken + name + "&gt;" of a known variable (e.g. &lt;Product&gt;) with
        /// its value; other text is kept.
        /// </summary>
        public string VariablesReplaceInText(string text, int bookId, int topicId, string startToken, bool markVariables, bool keepUnknown, ref string placeholder, ref bool isConditioned)
        {
            string escapedStart = Regex.Escape(startToken);
            return Regex.Replace(text, escapedStart + "([A-Za-z_][A-Za-z0-9_ ]*)>", match =>
            {
                string value;
                return _values.TryGetValue(match.Groups[1].Value, out value) ? value ?? string.Empty : match.Value;
            });
        }
    }

    /// <summary>
    /// Picks the variant of an object whose criteria match a set of assignments.
    /// </summary>
    public class VariantResolve
    {
        private readonly Library _library;
        private readonly VariableAssignments _assignments;

        public enum MatchType
        {
            None,
            Exact
        }

        public VariantResolve(Library library, VariableAssignments assignments, bool collectAll)
        {
            _library = library;
            _assignments = assignments;
            CollectAll = collectAll;
        }

        internal bool CollectAll { get; private set; }

        /// <summary>
        /// The variant of the object all of whose criteria are among the assignments; the object
        /// itself when none is.
        /// </summary>
        public int GetVariantObjectID(int objectId, ref MatchType matchType, ref string matchRules)
        {
            foreach (Relation variant in _library.RelationFactory.GetRelationsWithVariants(new RelationsQueries.Variants(objectId)))
            {
                VariableAssignments criteria = variant.VariantCriteria;
                if (criteria != null && criteria.Values.All(c => _assignments.Values.Any(a => a.VariableID == c.VariableID && a.Value == c.Value)))
                {
                    matchType = MatchType.Exact;
                    matchRules = string.Join(";", criteria.Values.Select(c => c.VariableID + "=" + c.Value));
                    return variant.ObjectID;
                }
            }
            matchType = MatchType.None;
            return objectId;
        }
    }

    public class EntryItem
    {
        internal EntryItem(int objectId)
        {
            ObjectID = objectId;
        }

        public int ObjectID { get; private set; }
    }
}

namespace BelbeDor.Publish
{
    /// <summary>
    /// The objects a book publishes, in contents order, each replaced by its matching variant.
    /// </summary>
    public class PublishBookContents : IEnumerable<EntryItem>
    {
        private readonly List<EntryItem> _items;

        public PublishBookContents(Book book, PublishProfile profile, VariantResolve resolve)
        {
            _items = new List<EntryItem>();
            foreach (int objectId in book.ContentsNodes.AllObjectIds())
            {
                var matchType = VariantResolve.MatchType.None;
                string rules = string.Empty;
                _items.Add(new EntryItem(resolve.CollectAll ? objectId : resolve.GetVariantObjectID(objectId, ref matchType, ref rules)));
            }
        }

        public IEnumerator<EntryItem> GetEnumerator()
        {
            return _items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
