using Belbedor.API.Dto;
using Belbedor.API.Exceptions;
using Belbedor.API.Security;
using Belbedor.API.Server;
using Belbedor.Framework.Authentication;
using Belbedor.Framework.Logging;
using Belbedor.Framework.Wcf;
using System;
using System.ServiceModel;

namespace Belbedor.API.Services
{
    /// <summary>
    /// Implementation of the IAuthentication web service.
    /// </summary>    
    [APIService(
        Address = "Authentication",
        Contract = typeof(IAuthentication))]
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
    public class Authentication : ServiceBase, IAuthentication
    {

        private static readonly Logger _logger = LoggerManager.GetLogger(typeof(Authentication));

        public Authentication()
        {
        }



        #region IAuthentication implementation

        /// <summary>
        /// Attempts to login with an existing authentication token.
        /// </summary>
        /// <param name="authenticationToken">The authentication token.</param>
        /// <returns>The outcome of the authentication attempt.</returns>
        public LoginResponse Login(string authenticationToken)
        {
            return LoginEx(authenticationToken, BelbeDorModule.Editor);
        }

        /// <summary>
        /// Attempts to login with an existing authentication token.
        /// Which module type that Belbedor should be opened on at runtime is also specified.
        /// </summary>
        /// <param name="authenticationToken">The authentication token.</param>
        /// <param name="moduleType"></param>
        /// <returns>The outcome of the authentication attempt.</returns>
        public LoginResponse LoginEx(string authenticationToken, BelbeDorModule moduleType)
        {
            LoginResponse response = null;
            // The token is decoded back into credentials; its AuthenticationType picks which login
            // path runs.
            UserCredentials credentials = Authentication.UserCredentialsProvider.GetCredentials(authenticationToken);
            // Any authentication type not listed leaves response null, so callers may receive null
            // rather than a failure result.
            switch (credentials.AuthenticationType)
            {
                case Security.AuthenticationType.Basic:
                    response = LoginEx(credentials.LibraryAlias, credentials.Username, credentials.Password, moduleType);
                    break;
                case Security.AuthenticationType.IntegratedActiveDirectory:
                    response = LoginWithActiveDirectoryEx(credentials.LibraryAlias, moduleType);
                    break;
                case Security.AuthenticationType.RemoteActiveDirectory:
                    response = LoginWithRemoteActiveDirectoryEx(credentials.LibraryAlias, credentials.Username, credentials.Password, moduleType);
                    break;
            }
            return response;
        }


        /// <summary>
        /// Attempts to login with specified username and password
        /// </summary>
        /// <param name="libraryAlias">The alias of the library which the user is attempting to log into.</param>
        /// <param name="username">The user name.</param>
        /// <param name="password">The password.</param>
        /// <returns>The outcome of the authentication attempt.</returns>
        public LoginResponse Login(string libraryAlias, string username, string password)
        {
            return LoginEx(libraryAlias, username, password, BelbeDorModule.Editor);
        }

        /// <summary>
        /// Attempts to login with specified username and password.
        /// The library alias is taken from the first part of the request host name.
        /// </summary>
        /// <param name="username">The user name.</param>
        /// <param name="password">The password.</param>
        /// <param name="token"></param>
        /// <returns>The outcome of the authentication attempt.</returns>
        public LoginResponse ApiLogin(string username, string password, string token)
        {
            // Outside a WCF operation there is no request URI to take the alias from, so null is
            // returned instead of a LoginResponse.
            OperationContext currentContext = OperationContext.Current;
            if (currentContext == null)
            {
                return null;
            }
            var incomingProperties = currentContext.IncomingMessageProperties;
            // The original request URI is preferred when present, since the message's To header
            // may hold a rewritten address rather than the host the client used.
            Uri uri = incomingProperties.ContainsKey("OriginalHttpRequestUri")
                ? new Uri(incomingProperties["OriginalHttpRequestUri"].ToString())
                : currentContext.IncomingMessageHeaders.To;

            _logger.InfoFormat("ApiLogin for {0} from {1}{2}",
                username,
                uri.ToString(),
                String.IsNullOrEmpty(token) ? "" : " with token");

            // The library alias is the first host label, e.g. "docs.example.com" gives "docs".
            var host = uri.Host;
            int indexOfFirstDot = host.IndexOf('.');
            // A host with no dot, or one starting with a dot (index 0), has no usable alias and
            // fails without attempting login.
            if (indexOfFirstDot <= 0)
            {
                return new LoginResponse {Result = LoginResult.FailureError};
            }

            // The identity token is stored before login so the login call can see it; it is set
            // even if the login later fails.
            Authentication.IdentityToken = token;

            var libraryAlias = host.Substring(0, indexOfFirstDot);
            // API logins pass BelbeDorModule.None rather than Editor, unlike the other overloads.
            return LoginEx(libraryAlias, username, password, BelbeDorModule.None);
        }

