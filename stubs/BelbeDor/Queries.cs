// Stand-in for the closed core library (BelbeDor): queries over objects (relation queries,
// searches, the objects an object uses and is used by), bulk operations and XML export/import.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml;
using BelbeDor.Common.Data;

namespace BelbeDor.RelationsQueries
{
    /// <summary>
    /// All objects of one type code.
    /// </summary>
    public class ObjectType
    {
        public ObjectType(string objectTypeName, bool applySecurity, bool includeVariants)
        {
            ObjectTypeName = objectTypeName;
            ApplySecurity = applySecurity;
            IncludeVariants = includeVariants;
        }

        public string ObjectTypeName { get; private set; }
        public bool ApplySecurity { get; set; }
        public bool IncludeVariants { get; set; }
    }

    /// <summary>
    /// The variants of an object.
    /// </summary>
    public class Variants
    {
        public Variants(int objectId)
        {
            ObjectID = objectId;
        }

        public int ObjectID { get; private set; }
    }

    /// <summary>
    /// The objects a user changed last, newest first.
    /// </summary>
    public class RecentlyModified
    {
        public RecentlyModified(int userId, int limit)
        {
            UserID = userId;
            Limit = limit;
        }

        public int UserID { get; private set; }
        public int Limit { get; private set; }
    }
}

namespace BelbeDor.Helper.OM
{
    public class SearchItems : List<SearchItem>
    {
    }

    /// <summary>
    /// One search condition on a field: FOLDER, CONTAININGTEXT, DESCRIPTION, OBJECTCODE, BOOK,
    /// RESOLVESUBBOOKS, TEMPLATEID, TEMPLATEDESC, OBJECTTYPE, RELEASESTATEID, TEMPLATE, MODIFIED
    /// or VARIABLEASSIGNMENT ("variable=value", the variable by id or name).
    /// </summary>
    public class SearchItem
    {
        public enum SearchOperation
        {
            SearchOperationEqual,
            SearchOperationLike,
            SearchOperationInList,
            SearchOperationGreaterThanEqualTo,
            SearchOperationLessThanEqualTo
        }

        public enum SearchOperationQualifier
        {
            SearchOperationQualifierValue
        }

        public SearchItem(string field, SearchOperation operation, SearchOperationQualifier qualifier)
        {
            Field = field;
            Operation = operation;
            Values = new List<object>();
        }

        public SearchItem(string field, SearchOperation operation, SearchOperationQualifier qualifier, object value)
            : this(field, operation, qualifier)
        {
            Value = value;
        }

        public string Field { get; private set; }
        public SearchOperation Operation { get; private set; }
        public object Value { get; set; }
        public List<object> Values { get; private set; }
        public bool CaseSensitive { get; set; }
        public bool MatchWholeWord { get; set; }

        internal IEnumerable<object> AllValues
        {
            get { return Operation == SearchOperation.SearchOperationInList ? Values : new[] { Value }; }
        }
    }

    /// <summary>
    /// Finds the objects that meet every search item.
    /// </summary>
    public class ObjectSearching
    {
        public Relations ObjectSearch(Library library, SearchItems items, object progress)
        {
            var rows = library.Store.Rows(BaseObject.ObjectTable).ToList();
            bool resolveSubBooks = items.Any(i => i.Field == "RESOLVESUBBOOKS");
            foreach (SearchItem item in items.Where(i => i.Field != "RESOLVESUBBOOKS"))
            {
                SearchItem condition = item;
                HashSet<int> inBooks = condition.Field == "BOOK" ? BookContents(library, condition.AllValues.Select(v => Convert.ToInt32(v, CultureInfo.InvariantCulture)), resolveSubBooks) : null;
                rows = rows.Where(r => Matches(library, r, condition, inBooks)).ToList();
            }
            var relations = new Relations(library);
            foreach (Row row in rows)
            {
                relations.Add(new Relation(library, row));
            }
            return relations;
        }

