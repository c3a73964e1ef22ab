/*
 * Checks a user's credentials against Active Directory and, if the directory accepts them, logs
 * the user into the library with domain authentication. Login looks the user up through
 * ActiveDirectoryByLookup. It then feeds the returned principal and roles to a
 * UserAccountsActiveDirectoryManager through its delegates before calling
 * LoginDomainAuthentication. It returns AdFail for a null principal or for any of the four caught
 * lookup exceptions, and AitFail when the library login does not succeed. Both methods read the
 * credentials and library given to the constructor.
 */
namespace Belbedor.API.Security
{
    using System;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;
    using System.Security.Principal;
    using BelbeDor;
    using Exceptions;
    using Belbedor.Framework.ActiveDirectory;
    using Belbedor.Framework.Logging;

    internal class RemoteActiveDirectory
    {
        public enum LoginResult
        {
            Success = 0,
            AdFail,
            AitFail
        }

        private static readonly Logger _logger = LoggerManager.GetLogger(typeof(RemoteActiveDirectory));
        private UserCredentials _userCredentials;
        private Library _library;

        public RemoteActiveDirectory(UserCredentials userCredentials, Library library)
        {
            _userCredentials = userCredentials;
            _library = library;
        }

        public LoginResult Login()
        {
            string domain = _userCredentials.Domain;
            string username = _userCredentials.Username;

            if (username.Contains(@"\"))
            {
                string[] domainAndUser = username.Split('\\');
                domain = domainAndUser[0];
                username = domainAndUser[1];
            }

            ActiveDirectoryByLookup activeDirectoryLookup = ActiveDirectoryByLookup.CreateInstance();
            {
                try
                {
                    IList<string> roles;
                    // The lookup fills roles, which the GetGroups delegate below captures.
                    IPrincipal userPrinciple = activeDirectoryLookup.LookupUser(domain, username, _userCredentials.Password, out roles);
                    if (userPrinciple == null)
                    {
                        return LoginResult.AdFail;
                    }

                    // The manager's delegates answer from the principal and roles found above;
                    // IsAuthenticated returns true unconditionally because reaching this line
                    // means the lookup returned a principal.
                    var userManager = new UserAccountsActiveDirectoryManager();
                    userManager.IsAuthenticated = () => true;
                    userManager.GetFullUserName = () => userPrinciple.Identity.Name;
                    // The groups collection is ignored; the answer is IsInRole's result as the
                    // string "True" or "False".
                    userManager.CheckGroupMembership = delegate(StringCollection groups, string groupName)
                        {
                            return userPrinciple.IsInRole(groupName).ToString(CultureInfo.InvariantCulture);
                        };
                    userManager.GetGroups = () =>
                    {
                        // A new collection is built on every call, copying the roles in order.
                        StringCollection stringCollection = new StringCollection();
                        foreach (string role in roles)
                        {
                            stringCollection.Add(role);
                        }
                        return stringCollection;
                    };
                    
                    userManager.GetUserDisplayName = delegate
                                                                            {
                                                                                // This reads the directory's cn attribute each time
                                                                                // it is invoked, and falls back to the username,
                                                                                // already split from any domain, when the value is
                                                                                // null or empty.
                                                                                string displayName = activeDirectoryLookup.GetProperty(domain, username, "cn");

                                                                                if (string.IsNullOrEmpty(displayName))
                                                                                {
                                                                                    return username;
                                                                                }

                                                                                return displayName;
                                                                            };
                    UserAccountsActiveDirectoryManager.LoginResult loginResult = userManager.LoginDomainAuthentication(_library);
                    // Every library result other than Success maps to AitFail.
                    return (loginResult == UserAccountsActiveDirectoryManager.LoginResult.Success) ? LoginResult.Success : LoginResult.AitFail;
                }
                catch (ActiveDirectoryByLookup.DomainNotFoundException)
                {
                    // Each of these lookup failures is logged at debug level and reported as
                    // AdFail; any other exception passes to the caller.
                    _logger.DebugFormat("Active directory login failed for user \"{0} because domain \"{1}\" couldn't be found.", username, domain);
                    return LoginResult.AdFail;
                }
                catch (ActiveDirectoryByLookup.GroupsNotFoundException)
                {
                    _logger.DebugFormat("Active directory login failed for user \"{0}\" because group membership couldn't be queried.", username);
                    return LoginResult.AdFail;
                }
                catch (ActiveDirectoryByLookup.UserNotFoundException)
                {
                    _logger.DebugFormat("Active directory login failed for user \"{0}\" because the user couldn't be found.", username);
                    return LoginResult.AdFail;
                }
                catch (ActiveDirectoryByLookup.AuthenticationFailedException)
                {
                    _logger.DebugFormat("Active directory authentication failed for user {0}.", username);
                    return LoginResult.AdFail;
                }
            }
        }

        /// <summary>
        /// Applies the same domain split as Login and asks a new lookup instance for the account
        /// name; no password is used.
        /// </summary>
        public string GetDomainAndSamAccountName()
        {
            string domain = _userCredentials.Domain;
            string username = _userCredentials.Username;
            if (username.Contains(@"\"))
            {
                string[] domainAndUser = username.Split('\\');
                domain = domainAndUser[0];
                username = domainAndUser[1];
            }

            return ActiveDirectoryByLookup.CreateInstance().LookupUserName(domain, username);
        }
    }
}
