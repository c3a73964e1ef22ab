// Stand-in for the closed core library (BelbeDor): the library session. A Library opens one
// library file (Jet: Filename or DBName; SQL Server: the file named by SQLServer and SQLDatabase,
// as no SQL Server runs here), logs a user in and gives access to its objects.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using BelbeDor.Data;
using BelbeDor.Licensing;
using BelbeDor.Locks;
using BelbeDor.Localize;
using BelbeDor.RelationsQueries;
using Microsoft.VisualBasic;

namespace BelbeDor
{
    public class Library
    {
        /// <summary>
        /// The newest library version this core reads; older files need an upgrade.
        /// </summary>
        internal const string CurrentVersion = "6.07";

        private string _filename;
        private Store _store;

        public Library()
        {
            Locking = new Locking(this);
            ObjectFactory = new ObjectFactory(this);
            RelationFactory = new RelationFactory(this);
            LicenseAllocator = new LicenseAllocator();
            License = new License();
        }

        public static Enums.BelbeDorModule ModuleType { get; set; }

        public DatabaseType DatabaseType { get; set; }

        public string Filename
        {
            get { return _filename; }
            set { _filename = value; }
        }

        public string DBName
        {
            get { return DatabaseType == DatabaseType.SQL ? System.IO.Path.Combine(SQLServer ?? string.Empty, SQLDatabase ?? string.Empty) : _filename; }
            set { _filename = value; }
        }

        public string SQLServer { get; set; }
        public string SQLDatabase { get; set; }
        public bool SQLTrusted { get; set; }
        public bool SQLConnectionPoolingEnabled { get; set; }
        public string SQLLoginID { get; set; }
        public string SQLPassword { get; set; }

        internal Store Store
        {
            get
            {
                if (_store == null)
                {
                    throw new InvalidOperationException("The library is not open.");
                }
                return _store;
            }
        }

        public bool IsLibraryOpen { get { return _store != null; } }

        /// <summary>
        /// Opens the library file; throws when it cannot be read. A read-only request is kept.
        /// </summary>
        public bool OpenLibrary(ref bool isReadOnly)
        {
            string file = DatabaseType == DatabaseType.SQL ? DBName + ".xml" : DBName;
            if (string.IsNullOrEmpty(file) || !System.IO.File.Exists(file))
            {
                throw new System.IO.FileNotFoundException("Library file not found.", file);
            }
            _store = Store.Open(file);
            IsReadOnly = isReadOnly;
            return true;
        }

        public void CloseLibrary(bool releaseLocks, bool logout)
        {
            if (_store != null && releaseLocks && CurrentUser != null)
            {
                lock (_store.Locks)
                {
                    foreach (int objectId in _store.Locks.Where(l => l.Value.SessionID == CurrentUser.SessionID).Select(l => l.Key).ToList())
                    {
                        _store.Locks.Remove(objectId);
                    }
                }
            }
            if (logout)
            {
                CurrentUser = null;
            }
            _store = null;
        }

        internal bool IsReadOnly { get; private set; }

        /// <summary>
        /// True when a user (not a group) with that name and password exists and is not locked
        /// out; CurrentUser is then that user, with a new session id. Each try of a known user is
        /// recorded in its access history.
        /// </summary>
        public bool Login(string username, string password)
        {
            var user = new UserAccount(this);
            user.Load(username, false);
            if (user.UserID == 0 || user.NameType != UserAccount.AccountNameType.User)
            {
                return false;
            }
            if (user.LockedOut || !user.PasswordMatches(password))
            {
                UserAccessEntry.Record(this, user.UserID, user.LockedOut ? UserAccessResult.LockedOut : UserAccessResult.Failed);
                return false;
            }
            UserAccessEntry.Record(this, user.UserID, UserAccessResult.Succeeded);
            LoginAs(user);
            return true;
        }

        internal void LoginAs(UserAccount user)
        {
            lock (Store)
            {
                user.SessionID = ++Store.NextSessionId;
            }
            CurrentUser = user;
        }

        public UserAccount CurrentUser { get; private set; }

        public string Version { get { return Store.Version; } }

        internal Row Information
        {
            get { return Store.Get("Library", 0) ?? new Row("Library", 0); }
        }

        public string Title { get { return Information["Title"]; } }
        public string Subject { get { return Information["Subject"]; } }
        public string Owner { get { return Information["Owner"]; } }
        public string Company { get { return Information["Company"]; } }
        public string Name { get { return Information["Name"]; } }
        public string Comments { get { return Information["Comments"]; } }
        public int CultureID { get { return Information.Get<int>("CultureID") == 0 ? CultureInfo.InvariantCulture.LCID : Information.Get<int>("CultureID"); } }