        /// <summary>
        /// Attempts to login with specified username and password
        /// Which module type that Belbedor should be opened on at runtime is also specified.
        /// </summary>
        /// <param name="libraryAlias">The alias of the library which the user is attempting to log into.</param>
        /// <param name="username">The user name.</param>
        /// <param name="password">The password.</param>
        /// <param name="moduleType"></param>
        /// <returns>The outcome of the authentication attempt.</returns>
        public LoginResponse LoginEx(string libraryAlias, string username, string password, BelbeDorModule moduleType)
        {
            ValidateInstanceCreated();

            try
            {
                // Defaults to built-in Basic credentials with no domain; replaced below when an
                // authentication configuration maps the user elsewhere.
                UserCredentials requestedCredentials = new UserCredentials(libraryAlias, "", username, password, Security.AuthenticationType.Basic, moduleType);

                if (Authentication.AuthenticationConfiguration != null)
                {
                    // The configuration may map the entered username to another username and
                    // domain, so the mapped Username is used below, not the one passed in.
                    Belbedor.Framework.Authentication.Authentication authentication = Belbedor.Framework.Authentication.Authentication.CheckAuthentication(Authentication.AuthenticationConfiguration, username);
                    if (authentication != null)
                    {
                        // Windows, LDAP and generic methods all go through the remote directory
                        // path with the mapped domain; any other method is refused.
                        switch (authentication.Method)
                        {
                            case Framework.Authentication.AuthenticationMethod.Built_In:
                                requestedCredentials = new UserCredentials(libraryAlias, "", authentication.Username, password, Security.AuthenticationType.Basic, moduleType);
                                break;
                            case Framework.Authentication.AuthenticationMethod.Windows:
                            case Framework.Authentication.AuthenticationMethod.Ldap:
                            case Framework.Authentication.AuthenticationMethod.Generic:
                                requestedCredentials = new UserCredentials(libraryAlias, authentication.Domain, authentication.Username, password, Security.AuthenticationType.RemoteActiveDirectory, moduleType);
                                break;
                            default:
                                return new LoginResponse { Result = LoginResult.FailureBadMethod };
                        }
                    }
                }
                // The token is read only after Login, so it reflects the credentials just stored
                // by a successful login.
                LoginResult result = Authentication.Login(requestedCredentials, false, true);
                string token = Authentication.UserCredentialsProvider.GetAuthenticationToken();
                return new LoginResponse { Result = result, Token = token };
            }
            catch (Exception ex)
            {
                // Every failure, including configuration lookups, leaves as a wrapped service
                // fault rather than a raw exception.
                throw WrapException(ex);
            }
        }


        /// <summary>
        /// Attempts to authenticated the user against the specifiec library alias, using Integrated Windows authentication.
        /// </summary>
        /// <param name="libraryAlias">The alias of the library to authenticate the user against.</param>
        /// <returns>The outcome of the authentication attempt.</returns>
        public LoginResponse LoginWithActiveDirectory(string libraryAlias)
        {
            return LoginWithActiveDirectoryEx(libraryAlias, BelbeDorModule.Editor);
        }

