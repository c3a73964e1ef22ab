/*
 * Exposes user and group administration over a core library as a service contract, mapping core
 * UserAccount objects to DTOs through DtoFactory and back through CoreObjectFactory. Every
 * operation except SetCurrentUserUiLcid first calls ValidateMethodCall; read operations pass
 * AccessType.None, and most write operations require AccessType.User with UserType.Administrator.
 * Lookups go through private helpers that throw IdentifierException when an id or name is unknown
 * or names the wrong kind of account, since users and groups share one account table. Exceptions
 * inside the try blocks are passed to WrapException and its result is thrown. The single-instance
 * mode means one object serves every call.
 */
namespace Belbedor.API.Services
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.ServiceModel;

    using BelbeDor;

    using Belbedor.API.Dto;
    using Belbedor.API.Exceptions;
    using Belbedor.API.Server;

    using BelbeDor.Common.Data;
    using Belbedor.Framework.Logging;
    using UserAccess = Belbedor.API.Dto.UserAccess;

    /// <summary>
    /// Service for managing user accounts.
    /// </summary>
    [APIService(Address = "UserAccount", Contract = typeof(IUserAccount))]
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
    public class UserAccount : ServiceBase, IUserAccount
    {
        private static readonly Logger _logger = LoggerManager.GetLogger(typeof(UserAccount));

        #region Public Methods

        /// <summary>
        /// Asking for a group's id here fails with IdentifierException, because the helper also
        /// checks NameType.
        /// </summary>
        public Dto.UserAccount GetUser(int userId)
        {
            this.ValidateMethodCall(AccessType.None);
            try
            {
                // The same lookup path is used by GetUserByName with a name and by GetGroup and
                // GetGroupByName with the Group type.
                var coreUser = this.GetUserAccountWithType(userId, BelbeDor.UserAccount.AccountNameType.User);
                return DtoFactory.CreateUser(coreUser);
            }
            catch (Exception ex)
            {
                throw WrapException(ex);
            }
        }

        public Dto.UserAccount GetUserByName(string userName)
        {
            this.ValidateMethodCall(AccessType.None);
            try
            {
                var coreUser = this.GetUserAccountWithType(userName, BelbeDor.UserAccount.AccountNameType.User);
                return DtoFactory.CreateUser(coreUser);
            }
            catch (Exception ex)
            {
                throw WrapException(ex);
            }
        }

        public Dto.UserAccount GetUserByAdAccountName(string adAccountName)
        {
            this.ValidateMethodCall(AccessType.None);
            try
            {
                var coreUser = this.GetUserAccountByAdAccountName(adAccountName, BelbeDor.UserAccount.AccountNameType.User);
                return DtoFactory.CreateUser(coreUser);
            }
            catch (Exception ex)
            {
                throw WrapException(ex);
            }
        }

        /// <summary>
        /// Returns one DTO per account name of type User that GetUserNames reports; when there are
        /// none, the list is empty.
        /// </summary>
        public IList<Dto.UserAccount> GetUsers()
        {
            this.ValidateMethodCall(AccessType.None);
            try
            {
                var dataItems = BelbeDor.UserAccount.GetUserNames(this.Library, BelbeDor.UserAccount.AccountNameType.User);
                var users = new List<Dto.UserAccount>();

                // Don't obtain collection of UserAccount objects yet because it loads all custom fields into memory.  Slow.
                var coreUser = new BelbeDor.UserAccount(this.Library);
                // A single core object is reused: each Load refills it, and the DTO is built
                // straight after so it captures that account before the next Load overwrites it.
                foreach (var dataItem in dataItems)
                {
                    coreUser.Load(dataItem.ID);
                    users.Add(DtoFactory.CreateUser(coreUser));
                }

                return users;
            }
            catch (Exception ex)
            {
                throw WrapException(ex);
            }
        }

        public Dto.Group GetGroup(int groupId)
        {
            this.ValidateMethodCall(AccessType.None);
            try
            {
                var coreGroup = this.GetUserAccountWithType(groupId, BelbeDor.UserAccount.AccountNameType.Group);
                return DtoFactory.CreateGroup(coreGroup);
            }
            catch (Exception ex)
            {
                throw WrapException(ex);
            }
        }

        public Dto.Group GetGroupByName(string groupName)
        {
            this.ValidateMethodCall(AccessType.None);
            try
            {
                var coreGroup = this.GetUserAccountWithType(groupName, BelbeDor.UserAccount.AccountNameType.Group);
                return DtoFactory.CreateGroup(coreGroup);
            }
            catch (Exception ex)
            {
                throw WrapException(ex);
            }
        }

        /// <summary>
        /// Mirrors GetUsers, but lists accounts of type Group and builds Group DTOs.
        /// </summary>
        public IList<Dto.Group> GetGroups()
        {
            this.ValidateMethodCall(AccessType.None);
            try
            {
                var dataItems = BelbeDor.UserAccount.GetUserNames(this.Library, BelbeDor.UserAccount.AccountNameType.Group);
                var users = new List<Dto.Group>();

                // Don't obtain collection of UserAccount objects yet because it loads all custom fields into memory.  Slow.
                var coreUser = new BelbeDor.UserAccount(this.Library);
                foreach (var dataItem in dataItems)
                {
                    coreUser.Load(dataItem.ID);
                    users.Add(DtoFactory.CreateGroup(coreUser));
                }

                return users;
            }
            catch (Exception ex)
            {
                throw WrapException(ex);
            }
        }

        /// <summary>
        /// Gets users that are a member of the supplied group.
        /// </summary>
        /// <param name="groupId"></param>
        /// <returns></returns>
        public IList<Dto.UserAccount> GetGroupMembers(int groupId)
        {
            this.ValidateMethodCall(AccessType.None);
            try
            {
                var users = new List<Dto.UserAccount>();
                var coreGroup = this.GetUserAccountWithType(groupId, BelbeDor.UserAccount.AccountNameType.Group);
                // The member list is fetched before the loop because the same coreGroup object is
                // then reused to load each member, which overwrites the group's own data.
                var dataItems = coreGroup.GetGroupMembers();
                foreach (var dataItem in dataItems)
                {
                    // Don't obtain collection of UserAccount objects yet because it loads all custom fields into memory.  Slow.
                    coreGroup.Load(dataItem.ID);
                    // Member entries are loaded without a NameType check and turned into User
                    // DTOs.
                    users.Add(DtoFactory.CreateUser(coreGroup));
                }

                return users;
            }
            catch (Exception ex)
            {
                throw WrapException(ex);
            }
        }

        /// <summary>
        /// Get groups for a user.
        /// </summary>
        /// <param name="userId"></param>
        /// <returns></returns>
        public IList<Dto.Group> GetUsersGroups(int userId)
        {
            this.ValidateMethodCall(AccessType.None);
            try
            {
                var groups = new List<Dto.Group>();
                // The user must exist and be of type User; otherwise IdentifierException is thrown
                // before any groups are read.
                var coreUser = this.GetUserAccountWithType(userId, BelbeDor.UserAccount.AccountNameType.User);
                // As in GetGroupMembers, the list is taken first, and coreUser is then reloaded
                // with each group in turn.
                var dataItems = coreUser.GetUsersGroups();
                foreach (var dataItem in dataItems)
                {
                    // Don't obtain collection of UserAccount objects yet because it loads all custom fields into memory.  Slow.
                    coreUser.Load(dataItem.ID);
                    groups.Add(DtoFactory.CreateGroup(coreUser));
                }

                return groups;
            }
            catch (Exception ex)
            {
                throw WrapException(ex);
            }
        }

        public void ChangePassword(int userId, string password)
        {
            // Uses the same administrator-level validation as the other write operations.
            this.ValidateMethodCall(AccessType.User, UserType.Administrator);
            try
            {
                var coreUser = this.GetUserAccountWithType(userId, BelbeDor.UserAccount.AccountNameType.User);
                // The new password is assigned as given; nothing changes in storage until Commit.
                coreUser.Password = password;
                coreUser.Commit();
            }
            catch (Exception ex)
            {
                throw WrapException(ex);
            }
        }

        /// <summary>
        /// Sets groups for a user.
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="groupIds"></param>
        public void SetUsersGroups(int userId, IList<int> groupIds)
        {
            this.ValidateMethodCall(AccessType.User, UserType.Administrator);
            try
            {
                var coreUser = this.GetUserAccountWithType(userId, BelbeDor.UserAccount.AccountNameType.User);
                // Every id is looked up as a Group before anything is assigned. One unknown or
                // non-group id throws IdentifierException, and the user's memberships stay
                // unchanged.
                foreach (var id in groupIds)
                {
                    this.GetUserAccountWithType(id, BelbeDor.UserAccount.AccountNameType.Group);
                }

                // The user's group list is replaced by a copy of the supplied ids, not merged with
                // the old one. Duplicates are not removed here.
                coreUser.GroupMembers = new List<int>(groupIds);
                coreUser.Commit();
            }
            catch (Exception ex)
            {
                throw WrapException(ex);
            }
        }

        /// <summary>
        /// Creates a new group.
        /// </summary>
        /// <param name="group"></param>
        /// <returns></returns>
        public Dto.Group CreateGroup(Dto.Group group)
        {
            this.ValidateMethodCall(AccessType.User, UserType.Administrator);
            try
            {
                var checkAccount = new BelbeDor.UserAccount(this.Library);
                // The name is loaded without a type filter, so a new group's name must not match
                // any existing user or group.
                checkAccount.Load(group.Name, false);
                // A positive UserID means the name already exists.
                if (checkAccount.UserID > 0)
                {
                    throw new OperationException("Specified name already exists");
                }

                var coreGroup = new BelbeDor.UserAccount(this.Library);
                // The third argument is true here and false in UpdateGroup.
                CoreObjectFactory.SetGroupProperties(coreGroup, group, true);
                coreGroup.Commit();

                // The DTO is built from the committed object rather than from the incoming group.
                return DtoFactory.CreateGroup(coreGroup);
            }
            catch (Exception ex)
            {
                throw WrapException(ex);
            }
        }

        /// <summary>
        /// Updates a group.
        /// </summary>
        /// <param name="group"></param>
        /// <returns></returns>
        public Dto.Group UpdateGroup(Dto.Group group)
        {
            this.ValidateMethodCall(AccessType.User, UserType.Administrator);
            try
            {
                var coreGroup = this.GetUserAccountWithType(group.GroupId, BelbeDor.UserAccount.AccountNameType.Group);
                // Uniqueness is checked only when the name differs from the stored one, using an
                // exact string comparison.
                if (group.Name != coreGroup.Name)
                {
                    // Name change must be unique
                    var checkAccount = new BelbeDor.UserAccount(this.Library);
                    checkAccount.Load(group.Name, false);
                    // A match that resolves to this same group's own id is allowed.
                    if (checkAccount.UserID > 0 && checkAccount.UserID != coreGroup.UserID)
                    {
                        throw new OperationException("Specified name already exists");
                    }
                }

                // Properties are copied onto the loaded group only after the name check passes.
                CoreObjectFactory.SetGroupProperties(coreGroup, group, false);
                coreGroup.Commit();

                return DtoFactory.CreateGroup(coreGroup);
            }
            catch (Exception ex)
            {
                throw WrapException(ex);
            }
        }

        /// <summary>
        /// Deletes a group.
        /// </summary>
        /// <param name="groupId"></param>
        public void DeleteGroup(int groupId)
        {
            this.ValidateMethodCall(AccessType.User, UserType.Administrator);
            try
            {
                var coreGroup = this.GetUserAccountWithType(groupId, BelbeDor.UserAccount.AccountNameType.Group);
                // A false return from DeleteGroup becomes an OperationException, which
                // WrapException then handles like any other error.
                var deleted = coreGroup.DeleteGroup();
                if (!deleted)
                {
                    throw new OperationException("Failed to delete group.");
                }
            }
            catch (Exception ex)
            {
                throw WrapException(ex);
            }
        }

        /// <summary>
        /// Creates a user.
        /// </summary>
        /// <param name="user"></param>
        public Dto.UserAccount CreateUser(Dto.UserAccount user)
        {
            this.ValidateMethodCall(AccessType.User, UserType.Administrator);
            try
            {
                var checkAccount = new BelbeDor.UserAccount(this.Library);
                // As in CreateGroup, the name check covers every account type, so a username
                // cannot match a group's name either.
                checkAccount.Load(user.Name, false);
                if (checkAccount.UserID > 0)
                {
                    throw new OperationException("Specified username already exists");
                }

                var coreUser = new BelbeDor.UserAccount(this.Library);
                // The third argument is true here and false in UpdateUser.
                CoreObjectFactory.SetUserAccountProperties(coreUser, user, true);

                coreUser.Commit();

                return DtoFactory.CreateUser(coreUser);
            }
            catch (Exception ex)
            {
                throw WrapException(ex);
            }
        }

        /// <summary>
        /// Updates a user.
        /// </summary>
        /// <param name="user"></param>
        public Dto.UserAccount UpdateUser(Dto.UserAccount user)
        {
            this.ValidateMethodCall(AccessType.User, UserType.Administrator);
            try
            {
                var coreUser = this.GetUserAccountWithType(user.UserId, BelbeDor.UserAccount.AccountNameType.User);
                // Same rename rule as UpdateGroup: a new name must not belong to any other
                // account.
                if (user.Name != coreUser.Name)
                {
                    // Name change must be unique
                    var checkAccount = new BelbeDor.UserAccount(this.Library);
                    checkAccount.Load(user.Name, false);
                    if (checkAccount.UserID > 0 && checkAccount.UserID != coreUser.UserID)
                    {
                        throw new OperationException("Specified username already exists");
                    }
                }

                CoreObjectFactory.SetUserAccountProperties(coreUser, user, false);

                coreUser.Commit();

                return DtoFactory.CreateUser(coreUser);
            }
            catch (Exception ex)
            {
                throw WrapException(ex);
            }
        }

        public void UpdateCurrentUser(string fullName, string emailAddress, string timeZone, byte[] picture)
        {
            // Only AccessType.User is required. The account changed is always the caller's own,
            // taken from Library.CurrentUser.
            this.ValidateMethodCall(AccessType.User);
            try
            {
                var coreUser = new BelbeDor.UserAccount(this.Library);
                // Loads the account directly, without the NameType check the private helpers
                // apply.
                coreUser.Load(this.Library.CurrentUser.UserID);

                // A null or empty full name leaves the name unchanged.
                if (!string.IsNullOrEmpty(fullName))
                {
                    coreUser.Name = fullName;
                }

                // Email and time zone are updated whenever they are not null, so an empty string
                // clears them.
                if (emailAddress != null)
                {
                    coreUser.Email = emailAddress;
                }

                if (timeZone != null)
                {
                    coreUser.TimeZone = timeZone;
                }

                // The picture is replaced only when the array holds more than one byte. Null,
                // empty and single-byte arrays keep the existing picture.
                if (picture != null && picture.Length > 1)
                {
                    coreUser.Picture = picture;
                }

                // A single Commit writes every field that was set above.
                coreUser.Commit();
            }
            catch (Exception ex)
            {
                throw WrapException(ex);
            }
        }

        /// <summary>
        /// Deletes a user.
        /// </summary>
        /// <param name="userId"></param>
        public void DeleteUser(int userId)
        {
            this.ValidateMethodCall(AccessType.User, UserType.Administrator);
            try
            {
                var coreUser = this.GetUserAccountWithType(userId, BelbeDor.UserAccount.AccountNameType.User);
                var deleted = coreUser.DeleteUser();
                if (!deleted)
                {
                    throw new OperationException("Failed to delete user.");
                }
            }
            catch (Exception ex)
            {
                throw WrapException(ex);
            }
        }

        /// <summary>
        /// Gets the last logon dates for a user.
        /// </summary>
        /// <param name="userId"></param>
        /// <returns></returns>
        public List<UserAccess> GetAccess(int userId, int maximum)
        {
            // The userId is passed straight through without checking that the account exists or is
            // a User.
            this.ValidateMethodCall(AccessType.None, UserType.User);
            try
            {
                // Each history entry from the core library becomes one UserAccess DTO; maximum is
                // forwarded unchanged.
                return BelbeDor.UserAccess.GetAccessHistory(this.Library, userId, maximum).Select(uae => DtoFactory.CreateUserAccess(uae)).ToList();
            }
            catch (Exception ex)
            {
                throw WrapException(ex);
            }
        }

        /// <summary>
        /// Resets the logon failures for a user. Also removes any lock that is currently applied if any.
        /// </summary>
        /// <param name="userId"></param>
        public void ResetLogonFailures(int userId)
        {
            this.ValidateMethodCall(AccessType.User, UserType.Administrator);
            try
            {
                // Built directly from userId, with no account-type lookup first.
                var aitUserAccess = new BelbeDor.UserAccess(this.Library, userId);
                // appears to generate access denied if you try to clear it if it is not locked out
                if (aitUserAccess.IsLockedOut)
                {
                    // When the user is not locked out, the method does nothing.
                    aitUserAccess.ClearLockedUser();
                }
            }
            catch (Exception ex)
            {
                throw WrapException(ex);
            }
        }

        /// <summary>
        /// Looks up the account by the DTO's UserId as a User and applies the DTO's UiLcid to it.
        /// </summary>
        public void SetCurrentUserUiLcid(Dto.UserAccount aitUser)
        {
            var user = GetUserAccountWithType(aitUser.UserId, BelbeDor.UserAccount.AccountNameType.User);

            if (user == null)
            {
                return;
            }

            user.SetCurrentUserUiLcid(aitUser.UiLcid);

        }
        #endregion
        #region Private Methods

        /// <summary>
        /// Shared by every id-based lookup in this class. For example, a group's id requested as a
        /// User fails with IdentifierException(id), just like an unknown id.
        /// </summary>
        private BelbeDor.UserAccount GetUserAccountWithType(int id, BelbeDor.UserAccount.AccountNameType accountType)
        {
            var account = new BelbeDor.UserAccount(this.Library);
            account.Load(id, false);
            // A UserID of 0 after Load means no account was found.
            if (account.UserID == 0 || account.NameType != accountType)
            {
                throw new IdentifierException(id);
            }

            return account;
        }

        /// <summary>
        /// Name-based version of the lookup; the exception carries the name instead of the id.
        /// </summary>
        private BelbeDor.UserAccount GetUserAccountWithType(string name, BelbeDor.UserAccount.AccountNameType accountType)
        {
            var account = new BelbeDor.UserAccount(this.Library);
            account.Load(name, false);
            if (account.UserID == 0 || account.NameType != accountType)
            {
                throw new IdentifierException(name);
            }

            return account;
        }

        private BelbeDor.UserAccount GetUserAccountByAdAccountName(string adAccountName, BelbeDor.UserAccount.AccountNameType accountType)
        {
            // The account is fetched through the static GetAdUserAccount rather than through Load.
            var account = BelbeDor.UserAccount.GetAdUserAccount(this.Library, adAccountName);
            // The same not-found and wrong-type rule as the other two lookups applies, reported
            // with the AD account name.
            if (account.UserID == 0 || account.NameType != accountType)
            {
                throw new IdentifierException(adAccountName);
            }

            return account;
        }
        #endregion
    }
}