        /// <summary>
        /// The folder of the library file; linked content is found relative to it.
        /// </summary>
        public string Path { get { return System.IO.Path.GetDirectoryName(Store.Path); } }

        public LibraryOptions LibraryOptions { get { return new LibraryOptions(Information); } }

        public LicenseAllocator LicenseAllocator { get; private set; }

        public License License { get; private set; }

        public LocalizationManager Localization { get { return new LocalizationManager(this); } }

        public Locking Locking { get; private set; }

        public ObjectFactory ObjectFactory { get; private set; }

        public RelationFactory RelationFactory { get; private set; }

        public ReleaseStates ReleaseStates
        {
            get
            {
                var states = new ReleaseStates(this);
                states.LoadAll();
                return states;
            }
        }

        public bool HasVariants
        {
            get { return Store.Rows(BaseObject.ObjectTable).Any(r => r.Get<int>("VariantParentID") > 0); }
        }

        internal string UserName { get { return CurrentUser == null ? string.Empty : CurrentUser.Name; } }

        public int GetFolderIDFromGUID(string guid)
        {
            Row row = Store.Rows(Folder.FolderTable).FirstOrDefault(r => string.Equals(r["GUID"], guid, StringComparison.OrdinalIgnoreCase));
            return row == null ? 0 : row.Id;
        }

        /// <summary>
        /// The object id of the default character or paragraph style (the first style marked as
        /// that type's default, else the first style of that type); 0 when there is none.
        /// </summary>
        public int StyleDefault(ref StyleTypes styleType)
        {
            string type = styleType.ToString();
            var styles = Store.Rows(BaseObject.ObjectTable).Where(r => r["ObjectType"] == "STYLE" && r["StyleType"] == type).ToList();
            Row style = styles.FirstOrDefault(r => r.Get<bool>("IsDefault")) ?? styles.FirstOrDefault();
            return style == null ? 0 : style.Id;
        }

        public bool ObjectsExists(ref Collection objectIds, ref Collection invalidIds)
        {
            bool allExist = true;
            foreach (object id in objectIds)
            {
                if (Store.Get(BaseObject.ObjectTable, Convert.ToInt32(id, CultureInfo.InvariantCulture)) == null)
                {
                    invalidIds.Add(id);
                    allExist = false;
                }
            }
            return allExist;
        }

        public Relation GetRelationFromGUID(string guid)
        {
            Row row = Store.Rows(BaseObject.ObjectTable).FirstOrDefault(r => string.Equals(r["ObjtGUID"], guid, StringComparison.OrdinalIgnoreCase));
            return row == null ? null : new Relation(this, row);
        }

        public string ObjectTypeFromID(int objectId)
        {
            Row row = Store.Get(BaseObject.ObjectTable, objectId);
            return row == null ? string.Empty : row["ObjectType"];
        }

        public int GetObjectIDFromGUID(string guid, int defaultValue)
        {
            Relation relation = GetRelationFromGUID(guid);
            return relation == null ? defaultValue : relation.ObjectID;
        }

        public string GetGUIDFromObjectID(int objectId)
        {
            Row row = Store.Get(BaseObject.ObjectTable, objectId);
            return row == null ? string.Empty : row["ObjtGUID"];
        }

        /// <summary>
        /// Throws ObjectNotExist when there is no object with that id.
        /// </summary>
        public Relation GetRelation(int objectId, bool loadDetails)
        {
            Relation relation = FindRelation(objectId);
            if (relation == null)
            {
                throw new ObjectNotExist(objectId);
            }
            return relation;
        }

        /// <summary>
        /// Null when there is no object with that id.
        /// </summary>
        internal Relation FindRelation(int objectId)
        {
            Row row = Store.Get(BaseObject.ObjectTable, objectId);
            return row == null ? null : new Relation(this, row);
        }

        /// <summary>
        /// Whether the current user may read the object: Read (4) on its folder and, where it has
        /// one, on its release state.
        /// </summary>
        internal bool MayRead(Row row)
        {
            int folderId = row.Get<int>("FolderID");
            int stateId = row.Get<int>("StateID");
            Rights folderRights = CurrentUser.GetFolderRights(ref folderId);
            Rights stateRights = stateId == 0 ? folderRights : CurrentUser.GetStateRights(ref stateId);
            return folderRights != null && stateRights != null && (folderRights.FolderRights & stateRights.FolderRights & 4) != 0;
        }