        private static bool Matches(Library library, Row row, SearchItem item, HashSet<int> inBooks)
        {
            switch (item.Field)
            {
                case "FOLDER": return item.AllValues.Any(v => Convert.ToInt32(v, CultureInfo.InvariantCulture) == row.Get<int>("FolderID"));
                case "RELEASESTATEID": return item.AllValues.Any(v => Convert.ToInt32(v, CultureInfo.InvariantCulture) == row.Get<int>("StateID"));
                case "TEMPLATEID": return item.AllValues.Any(v => Convert.ToInt32(v, CultureInfo.InvariantCulture) == row.Get<int>("BasedOn"));
                case "OBJECTTYPE": return item.AllValues.Any(v => Convert.ToString(v, CultureInfo.InvariantCulture) == row["ObjectType"]);
                case "OBJECTCODE": return Contains(row.Get<int>("ObjectKey").ToString(CultureInfo.InvariantCulture), item);
                case "DESCRIPTION": return Contains(row["Description"], item);
                case "CONTAININGTEXT": return Contains(string.Join(" ", row.Fields.Where(f => f.Key != "Contents").Select(f => f.Value)), item);
                case "TEMPLATEDESC":
                    Row template = library.Store.Get(BaseObject.ObjectTable, row.Get<int>("BasedOn"));
                    return template != null && string.Equals(template["Description"], Convert.ToString(item.Value, CultureInfo.InvariantCulture), StringComparison.OrdinalIgnoreCase);
                case "TEMPLATE": return (row.Get<byte>("IsTemplate") != 0) == (Convert.ToString(item.Value, CultureInfo.InvariantCulture) == "1");
                case "MODIFIED":
                    DateTime modified = row.Get<DateTime>("Modified");
                    DateTime limit = Convert.ToDateTime(item.Value, CultureInfo.InvariantCulture);
                    return item.Operation == SearchItem.SearchOperation.SearchOperationGreaterThanEqualTo ? modified >= limit : modified <= limit;
                case "BOOK": return inBooks.Contains(row.Id);
                case "VARIABLEASSIGNMENT":
                    var assignments = new VariableAssignments(library) { ObjectID = row.Id };
                    assignments.Load();
                    return item.AllValues.Select(v => Convert.ToString(v, CultureInfo.InvariantCulture).Split(new[] { '=' }, 2))
                        .Any(pair => assignments.Values.Any(a => (a.VariableID.ToString(CultureInfo.InvariantCulture) == pair[0] || string.Equals(a.VariableName, pair[0], StringComparison.OrdinalIgnoreCase))
                            && (pair.Length == 1 || a.Value == pair[1])));
                default:
                    throw new ArgumentException(string.Format("Unknown search field \"{0}\".", item.Field));
            }
        }

        private static bool Contains(string text, SearchItem item)
        {
            string value = Convert.ToString(item.Value, CultureInfo.InvariantCulture) ?? string.Empty;
            if (text == null)
            {
                return false;
            }
            if (item.Operation != SearchItem.SearchOperation.SearchOperationLike)
            {
                return string.Equals(text, value, item.CaseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase);
            }
            return text.IndexOf(value, item.CaseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase) >= 0;
        }

        /// <summary>
        /// The objects in the books' contents; with resolveSubBooks those of books within them too.
        /// </summary>
        private static HashSet<int> BookContents(Library library, IEnumerable<int> bookIds, bool resolveSubBooks)
        {
            var contents = new HashSet<int>();
            var pending = new Queue<int>(bookIds);
            var seen = new HashSet<int>();
            while (pending.Count > 0)
            {
                Row book = library.Store.Get(BaseObject.ObjectTable, pending.Dequeue());
                if (book == null || !seen.Add(book.Id))
                {
                    continue;
                }
                foreach (int id in book.Get<List<int>>(BaseObject.ChildrenField) ?? new List<int>())
                {
                    contents.Add(id);
                    if (resolveSubBooks && library.ObjectTypeFromID(id) == "BOOK")
                    {
                        pending.Enqueue(id);
                    }
                }
            }
            return contents;
        }
    }
}

namespace TopicTextConverter.ObjectRelations
{
    using BelbeDor;

    /// <summary>
    /// The objects one object uses directly, and those that use it directly.
    /// </summary>
    public class ImmediateRelations
    {
        private readonly Library _library;

        public ImmediateRelations(Library library)
        {
            _library = library;
        }

        public Relations GetChildren(int objectId, string objectType, bool includeVariants, object filter)
        {
            var relations = new Relations(_library);
            Row row = _library.Store.Get(BaseObject.ObjectTable, objectId);
            foreach (int childId in row == null ? new List<int>() : BaseObject.Children(row))
            {
                Relation child = _library.FindRelation(childId);
                if (child != null)
                {
                    relations.Add(child);
                }
            }
            return relations;
        }

        public Relations GetRelationsForObjectParents(int objectId, string objectType, bool includeVariants)
        {
            var relations = new Relations(_library);
            foreach (int parentId in BaseObject.Parents(_library, objectId))
            {
                relations.Add(_library.GetRelation(parentId, false));
            }
            return relations;
        }
    }
}

namespace BelbeDor.Common.Data
{
    public class ObjectDataItems<T> : List<T>
    {
    }

    public class ObjectDataItem
    {
        public ObjectDataItem(int objectId, string description, Common.ObjectType objectType)
        {
            ObjectID = objectId;
            Description = description;
        }

