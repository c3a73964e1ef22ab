// Stand-in for the closed core library (BelbeDor): user and group accounts, their roles and
// rights, and the record of logins.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using BelbeDor.Common.Data;

namespace BelbeDor
{
    public class GlobalConstants
    {
        public enum InheritBoolean
        {
            False = 0,
            No = 0,
            True = 1,
            Inherit = 2
        }
    }

    /// <summary>
    /// A user or a group. Groups hold role flags and rights; a user lists its groups in
    /// GroupMembers and inherits a role from them where its flag is Inherit.
    /// </summary>
    public class UserAccount : StoredItem
    {
        internal const string AccountTable = "Account";
        internal const string RightsTable = "Rights";

        public enum AccountNameType
        {
            User,
            Group
        }

        public UserAccount(Library library)
            : base(library)
        {
            GroupMembers = new List<int>();
        }

        internal override string TableName { get { return AccountTable; } }

        internal override int Id { get { return UserID; } set { UserID = value; } }

        public int UserID { get; set; }
        public string Name { get; set; }
        public AccountNameType NameType { get; set; }
        public string AdAccountName { get; set; }
        public string Email { get; set; }
        public string TimeZone { get; set; }
        public byte[] Picture { get; set; }
        public GlobalConstants.InheritBoolean Supervisor { get; set; }
        public GlobalConstants.InheritBoolean Author { get; set; }
        public GlobalConstants.InheritBoolean Reviewer { get; set; }
        public GlobalConstants.InheritBoolean Localizer { get; set; }
        public bool Admin { get; set; }
        public int UiLcid { get; set; }
        public bool LockedOut { get; set; }

        /// <summary>
        /// For a user, the ids of the groups it belongs to.
        /// </summary>
        public List<int> GroupMembers { get; set; }

        /// <summary>
        /// The session of a logged-in user; 0 otherwise.
        /// </summary>
        public int SessionID { get; internal set; }

        /// <summary>
        /// Sets the password; only its hash is kept.
        /// </summary>
        public string Password
        {
            set { PasswordHash = Hash(value); }
        }

        public string PasswordHash { get; set; }

        internal bool PasswordMatches(string password)
        {
            return PasswordHash == Hash(password);
        }

        private static string Hash(string password)
        {
            using (var sha = SHA256.Create())
            {
                return Convert.ToBase64String(sha.ComputeHash(Encoding.UTF8.GetBytes(password ?? string.Empty)));
            }
        }

        /// <summary>
        /// Loads the account; an unknown id leaves UserID 0.
        /// </summary>
        public void Load(int id)
        {
            Load(id, false);
        }

        public void Load(int id, bool loadRights)
        {
            if (!LoadRow(id))
            {
                UserID = 0;
            }
        }

        /// <summary>
        /// Loads the user or group with the name (case-insensitive); an unknown name leaves
        /// UserID 0.
        /// </summary>
        public void Load(string name, bool loadRights)
        {
            Row row = Store.Rows(AccountTable).FirstOrDefault(r => string.Equals(r["Name"], name, StringComparison.OrdinalIgnoreCase));
            Load(row == null ? 0 : row.Id, loadRights);
        }

        public int Commit()
        {
            SaveRow();
            return UserID;
        }

        public bool DeleteUser()
        {
            return NameType == AccountNameType.User && DeleteAccount();
        }

        public bool DeleteGroup()
        {
            if (NameType != AccountNameType.Group || !DeleteAccount())
            {
                return false;
            }
            foreach (UserAccount member in GetGroupMembers().Select(item => Account(item.ID)))
            {
                member.GroupMembers.Remove(UserID);
                member.Commit();
            }
            return true;
        }

        private bool DeleteAccount()
        {
            foreach (Row rights in Store.Rows(RightsTable).Where(r => r.Get<int>("AccountID") == UserID))
            {
                Store.Delete(RightsTable, rights.Id);
            }
            return DeleteRow();
        }

        private UserAccount Account(int id)
        {
            var account = new UserAccount(Library);
            account.Load(id);
            return account;
        }

        public static List<DataItem> GetUserNames(Library library, AccountNameType nameType)
        {
            return library.Store.Rows(AccountTable).Where(r => r.Get<AccountNameType>("NameType") == nameType)
                .Select(r => new DataItem(r.Id, r["Name"])).ToList();
        }

        /// <summary>
        /// The users that belong to this group.
        /// </summary>
        public List<DataItem> GetGroupMembers()
        {
            return Store.Rows(AccountTable).Where(r => (r.Get<List<int>>("GroupMembers") ?? new List<int>()).Contains(UserID))
                .Select(r => new DataItem(r.Id, r["Name"])).ToList();
        }

        /// <summary>
        /// The groups this user belongs to.
        /// </summary>
        public List<DataItem> GetUsersGroups()
        {
            return GroupMembers.Select(Account).Where(g => g.UserID != 0).Select(g => new DataItem(g.UserID, g.Name)).ToList();
        }

        public static UserAccount GetAdUserAccount(Library library, string adAccountName)
        {
            var account = new UserAccount(library);
            Row row = library.Store.Rows(AccountTable).FirstOrDefault(r => string.Equals(r["AdAccountName"], adAccountName, StringComparison.OrdinalIgnoreCase));
            account.Load(row == null ? 0 : row.Id);
            return account;
        }

        public int GetCurrentUserUiLcid()
        {
            return UiLcid;
        }

        public void SetCurrentUserUiLcid(int lcid)
        {
            UiLcid = lcid;
            Commit();
        }