        /// <summary>
        /// Every object's id keyed by its GUID.
        /// </summary>
        public Collection GetGUIDS()
        {
            var guids = new Collection();
            foreach (Row row in Store.Rows(BaseObject.ObjectTable))
            {
                guids.Add(row.Id, row["ObjtGUID"]);
            }
            return guids;
        }

        public object NewObject(string objectType)
        {
            return BaseObject.Create(this, objectType);
        }

        /// <summary>
        /// Points every use of one object (book contents, hyperlink targets, embedded topics) at
        /// another, then deletes the object.
        /// </summary>
        public void ReplaceRels(int objectId, int replacementId, string objectType, bool includeVariants)
        {
            foreach (Row row in Store.Rows(BaseObject.ObjectTable))
            {
                bool changed = false;
                foreach (string field in new[] { BaseObject.ChildrenField, "Targets" })
                {
                    List<int> ids = row.Get<List<int>>(field);
                    if (ids != null && ids.Contains(objectId))
                    {
                        row.Set(field, ids.Select(id => id == objectId ? replacementId : id).ToList());
                        changed = true;
                    }
                }
                string contents = row["Contents"];
                if (contents != null && contents.Contains("\"" + objectId + "\""))
                {
                    row["Contents"] = contents.Replace("ObjectID=\"" + objectId + "\"", "ObjectID=\"" + replacementId + "\"");
                    changed = true;
                }
                string text = row["Text"];
                if (text != null && text.Contains("id=\"" + objectId + "\""))
                {
                    row["Text"] = text.Replace("<tref id=\"" + objectId + "\"", "<tref id=\"" + replacementId + "\"")
                        .Replace("<href id=\"" + objectId + "\"", "<href id=\"" + replacementId + "\"");
                    changed = true;
                }
                if (changed)
                {
                    Store.Put(row);
                }
            }
            bool breakRelationLocks = false;
            DeleteObject(objectId, ref breakRelationLocks);
        }

        public Relations GetRelationsForListOfObjects(ListOfIDs objectIds, bool loadVariantCriteria, bool applySecurity)
        {
            var relations = new Relations(this);
            foreach (int objectId in objectIds)
            {
                Relation relation = FindRelation(objectId);
                if (relation != null && (!applySecurity || MayRead(Store.Get(BaseObject.ObjectTable, objectId))))
                {
                    relations.Add(relation);
                }
            }
            return relations;
        }

        /// <summary>
        /// Deletes an object that nothing uses: -1 (true) when deleted, 0 when it is still used or
        /// does not exist.
        /// </summary>
        public int DeleteObject(int objectId, ref bool breakRelationLocks)
        {
            if (Store.Get(BaseObject.ObjectTable, objectId) == null || BaseObject.Parents(this, objectId).Any())
            {
                return 0;
            }
            Store.Delete(BaseObject.ObjectTable, objectId);
            foreach (Row assignment in Store.Rows(VariableAssignment.AssignmentTable).Where(r => r.Get<int>("ObjectID") == objectId))
            {
                Store.Delete(VariableAssignment.AssignmentTable, assignment.Id);
            }
            lock (Store.Locks)
            {
                Store.Locks.Remove(objectId);
            }
            return -1;
        }

        /// <summary>
        /// The topic's text: &lt;topic&gt; with &lt;p id=".."&gt; paragraphs, empty when the topic has none.
        /// </summary>
        public string GetTopicTextAsXMLFromObjectID(int objectId)
        {
            Row row = Store.Get(BaseObject.ObjectTable, objectId);
            if (row == null)
            {
                throw new ObjectNotExist(objectId);
            }
            return row["Text"] ?? "<topic />";
        }
    }

    public class LibraryOptions
    {
        private readonly Row _information;

        internal LibraryOptions(Row information)
        {
            _information = information;
        }

        public long[] FileTileFoldersAsArray
        {
            get { return (_information.Get<List<int>>("FileTileFolders") ?? new List<int>()).Select(id => (long)id).ToArray(); }
        }

        public int DefaultReleaseState { get { return _information.Get<int>("DefaultReleaseState"); } }

        public string PublishingServerPath { get { return _information["PublishingServerPath"]; } }

        public string PublishingServerUrl { get { return _information["PublishingServerUrl"]; } }

        public bool SaasEnabled { get { return _information.Get<bool>("SaasEnabled"); } }
    }

    /// <summary>
    /// Object locks, shared by every session on the library, kept for the life of the process.
    /// </summary>
    public class Locking
    {
        private readonly Library _library;

        internal Locking(Library library)
        {
            _library = library;
        }