        public int ObjectID { get; private set; }
        public string Description { get; private set; }
    }
}

namespace BelbeDor.Service
{
    /// <summary>
    /// Operations on many objects, and on variants.
    /// </summary>
    public class TemplateService
    {
        private readonly Library _library;

        public TemplateService(Library library)
        {
            _library = library;
        }

        public bool RunServiceAsync { get; set; }

        public void MoveObjects(ObjectDataItems<ObjectDataItem> objects, int folderId)
        {
            foreach (ObjectDataItem item in objects)
            {
                var baseObject = new BaseObject(_library, item.ObjectID) { FolderID = folderId };
                baseObject.Commit();
            }
        }

        /// <summary>
        /// Whether the object has a variant whose criteria are exactly these.
        /// </summary>
        public bool VariantExists(int parentId, int excludeObjectId, List<VariableAssignment> criteria)
        {
            foreach (Relation variant in _library.RelationFactory.GetRelationsWithVariants(new RelationsQueries.Variants(parentId)))
            {
                List<VariableAssignment> existing = variant.VariantCriteria == null ? new List<VariableAssignment>() : variant.VariantCriteria.Values;
                if (variant.ObjectID != excludeObjectId && existing.Count == criteria.Count
                    && criteria.All(c => existing.Any(e => e.VariableID == c.VariableID && e.Value == c.Value)))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Saves a copy of the object as its variant with the criteria; refuses criteria that an
        /// existing variant has, or none.
        /// </summary>
        public BaseObject CreateVariant(Relation parent, List<VariableAssignment> criteria)
        {
            if (criteria.Count == 0)
            {
                throw new Common.ValidationException("A variant needs at least one criterion.");
            }
            if (VariantExists(parent.ObjectID, 0, criteria))
            {
                throw new Common.ValidationException("A variant with these criteria already exists.");
            }
            BaseObject original = _library.ObjectFactory.OpenObject(parent.ObjectID, null, true);
            BaseObject variant = BaseObject.Create(_library, original.ObjectType);
            BaseObject target = variant;
            original.CopyTo(ref target);
            variant.VariantParentID = parent.ObjectID;
            var assignments = new VariableAssignments(_library);
            foreach (VariableAssignment assignment in original.VariableAssignments.Values.Where(a => !a.IsVariant).Concat(criteria))
            {
                assignments.Add(assignment);
            }
            variant.VariableAssignments = assignments;
            variant.Commit();
            return variant;
        }
    }
}

namespace BelbeDor.Common.ASP
{
    /// <summary>
    /// Moves many objects to one release state.
    /// </summary>
    public class BulkReleaseStateChange
    {
        private readonly Library _library;
        private readonly int _releaseStateId;
        private readonly Relations _objects;

        public enum ReleaseStateResult
        {
            Success,
            StateUserCannotTarget,
            LockError
        }

        public BulkReleaseStateChange(Library library, int releaseStateId, Relations objects)
        {
            _library = library;
            _releaseStateId = releaseStateId;
            _objects = objects;
        }

        /// <summary>
        /// Refuses a state the user may not move objects to, or objects another session locks;
        /// else moves them all.
        /// </summary>
        public ReleaseStateResult ReleaseStateChange()
        {
            int stateId = _releaseStateId;
            Rights rights = _library.CurrentUser.GetStateRights(ref stateId);
            if (rights == null || (rights.FolderRights & 64) == 0)
            {
                return ReleaseStateResult.StateUserCannotTarget;
            }
            foreach (Relation relation in _objects)
            {
                bool isRelationLock = false;
                LockByUserException holder = null;
                if (_library.Locking.IsObjectLocked2(relation.ObjectID, false, ref isRelationLock, ref holder) && holder.SessionID != _library.CurrentUser.SessionID)
                {
                    return ReleaseStateResult.LockError;
                }
            }
            foreach (Relation relation in _objects)
            {
                var baseObject = new BaseObject(_library, relation.ObjectID) { StateID = _releaseStateId };
                baseObject.Commit();
            }
            return ReleaseStateResult.Success;
        }
    }
}

namespace BelbeDor.XmlObjectStoreImportExport
{
    public enum XmlContents
    {
        AllFields
    }

    /// <summary>
    /// Writes objects as XML: &lt;Objects&gt; with one &lt;Object&gt; of &lt;Field Name=".."&gt; elements each.
    /// </summary>
    public class XMLExport
    {
        private readonly Library _library;

        public enum ExportTarget
        {
            XmlString
        }

        public XMLExport(Library library)
        {
            _library = library;
        }