        /// <summary>
        /// Rights are read from the library on each request, so there is nothing to refresh.
        /// </summary>
        public void RefreshFolderRights(bool reload)
        {
        }

        /// <summary>
        /// Whether the user has a role, itself or (where its flag is Inherit) through a group.
        /// </summary>
        internal bool HasRole(Func<UserAccount, GlobalConstants.InheritBoolean> role)
        {
            GlobalConstants.InheritBoolean own = role(this);
            if (own != GlobalConstants.InheritBoolean.Inherit)
            {
                return own == GlobalConstants.InheritBoolean.True;
            }
            return GroupMembers.Select(Account).Any(g => g.UserID != 0 && role(g) == GlobalConstants.InheritBoolean.True);
        }

        /// <summary>
        /// The user's rights on a folder: all for a supervisor, else the union of the rights that
        /// the user and its groups hold on the folder or, where they hold none there, on the
        /// nearest parent folder that has some. Null when the folder does not exist.
        /// </summary>
        public Rights GetFolderRights(ref int folderId)
        {
            if (Store.Get(Folder.FolderTable, folderId) == null)
            {
                return null;
            }
            if (HasRole(a => a.Supervisor))
            {
                return Rights.All;
            }
            int current = folderId;
            var seen = new HashSet<int>();
            while (seen.Add(current))
            {
                Rights rights = FindRights("Folder", current);
                if (rights != null)
                {
                    return rights;
                }
                Row folder = Store.Get(Folder.FolderTable, current);
                if (folder == null)
                {
                    break;
                }
                current = folder.Get<int>("ParentID");
            }
            return new Rights(0, 0);
        }

        /// <summary>
        /// The user's rights on a release state: all for a supervisor, else the union of what the
        /// user and its groups hold on it. Null when the state does not exist.
        /// </summary>
        public Rights GetStateRights(ref int releaseStateId)
        {
            if (Store.Get(ReleaseState.StateTable, releaseStateId) == null)
            {
                return null;
            }
            return HasRole(a => a.Supervisor) ? Rights.All : FindRights("State", releaseStateId) ?? new Rights(0, 0);
        }

        private Rights FindRights(string kind, int targetId)
        {
            var accounts = new List<int>(GroupMembers) { UserID };
            var rows = Store.Rows(RightsTable).Where(r => r["Kind"] == kind && r.Get<int>("TargetID") == targetId && accounts.Contains(r.Get<int>("AccountID"))).ToList();
            if (rows.Count == 0)
            {
                return null;
            }
            return new Rights(rows.Aggregate(0, (all, r) => all | r.Get<int>("FolderRights")), rows.Aggregate(0, (all, r) => all | r.Get<int>("ObjectRights")));
        }
    }

    /// <summary>
    /// Rights as bit flags: FolderRights List 2, Read 4, Publish 8, Write 16, Delete 32,
    /// ChangeReleaseState 64, ChangeVersion 128, ChangePermission 256, ModifyFolders 512;
    /// ObjectRights one bit per object type to create, and its template.
    /// </summary>
    public class Rights
    {
        internal static readonly Rights All = new Rights(1022, 536870910);

        internal Rights(int folderRights, int objectRights)
        {
            FolderRights = folderRights;
            ObjectRights = objectRights;
        }

        public int FolderRights { get; private set; }

        public int ObjectRights { get; private set; }
    }

    public enum UserAccessResult
    {
        Succeeded,
        Failed,
        LockedOut,
        LockoutCleared
    }

    public class UserAccessEntry : StoredItem
    {
        internal const string AccessTable = "UserAccess";

        internal UserAccessEntry(Library library)
            : base(library)
        {
        }

        internal override string TableName { get { return AccessTable; } }

        internal override int Id { get; set; }

        public int UserId { get; set; }
        public DateTime AccessTime { get; set; }
        public UserAccessResult Result { get; set; }
        public Enums.BelbeDorModule Application { get; set; }
        public string IpAddress { get; set; }

        internal static void Record(Library library, int userId, UserAccessResult result)
        {
            new UserAccessEntry(library)
            {
                UserId = userId,
                AccessTime = DateTime.UtcNow,
                Result = result,
                Application = Library.ModuleType,
                IpAddress = string.Empty
            }.SaveRow();
        }
    }

    /// <summary>
    /// A user's login record and lock-out state.
    /// </summary>
    public class UserAccess
    {
        private readonly UserAccount _user;

        public UserAccess(Library library, int userId)
        {
            _user = new UserAccount(library);
            _user.Load(userId);
        }

        public bool IsLockedOut { get { return _user.LockedOut; } }

        public void ClearLockedUser()
        {
            _user.LockedOut = false;
            _user.Commit();
            UserAccessEntry.Record(_user.Library, _user.UserID, UserAccessResult.LockoutCleared);
        }

        /// <summary>
        /// The user's latest logins, newest first, at most maximum of them.
        /// </summary>
        public static IEnumerable<UserAccessEntry> GetAccessHistory(Library library, int userId, int maximum)
        {
            return StoredItem.LoadAll(library, () => new UserAccessEntry(library), r => r.Get<int>("UserId") == userId)
                .OrderByDescending(e => e.AccessTime).ThenByDescending(e => e.Id).Take(maximum).ToList();
        }
    }
}

namespace BelbeDor.Common.Data
{
    /// <summary>
    /// An id with its name, as account lists return them.
    /// </summary>
    public class DataItem
    {
        public DataItem(int id, string name)
        {
            ID = id;
            Name = name;
        }

        public int ID { get; private set; }

        public string Name { get; private set; }
    }
}
