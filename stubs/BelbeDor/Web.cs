// Stand-in for the closed core library (BelbeDor): per-user options of the web applications and
// logging in a directory user.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;

namespace BelbeDor
{
    public class WebUserOption : StoredItem
    {
        internal const string OptionTable = "WebUserOption";

        public WebUserOption(Library library)
            : base(library)
        {
        }

        internal override string TableName { get { return OptionTable; } }

        internal override int Id { get; set; }

        public int UserId { get; set; }
        public string OptionName { get; set; }
        public string OptionValue { get; set; }
        public Enums.WebApplication Application { get; set; }

        /// <summary>
        /// Saves the option for the current user, replacing its earlier value.
        /// </summary>
        public void Commit()
        {
            UserId = Library.CurrentUser.UserID;
            Row existing = Store.Rows(OptionTable).FirstOrDefault(r => r.Get<int>("UserId") == UserId && r.Get<Enums.WebApplication>("Application") == Application && r["OptionName"] == OptionName);
            Id = existing == null ? 0 : existing.Id;
            SaveRow();
        }
    }

    public class WebUserOptions : List<WebUserOption>
    {
        private readonly Library _library;

        public WebUserOptions(Library library)
        {
            _library = library;
        }

        public void LoadByUserIdAndApplication(int userId, Enums.WebApplication application)
        {
            Clear();
            AddRange(StoredItem.LoadAll(_library, () => new WebUserOption(_library), r => r.Get<int>("UserId") == userId && r.Get<Enums.WebApplication>("Application") == application));
        }
    }

    /// <summary>
    /// Logs in the library account whose directory name is the authenticated user's.
    /// </summary>
    public class UserAccountsActiveDirectoryManager
    {
        public enum LoginResult
        {
            Success,
            NotAuthenticated,
            NoAccount
        }

        public Func<bool> IsAuthenticated { get; set; }
        public Func<string> GetFullUserName { get; set; }
        public Func<StringCollection, string, string> CheckGroupMembership { get; set; }
        public Func<StringCollection> GetGroups { get; set; }
        public Func<string> GetUserDisplayName { get; set; }

        public LoginResult LoginDomainAuthentication(Library library)
        {
            if (IsAuthenticated == null || !IsAuthenticated())
            {
                return LoginResult.NotAuthenticated;
            }
            UserAccount account = UserAccount.GetAdUserAccount(library, GetFullUserName());
            if (account.UserID == 0 || account.NameType != UserAccount.AccountNameType.User)
            {
                return LoginResult.NoAccount;
            }
            library.LoginAs(account);
            return LoginResult.Success;
        }
    }
}
