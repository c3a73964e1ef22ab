// Stand-in for the closed core library (BelbeDor): folders and release states.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace BelbeDor
{
    /// <summary>
    /// A folder. The root folder is its own parent.
    /// </summary>
    public class Folder : StoredItem
    {
        internal const string FolderTable = "Folder";

        public Folder(Library library)
            : base(library)
        {
        }

        /// <summary>
        /// Loads the folder; an unknown id leaves Loaded false.
        /// </summary>
        public Folder(Library library, int folderId)
            : base(library)
        {
            Loaded = LoadRow(folderId);
        }

        internal override string TableName { get { return FolderTable; } }

        internal override int Id { get { return FolderID; } set { FolderID = value; } }

        public int FolderID { get; set; }
        public string Name { get; set; }
        public int ParentID { get; set; }
        public string GUID { get; set; }

        public bool Loaded { get; private set; }

        public bool HasChildren
        {
            get { return Store.Rows(FolderTable).Any(r => r.Get<int>("ParentID") == FolderID && r.Id != FolderID); }
        }

        /// <summary>
        /// Saves the folder: null on success, else why not (an empty name, a missing parent, a
        /// parent that is the folder itself or one of its subfolders, or a sibling with the same
        /// name). The root stays its own parent.
        /// </summary>
        public string Commit()
        {
            if (string.IsNullOrEmpty(Name))
            {
                return "The folder has no name.";
            }
            if (Store.Get(FolderTable, ParentID) == null)
            {
                return "The parent folder does not exist.";
            }
            Row stored = Store.Get(FolderTable, FolderID);
            if ((stored == null || stored.Get<int>("ParentID") != FolderID) && IsSelfOrSubfolder(ParentID))
            {
                return "A folder cannot be moved into itself or one of its subfolders.";
            }
            if (Store.Rows(FolderTable).Any(r => r.Id != FolderID && r.Get<int>("ParentID") == ParentID && string.Equals(r["Name"], Name, StringComparison.OrdinalIgnoreCase)))
            {
                return "A folder with that name already exists here.";
            }
            if (string.IsNullOrEmpty(GUID))
            {
                GUID = Guid.NewGuid().ToString("N");
            }
            SaveRow();
            Loaded = true;
            return null;
        }

        /// <summary>
        /// True when the folder is this one or lies below it.
        /// </summary>
        private bool IsSelfOrSubfolder(int folderId)
        {
            for (Row row = Store.Get(FolderTable, folderId); row != null; row = row.Get<int>("ParentID") == row.Id ? null : Store.Get(FolderTable, row.Get<int>("ParentID")))
            {
                if (row.Id == FolderID)
                {
                    return true;
                }
            }
            return false;
        }

        public int ObjectCount()
        {
            return Store.Rows(BaseObject.ObjectTable).Count(r => r.Get<int>("FolderID") == FolderID);
        }

        /// <summary>
        /// Deletes an empty folder with no subfolders.
        /// </summary>
        public bool DeleteFolder()
        {
            if (HasChildren || ObjectCount() > 0 || FolderID == ParentID)
            {
                return false;
            }
            return DeleteRow();
        }

        public Folders get_ChildFolders()
        {
            var folders = new Folders();
            AddSubFoldersToCollection(folders, false, false, false);
            return folders;
        }

        /// <summary>
        /// Adds the direct subfolders, and with recurse theirs too.
        /// </summary>
        public void AddSubFoldersToCollection(Folders target, bool recurse, bool applySecurity, bool includeSelf)
        {
            if (includeSelf)
            {
                target.Add(this);
            }
            foreach (Row row in Store.Rows(FolderTable).Where(r => r.Get<int>("ParentID") == FolderID && r.Id != FolderID))
            {
                var child = new Folder(Library, row.Id);
                target.Add(child);
                if (recurse)
                {
                    child.AddSubFoldersToCollection(target, true, applySecurity, false);
                }
            }
        }
    }

    public class Folders : IEnumerable<Folder>
    {
        private readonly List<Folder> _folders = new List<Folder>();

        public int Count { get { return _folders.Count; } }

        internal void Add(Folder folder)
        {
            _folders.Add(folder);
        }

        /// <summary>
        /// Every folder with that name, matched exactly or ignoring case.
        /// </summary>
        public static Folders GetFoldersByName(Library library, string name, bool ignoreCase)
        {
            var folders = new Folders();
            StringComparison comparison = ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal;
            foreach (Row row in library.Store.Rows(Folder.FolderTable).Where(r => string.Equals(r["Name"], name, comparison)))
            {
                folders.Add(new Folder(library, row.Id));
            }
            return folders;
        }

        public IEnumerator<Folder> GetEnumerator()
        {
            return _folders.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class ReleaseState : StoredItem
    {
        internal const string StateTable = "ReleaseState";

        public enum StateType
        {
            RS_NORMAL,
            RS_REVIEW,
            RS_EDITORIAL,
            RS_RELEASED
        }

        public ReleaseState(Library library)
            : base(library)
        {
        }

        internal override string TableName { get { return StateTable; } }

        internal override int Id { get { return StateID; } set { StateID = value; } }

        public int StateID { get; set; }
        public string GUID { get; set; }
        public string State { get; set; }
        public Color BackColor { get; set; }
        public Color ForeColor { get; set; }
        public StateType Type { get; set; }

        public void Load(int stateId)
        {
            if (!LoadRow(stateId))
            {
                StateID = 0;
            }
        }
    }

    public class ReleaseStates : Dictionary<int, ReleaseState>
    {
        private readonly Library _library;

        public ReleaseStates(Library library)
        {
            _library = library;
        }

        internal void LoadAll()
        {
            Clear();
            foreach (ReleaseState state in StoredItem.LoadAll(_library, () => new ReleaseState(_library)))
            {
                Add(state.StateID, state);
            }
        }

        /// <summary>
        /// Loads the states the current user may see: those it holds any right on.
        /// </summary>
        public void LoadAllBySecurity()
        {
            LoadAll();
            foreach (int stateId in Keys.ToList())
            {
                int id = stateId;
                Rights rights = _library.CurrentUser.GetStateRights(ref id);
                if (rights == null || rights.FolderRights == 0)
                {
                    Remove(stateId);
                }
            }
        }
    }
}