        public Relations Objects { get; set; }
        public XmlContents Contents { get; set; }
        public ExportTarget ExportMode { get; set; }
        public string ExportedXml { get; private set; }

        public void Export(bool showProgress)
        {
            var doc = new XmlDocument();
            XmlElement root = doc.CreateElement("Objects");
            doc.AppendChild(root);
            foreach (Relation relation in Objects)
            {
                Row row = _library.Store.Get(BaseObject.ObjectTable, relation.ObjectID);
                XmlElement element = doc.CreateElement("Object");
                element.SetAttribute("ObjectID", row.Id.ToString(CultureInfo.InvariantCulture));
                foreach (var field in row.Fields)
                {
                    XmlElement fieldElement = doc.CreateElement("Field");
                    fieldElement.SetAttribute("Name", field.Key);
                    fieldElement.InnerText = field.Value;
                    element.AppendChild(fieldElement);
                }
                root.AppendChild(element);
            }
            ExportedXml = doc.OuterXml;
        }
    }

    /// <summary>
    /// Reads objects written by XMLExport and saves those accepted: an object whose GUID the
    /// library has replaces it, another is added (with its own id where the prompt allows and the
    /// id is free). A folder the library lacks is made under the root only where the prompt allows.
    /// </summary>
    public class XMLImport
    {
        private readonly Library _library;
        private readonly List<Row> _rows = new List<Row>();
        private Microsoft.VisualBasic.Collection _guids;

        public delegate void PromptHandler(ref bool answer);

        public enum XMLImportType
        {
            XMLImportStandard
        }

        public XMLImport(Library library)
        {
            _library = library;
            Objects = new Relations(library);
            AcceptedObjects = new Relations(library);
        }

        public event PromptHandler PromptCreateFolder;
        public event PromptHandler PromptCreateVariable;
        public event PromptHandler PromptPreserveObjectIDs;

        public XMLImportType ImportType { get; set; }
        public Relations Objects { get; private set; }
        public Relations AcceptedObjects { get; private set; }

        public bool LoadXMLString(string xml, Microsoft.VisualBasic.Collection guids)
        {
            var doc = new XmlDocument();
            doc.XmlResolver = null;
            try
            {
                doc.LoadXml(xml);
            }
            catch (XmlException)
            {
                return false;
            }
            if (doc.DocumentElement.Name != "Objects")
            {
                return false;
            }
            _guids = guids;
            foreach (XmlElement element in doc.DocumentElement.SelectNodes("Object"))
            {
                var row = new Row(BaseObject.ObjectTable, int.Parse(element.GetAttribute("ObjectID"), CultureInfo.InvariantCulture));
                foreach (XmlElement field in element.SelectNodes("Field"))
                {
                    row[field.GetAttribute("Name")] = field.InnerText;
                }
                _rows.Add(row);
                Objects.Add(new Relation(_library, row));
            }
            return true;
        }

        public bool Import()
        {
            bool preserveIds = Ask(PromptPreserveObjectIDs);
            foreach (Relation accepted in AcceptedObjects)
            {
                Row row = _rows.First(r => r.Id == accepted.ObjectID);
                int existingId = _guids != null && row["ObjtGUID"] != null && _guids.Contains(row["ObjtGUID"])
                    ? Convert.ToInt32(_guids[row["ObjtGUID"]], CultureInfo.InvariantCulture)
                    : _library.GetObjectIDFromGUID(row["ObjtGUID"], 0);
                if (_library.Store.Get(Folder.FolderTable, row.Get<int>("FolderID")) == null)
                {
                    if (!Ask(PromptCreateFolder))
                    {
                        return false;
                    }
                    var root = _library.Store.Rows(Folder.FolderTable).First(r => r.Get<int>("ParentID") == r.Id);
                    var folder = new Folder(_library) { Name = "Imported", ParentID = root.Id };
                    Folders existing = Folders.GetFoldersByName(_library, folder.Name, true);
                    if (existing.Count == 0)
                    {
                        folder.Commit();
                    }
                    row.Set("FolderID", existing.Count == 0 ? folder.FolderID : existing.First().FolderID);
                }
                var imported = new Row(BaseObject.ObjectTable, existingId != 0 ? existingId : (preserveIds && _library.Store.Get(BaseObject.ObjectTable, row.Id) == null ? row.Id : 0));
                foreach (var field in row.Fields)
                {
                    imported.Fields[field.Key] = field.Value;
                }
                _library.Store.Put(imported);
            }
            return true;
        }

        private static bool Ask(PromptHandler prompt)
        {
            bool answer = false;
            if (prompt != null)
            {
                prompt(ref answer);
            }
            return answer;
        }
    }
}