        private Dictionary<int, LockEntry> Locks { get { return _library.Store.Locks; } }

        private int SessionID { get { return _library.CurrentUser == null ? 0 : _library.CurrentUser.SessionID; } }

        /// <summary>
        /// Null when the current session holds the lock now; else who holds it. Throws
        /// ObjectNotExist when there is no object with that id.
        /// </summary>
        public LockByUserException LockObject(int objectId, ref LockType lockType, ref bool isWriteLock, ref int reason)
        {
            if (_library.Store.Get(BaseObject.ObjectTable, objectId) == null)
            {
                throw new ObjectNotExist(objectId);
            }
            lock (Locks)
            {
                LockEntry entry;
                if (Locks.TryGetValue(objectId, out entry) && entry.SessionID != SessionID)
                {
                    reason = 1;
                    return new LockByUserException(objectId, entry.UserName, entry.SessionID);
                }
                Locks[objectId] = new LockEntry { SessionID = SessionID, UserName = _library.UserName, IsWriteLock = isWriteLock };
                reason = 0;
                return null;
            }
        }

        internal void Lock(int objectId)
        {
            var lockType = LockType.WriteLock;
            bool isWriteLock = true;
            int reason = 0;
            LockObject(objectId, ref lockType, ref isWriteLock, ref reason);
        }

        /// <summary>
        /// Frees the object's lock, whichever session holds it.
        /// </summary>
        public void UnlockObject(int objectId, ref bool breakRelationLocks)
        {
            lock (Locks)
            {
                Locks.Remove(objectId);
            }
        }

        public bool IsObjectLocked2(int objectId, bool checkRelations, ref bool isRelationLock, ref LockByUserException lockInformation)
        {
            lock (Locks)
            {
                LockEntry entry;
                isRelationLock = false;
                if (!Locks.TryGetValue(objectId, out entry))
                {
                    return false;
                }
                lockInformation = new LockByUserException(objectId, entry.UserName, entry.SessionID);
                return true;
            }
        }

        public bool IsObjectLockedByCurrentSession(int objectId)
        {
            lock (Locks)
            {
                LockEntry entry;
                return Locks.TryGetValue(objectId, out entry) && entry.SessionID == SessionID;
            }
        }

        /// <summary>
        /// Locks live as long as the process here, so there is nothing to renew.
        /// </summary>
        public void UpdateObjectLocks()
        {
        }
    }

    public class ObjectFactory
    {
        private readonly Library _library;

        internal ObjectFactory(Library library)
        {
            _library = library;
        }

        /// <summary>
        /// Loads an object as its own class; throws ObjectNotExist when there is no object with
        /// that id, or when it is not of the type asked for.
        /// </summary>
        public BaseObject OpenObject(int objectId, string objectType, bool loadDetails)
        {
            Row row = _library.Store.Get(BaseObject.ObjectTable, objectId);
            if (row == null || (!string.IsNullOrEmpty(objectType) && row["ObjectType"] != objectType))
            {
                throw new ObjectNotExist(objectId);
            }
            BaseObject baseObject = BaseObject.Create(_library, row["ObjectType"]);
            baseObject.LoadObject(objectId);
            return baseObject;
        }
    }

    public class RelationFactory
    {
        private readonly Library _library;

        internal RelationFactory(Library library)
        {
            _library = library;
        }

        public Relations GetRelations(RelationsQueries.ObjectType query)
        {
            return Select(r => r["ObjectType"] == query.ObjectTypeName && (query.IncludeVariants || r.Get<int>("VariantParentID") <= 0) && (!query.ApplySecurity || _library.MayRead(r)));
        }

        public Relations GetRelationsWithVariants(Variants query)
        {
            return Select(r => r.Get<int>("VariantParentID") == query.ObjectID);
        }

        public Relations GetRelationsWithSecurity(RecentlyModified query)
        {
            var relations = new Relations(_library);
            foreach (Row row in _library.Store.Rows(BaseObject.ObjectTable)
                .Where(r => r.Get<int>("ModifiedByID") == query.UserID && _library.MayRead(r))
                .OrderByDescending(r => r.Get<DateTime>("Modified"))
                .Take(query.Limit))
            {
                relations.Add(new Relation(_library, row));
            }
            return relations;
        }

        private Relations Select(Func<Row, bool> where)
        {
            var relations = new Relations(_library);
            foreach (Row row in _library.Store.Rows(BaseObject.ObjectTable).Where(where))
            {
                relations.Add(new Relation(_library, row));
            }
            return relations;
        }
    }
}
