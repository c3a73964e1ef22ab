/*
 * Internal source of user credentials, found directly or through an authentication token string,
 * with add, remove and enumerate operations and a set of Active Directory queries.
 */
using System.Collections.Generic;
using System.Collections.Specialized;

namespace Belbedor.API.Security
{
    interface IUserCredentialsProvider
    {
        string GetAuthenticationToken();

        UserCredentials GetCredentials();

        UserCredentials GetCredentials(string authenticationToken);

        IEnumerable<UserCredentials> GetAllCredentials();

        void RemoveCredentials(UserCredentials userCredentials);

        void SetCredentials(UserCredentials userCredentials);

        bool SupportsActiveDirectory { get; }

        /// <summary>
        /// Checks groupName against a passed StringCollection, which ActiveDirectoryGetGroups can
        /// supply.
        /// </summary>
        bool ActiveDirectoryCheckGroupMembership(StringCollection groups, string groupName);

        StringCollection ActiveDirectoryGetGroups();

        bool ActiveDirectoryIsAuthenticated();

        string ActiveDirectoryUsername { get; }
    }
}