        /// <summary>
        /// Attempts to authenticated the user against the specifiec library alias, using Integrated Windows authentication.
        /// Which module type that Belbedor should be opened on at runtime is also specified.
        /// </summary>
        /// <param name="libraryAlias">The alias of the library to authenticate the user against.</param>
        /// <param name="moduleType"></param>
        /// <returns>The outcome of the authentication attempt.</returns>
        public LoginResponse LoginWithActiveDirectoryEx(string libraryAlias, BelbeDorModule moduleType)
        {
            ValidateInstanceCreated();

            try
            {
                // Only the alias and module are given; the identity comes from the caller's
                // Windows session.
                UserCredentials requestedCredentials = new UserCredentials(libraryAlias, moduleType);
                LoginResult result = Authentication.Login(requestedCredentials, false, true);
                string token = Authentication.UserCredentialsProvider.GetAuthenticationToken();
                return new LoginResponse { Result = result, Token = token };
            }
            catch (Exception ex)
            {
                throw WrapException(ex);
            }
        }


        /// <summary>
        /// Attempts to authenticated the user 
        /// </summary>
        /// <param name="libraryAlias">The Library alias</param>
        /// <param name="username">Username of the remote ad user</param>
        /// <param name="password">Password of the remote ad user</param>
        /// <returns>The outcome of the authentication attempt.</returns>
        public LoginResponse LoginWithRemoteActiveDirectory(string libraryAlias, string username, string password)
        {
            return LoginWithRemoteActiveDirectoryEx(libraryAlias, username, password, BelbeDorModule.Editor);
        }

        /// <summary>
        /// Attempts to authenticated the user 
        /// Which module type that Belbedor should be opened on at runtime is also specified.
        /// </summary>
        /// <param name="libraryAlias">The Library alias</param>
        /// <param name="username">Username of the remote ad user</param>
        /// <param name="password">Password of the remote ad user</param>
        /// <param name="moduleType"></param>
        /// <returns>The outcome of the authentication attempt.</returns>
        public LoginResponse LoginWithRemoteActiveDirectoryEx(string libraryAlias, string username, string password, BelbeDorModule moduleType)
        {
            ValidateInstanceCreated();

            try
            {
                // With no authentication configuration, remote directory login is allowed; with
                // one, LDAP must be among its methods.
                if (Authentication.AuthenticationConfiguration != null)
                {
                    bool contains = Authentication.AuthenticationConfiguration.Methods.Contains(Framework.Authentication.AuthenticationMethod.Ldap);
                    if (!contains)
                    {
                        return new LoginResponse { Result = LoginResult.FailureBadMethod };
                    }
                }

                UserCredentials requestedCredentials = new UserCredentials(libraryAlias, "", username, password, Security.AuthenticationType.RemoteActiveDirectory, moduleType);
                LoginResult result = Authentication.Login(requestedCredentials, false, true);
                string token = Authentication.UserCredentialsProvider.GetAuthenticationToken();
                return new LoginResponse { Result = result, Token = token };
            }
            catch (Exception ex)
            {
                throw WrapException(ex);
            }
        }


        /// <summary>
        /// Determines whether the user's session is currently logged in.
        /// </summary>
        /// <returns>True if the user's session is logged in, otherwise false.</returns>
        public bool IsLoggedIn()
        {
            ValidateInstanceCreated();

            try
            {
                return (Authentication.IsLoggedIn());
            }
            catch (Exception ex)
            {
                throw WrapException(ex);
            }
        }


        /// <summary>
        /// Logs the current session out of Belbedor.
        /// </summary>
        public void Logout()
        {
            ValidateInstanceCreated();

            try
            {
                Authentication.Logout();
            }
            catch (Exception ex)
            {
                throw WrapException(ex);
            }
        }

        #endregion

    }
}
