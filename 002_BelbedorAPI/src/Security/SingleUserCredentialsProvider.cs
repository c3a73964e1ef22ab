/*
 * Holds one user's credentials as a token encrypted with the given key in an instance field; each
 * read rebuilds a new UserCredentials from that token. A null token means nobody is logged in, and
 * directory authentication is reported as unsupported.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;

namespace Belbedor.API.Security
{
    /// <summary>
    /// Keeps the credentials of the one user of an in-process application (such as a plug-in).
    /// </summary>
    internal class SingleUserCredentialsProvider : IUserCredentialsProvider
    {
        private readonly string _encryptKey;
        private string _token;

        public SingleUserCredentialsProvider(string encryptKey)
        {
            _encryptKey = encryptKey;
        }

        public string GetAuthenticationToken()
        {
            return _token;
        }

        public UserCredentials GetCredentials()
        {
            // No token means nobody is logged in, and GetAllCredentials then returns an empty
            // array.
            return _token == null ? null : new UserCredentials(_token, _encryptKey);
        }

        public UserCredentials GetCredentials(string authenticationToken)
        {
            // Builds credentials from whatever token is given, apart from the stored one.
            return new UserCredentials(authenticationToken, _encryptKey);
        }

        public IEnumerable<UserCredentials> GetAllCredentials()
        {
            return _token == null ? new UserCredentials[0] : new[] { GetCredentials() };
        }

        public void SetCredentials(UserCredentials userCredentials)
        {
            _token = userCredentials.GetAuthToken(_encryptKey);
        }

        public void RemoveCredentials(UserCredentials userCredentials)
        {
            // Only the stored user's credentials, compared with Equals, clear the token; others
            // are ignored.
            if (userCredentials.Equals(GetCredentials()))
            {
                _token = null;
            }
        }

        /// <summary>
        /// The in-process user is the process's Windows user, which Mono cannot authenticate
        /// against a directory.
        /// </summary>
        public bool SupportsActiveDirectory
        {
            get { return false; }
        }

        public bool ActiveDirectoryCheckGroupMembership(StringCollection groups, string groupName)
        {
            throw new NotSupportedException();
        }

        public StringCollection ActiveDirectoryGetGroups()
        {
            throw new NotSupportedException();
        }

        public bool ActiveDirectoryIsAuthenticated()
        {
            // False, like SupportsActiveDirectory, so SessionAuthentication refuses integrated
            // login before reaching the members that throw.
            return false;
        }

        public string ActiveDirectoryUsername
        {
            // The process's own user, as domain and name joined by a backslash.
            get { return Environment.UserDomainName + "\\" + Environment.UserName; }
        }
    }
}
