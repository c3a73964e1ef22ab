/*
 * Logs callers in to the configured libraries and keeps each opened Library in the shared cache
 * under a key: the caller's authentication token for a lasting login, or a hash of the credentials
 * for a temporary one. GetLibraryCacheEntry looks the token up and, on a miss, rebuilds the
 * credentials from the token and logs in again through LoginToCache. Every login passes through
 * Open, which checks the alias, the API token and the library version before Authenticate runs the
 * credentials' authentication type. Remember, Forget and Close keep the cache, the set of tracked
 * keys and the open libraries in step, and the cache's expiry callback also goes through Close.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Belbedor.API.Configuration;
using Belbedor.Framework.Logging;
using Belbedor.Framework.Util;
using BelbeDor;
using LoginResult = Belbedor.API.Dto.LoginResult;

namespace Belbedor.API.Security
{
    /// <summary>
    /// Logs users in to the configured libraries and keeps each logged-in library in the cache,
    /// keyed by the caller's authentication token. A token that is valid but no longer cached (it
    /// expired, or the server restarted) logs in again from the credentials it holds.
    /// </summary>
    internal class SessionAuthentication : IAuthentication
    {
        private static readonly Logger _logger = LoggerManager.GetLogger(typeof(SessionAuthentication));

        /// <summary>
        /// Each thread sees its own value, so the token must be set on the thread that handles the
        /// request before Open checks it.
        /// </summary>
        [ThreadStatic]
        private static string _identityToken;

        private readonly IAuthenticatedLibraryCache _libraryCache;
        private readonly string _tokenKey;
        private readonly UserAccessLimiterConfiguration _userAccessLimiter;
        /// <summary>
        /// Every key this instance cached and has not yet forgotten, so LogoutAll can close them
        /// all; every access locks the set itself.
        /// </summary>
        private readonly HashSet<string> _cacheKeys = new HashSet<string>();

        public SessionAuthentication(LibraryConfigurationList librariesConfiguration, IUserCredentialsProvider userCredentialsProvider,
            IAuthenticatedLibraryCache libraryCache, Framework.Authentication.AuthenticationConfiguration authenticationConfiguration,
            string tokenKey, bool requiresApiToken, UserAccessLimiterConfiguration userAccessLimiter)
        {
            LibrariesConfiguration = librariesConfiguration;
            UserCredentialsProvider = userCredentialsProvider;
            AuthenticationConfiguration = authenticationConfiguration;
            RequiresApiToken = requiresApiToken;
            _tokenKey = tokenKey;
            _userAccessLimiter = userAccessLimiter;
            _libraryCache = libraryCache;
            // With this callback an entry that leaves the cache by expiry drops its key from
            // _cacheKeys and closes its library, the same as Forget does.
            _libraryCache.CacheItemExpired = (key, entry) => Close(key, entry);
        }

        public IUserCredentialsProvider UserCredentialsProvider { get; private set; }
        public LibraryConfigurationList LibrariesConfiguration { get; private set; }
        public Framework.Authentication.AuthenticationConfiguration AuthenticationConfiguration { get; private set; }

        /// <summary>
        /// The API token of the current request (kept per thread).
        /// </summary>
        public string IdentityToken
        {
            get { return _identityToken; }
            set { _identityToken = value; }
        }

        public bool RequiresApiToken { get; set; }

        public event EventHandler<AuthenticationEventArgs> BeforeLogin;
        public event EventHandler<AuthenticationEventArgs> AfterLogin;
        public event EventHandler<AuthenticationEventArgs> BeforeLogout;
        public event EventHandler<AuthenticationEventArgs> AfterLogout;

        public float GetSupportedLibraryVersion()
        {
            return (float)LibraryUtility.GetSupportedLibraryVersion();
        }

        public UserCredentials GetUserCredentials()
        {
            return UserCredentialsProvider.GetCredentials();
        }

        public Library GetLibrary()
        {
            AuthenticatedLibraryCacheEntry entry = GetLibraryCacheEntry();
            return entry == null ? null : entry.Library;
        }

        public Library GetLibrary(UserCredentials userCredentials)
        {
            AuthenticatedLibraryCacheEntry entry = GetLibraryCacheEntry(userCredentials);
            return entry == null ? null : entry.Library;
        }

        public AuthenticatedLibraryCacheEntry GetLibraryCacheEntry()
        {
            // A null or empty token means the caller has no session, so no login is attempted.
            string token = UserCredentialsProvider.GetAuthenticationToken();
            if (string.IsNullOrEmpty(token))
            {
                return null;
            }
            AuthenticatedLibraryCacheEntry entry = _libraryCache.Get(token);
            if (entry == null)
            {
                UserCredentials credentials;
                try
                {
                    // A token that cannot be read back into credentials throws FormatException,
                    // which is reported as not logged in rather than as an error.
                    credentials = UserCredentialsProvider.GetCredentials(token);
                }
                catch (FormatException)
                {
                    return null;
                }
                // Cache miss with a readable token: the credentials are logged in again and cached
                // under the same token; a failed login returns null, so the caller counts as not
                // logged in.
                entry = LoginToCache(token, credentials);
            }
            return entry;
        }

        /// <summary>
        /// The cached library of the credentials, logging them in (without storing them as the
        /// caller's) when they have none.
        /// </summary>
        public AuthenticatedLibraryCacheEntry GetLibraryCacheEntry(UserCredentials userCredentials)
        {
            // The hash key is the same for identical credentials, so repeated calls reuse one open
            // library; no events are raised and the stored credentials are not touched.
            string key = CacheKey(userCredentials);
            return _libraryCache.Get(key) ?? LoginToCache(key, userCredentials);
        }

        public bool IsLoggedIn()
        {
            AuthenticatedLibraryCacheEntry entry;
            return IsLoggedIn(out entry);
        }

        public bool IsLoggedIn(out AuthenticatedLibraryCacheEntry libraryCacheEntry)
        {
            libraryCacheEntry = GetLibraryCacheEntry();
            return libraryCacheEntry != null;
        }

        /// <summary>
        /// Opens the library of the credentials' alias, checks its version and logs the user in.
        /// A user-initiated login that is not temporary stores the credentials as the caller's.
        /// </summary>
        public LoginResult Login(UserCredentials userCredentials, bool isTemporaryAuthentication, bool isUserInitiated)
        {
            // BeforeLogin fires even when the login then fails.
            OnEvent(BeforeLogin, new AuthenticationEventArgs(userCredentials));
            Library library;
            LoginResult result = Open(userCredentials, out library);
            // SetCredentials must run before GetAuthenticationToken so the token read is the one
            // for these credentials, and the entry is cached under that token.
            if (result == LoginResult.Success && !isTemporaryAuthentication)
            {
                UserCredentialsProvider.SetCredentials(userCredentials);
                string token = UserCredentialsProvider.GetAuthenticationToken();
                Remember(token, new AuthenticatedLibraryCacheEntry(userCredentials, library));
            }
            else if (result == LoginResult.Success)
            {
                // A temporary login is cached under the credential hash, the key
                // GetLibraryCacheEntry(UserCredentials) and Logout with isTemporaryAuthentication
                // read.
                Remember(CacheKey(userCredentials), new AuthenticatedLibraryCacheEntry(userCredentials, library));
            }
            _logger.InfoFormat("Login of \"{0}\" to \"{1}\": {2}", userCredentials.Username, userCredentials.LibraryAlias, result);
            // AfterLogin carries the result, failures included.
            OnEvent(AfterLogin, new AuthenticationEventArgs(userCredentials, result));
            return result;
        }

        public void Logout()
        {
            // The token is read before the credentials are removed, so Forget gets the caller's
            // current key.
            string token = UserCredentialsProvider.GetAuthenticationToken();
            UserCredentials credentials = UserCredentialsProvider.GetCredentials();
            if (credentials == null)
            {
                // With no stored credentials no events fire and the cache is left as it is.
                return;
            }
            OnEvent(BeforeLogout, new AuthenticationEventArgs(credentials));
            Forget(token);
            UserCredentialsProvider.RemoveCredentials(credentials);
            OnEvent(AfterLogout, new AuthenticationEventArgs(credentials));
        }

        public void Logout(UserCredentials userCredentials)
        {
            Logout(userCredentials, false);
        }

        /// <summary>
        /// Logs out the credentials' session: the temporary one, or the caller's when they are
        /// the caller's.
        /// </summary>
        public void Logout(UserCredentials userCredentials, bool isTemporaryAuthentication)
        {
            OnEvent(BeforeLogout, new AuthenticationEventArgs(userCredentials));
            if (isTemporaryAuthentication)
            {
                // A temporary logout forgets only the hash key; the stored credentials stay.
                Forget(CacheKey(userCredentials));
            }
            else if (userCredentials.Equals(UserCredentialsProvider.GetCredentials()))
            {
                Forget(UserCredentialsProvider.GetAuthenticationToken());
                UserCredentialsProvider.RemoveCredentials(userCredentials);
            }
            OnEvent(AfterLogout, new AuthenticationEventArgs(userCredentials));
        }

        public void LogoutAll()
        {
            List<string> keys;
            // The keys are copied under the lock because Forget, through Close, removes from
            // _cacheKeys, and the set cannot change while it is being enumerated.
            lock (_cacheKeys)
            {
                keys = _cacheKeys.ToList();
            }
            foreach (string key in keys)
            {
                Forget(key);
            }
            // Copied first so removing credentials does not change the sequence being enumerated.
            foreach (UserCredentials credentials in UserCredentialsProvider.GetAllCredentials().ToList())
            {
                UserCredentialsProvider.RemoveCredentials(credentials);
            }
        }

        private AuthenticatedLibraryCacheEntry LoginToCache(string key, UserCredentials credentials)
        {
            Library library;
            // On failure Open has already closed the library, so nothing is cached.
            if (Open(credentials, out library) != LoginResult.Success)
            {
                return null;
            }
            var entry = new AuthenticatedLibraryCacheEntry(credentials, library);
            Remember(key, entry);
            return entry;
        }

        private LoginResult Open(UserCredentials credentials, out Library library)
        {
            library = null;
            // Null credentials and an alias missing from the configuration both report
            // FailureDatabaseNotFound.
            if (credentials == null || !LibrariesConfiguration.Contains(credentials.LibraryAlias))
            {
                return LoginResult.FailureDatabaseNotFound;
            }
            // With RequiresApiToken the current thread's IdentityToken must decrypt to this alias.
            if (RequiresApiToken && !IsValidApiToken(credentials.LibraryAlias))
            {
                return LoginResult.FailureInvalidApiToken;
            }
            // Setting the module type, fetching the library and opening it run as one step under
            // the lock, so concurrent logins on this instance do not interleave them.
            lock (this)
            {
                LibraryUtility.SetModuleType(credentials.ModuleType);
                library = LibraryUtility.GetCoreLibrary(LibrariesConfiguration[credentials.LibraryAlias]);
                try
                {
                    bool isReadOnly = false;
                    if (!library.OpenLibrary(ref isReadOnly))
                    {
                        return LoginResult.FailureLibraryOpen;
                    }
                }
                catch (Exception ex)
                {
                    // An exception while opening is logged and reported as
                    // FailureDatabaseNotFound; FailureLibraryOpen comes only from a false return.
                    _logger.Error(string.Format("Library \"{0}\" could not be opened.", credentials.LibraryAlias), ex);
                    return LoginResult.FailureDatabaseNotFound;
                }
            }

            // Parsed with the invariant culture, so "2.5" reads the same on any server locale.
            // Example: with supported 2.5, a library at 2.4 gives FailureLibraryUpgradeNeeded, 2.6
            // gives FailureLibraryFutureVersion, and only 2.5 reaches Authenticate.
            decimal version = decimal.Parse(library.Version, CultureInfo.InvariantCulture);
            decimal supported = LibraryUtility.GetSupportedLibraryVersion();
            LoginResult result = version < supported ? LoginResult.FailureLibraryUpgradeNeeded
                : version > supported ? LoginResult.FailureLibraryFutureVersion
                : Authenticate(credentials, library);
            // Any failure after opening, a failed authentication included, closes the library and
            // hands back null, so callers never hold a library that was not logged in.
            if (result != LoginResult.Success)
            {
                library.CloseLibrary(true, true);
                library = null;
            }
            return result;
        }

        private LoginResult Authenticate(UserCredentials credentials, Library library)
        {
            switch (credentials.AuthenticationType)
            {
                case AuthenticationType.Basic:
                    if (library.Login(credentials.Username, credentials.Password))
                    {
                        return LoginResult.Success;
                    }
                    // A failed Basic login is told apart by the lockout check, which may itself
                    // lock the account.
                    return IsLockedOut(credentials.Username, library) ? LoginResult.FailureTooManyTries : LoginResult.FailureIncorrectUsernameOrPassword;
                case AuthenticationType.RemoteActiveDirectory:
                    // Every directory result other than Success maps to the incorrect-credentials
                    // result.
                    return new RemoteActiveDirectory(credentials, library).Login() == RemoteActiveDirectory.LoginResult.Success
                        ? LoginResult.Success : LoginResult.FailureIncorrectUsernameOrPassword;
                case AuthenticationType.IntegratedActiveDirectory:
                    // Providers without directory support refuse integrated login before any
                    // directory member is called.
                    if (!UserCredentialsProvider.SupportsActiveDirectory)
                    {
                        return LoginResult.FailureBadMethod;
                    }
                    // The manager reads the provider's directory callbacks; the membership bool is
                    // handed over as its invariant string, "True" or "False".
                    var manager = new UserAccountsActiveDirectoryManager
                    {
                        IsAuthenticated = UserCredentialsProvider.ActiveDirectoryIsAuthenticated,
                        GetFullUserName = () => UserCredentialsProvider.ActiveDirectoryUsername,
                        CheckGroupMembership = (groups, group) => UserCredentialsProvider.ActiveDirectoryCheckGroupMembership(groups, group).ToString(CultureInfo.InvariantCulture),
                        GetGroups = UserCredentialsProvider.ActiveDirectoryGetGroups,
                        GetUserDisplayName = () => UserCredentialsProvider.ActiveDirectoryUsername
                    };
                    return manager.LoginDomainAuthentication(library) == UserAccountsActiveDirectoryManager.LoginResult.Success
                        ? LoginResult.Success : LoginResult.FailureIncorrectUsernameOrPassword;
                // Any other authentication type is refused.
                default:
                    return LoginResult.FailureBadMethod;
            }
        }

        /// <summary>
        /// With a limiter, locks out a user whose latest logins all failed, as many as the limit;
        /// true when the user is locked out.
        /// </summary>
        private bool IsLockedOut(string username, Library library)
        {
            var user = new BelbeDor.UserAccount(library);
            user.Load(username, false);
            // An unknown user (UserID 0) or no configured limiter is never locked out.
            if (user.UserID == 0 || _userAccessLimiter == null)
            {
                return false;
            }
            // An account already locked out is reported without looking at its history.
            if (new BelbeDor.UserAccess(library, user.UserID).IsLockedOut)
            {
                return true;
            }
            // Example: with MaxFailedAttempts 3, three fetched entries all Failed lock the
            // account; two entries, or three with one success among them, do not.
            var latest = BelbeDor.UserAccess.GetAccessHistory(library, user.UserID, _userAccessLimiter.MaxFailedAttempts).ToList();
            if (latest.Count < _userAccessLimiter.MaxFailedAttempts || latest.Any(entry => entry.Result != BelbeDor.UserAccessResult.Failed))
            {
                return false;
            }
            // The lock is committed so later failed logins stop at the IsLockedOut check above.
            user.LockedOut = true;
            user.Commit();
            return true;
        }

        /// <summary>
        /// An API token is the library alias encrypted with the server's token key.
        /// </summary>
        private bool IsValidApiToken(string libraryAlias)
        {
            try
            {
                // An empty token fails without decrypting, and any exception from decrypting
                // counts as an invalid token.
                return !string.IsNullOrEmpty(IdentityToken) && CryptoUtil.Decrypt(IdentityToken, _tokenKey) == libraryAlias;
            }
            catch (Exception)
            {
                return false;
            }
        }

        private static string CacheKey(UserCredentials credentials)
        {
            using (var sha = SHA256.Create())
            {
                // Every field, the password included, goes into the hash, so credentials differing
                // in any one field get different keys; the key is "temporary|" followed by the
                // 44-character Base64 of the 32-byte hash.
                string fields = string.Join("|", credentials.LibraryAlias, credentials.Domain, credentials.Username, credentials.Password, credentials.AuthenticationType, credentials.ModuleType);
                return "temporary|" + Convert.ToBase64String(sha.ComputeHash(Encoding.UTF8.GetBytes(fields)));
            }
        }

        private void Remember(string key, AuthenticatedLibraryCacheEntry entry)
        {
            // Without a key nothing is cached or tracked.
            if (key == null)
            {
                return;
            }
            AuthenticatedLibraryCacheEntry previous = _libraryCache.Get(key);
            // A new entry for a key closes the previous entry's library unless it is the same
            // object, so each key holds one open library.
            if (previous != null && previous.Library != entry.Library)
            {
                previous.Library.CloseLibrary(true, true);
            }
            _libraryCache.Set(key, entry);
            lock (_cacheKeys)
            {
                _cacheKeys.Add(key);
            }
        }

        private void Forget(string key)
        {
            // Empty keys are ignored, so a logout without a token does nothing here.
            if (string.IsNullOrEmpty(key))
            {
                return;
            }
            // The entry is read before Remove so its library can still be closed.
            AuthenticatedLibraryCacheEntry entry = _libraryCache.Get(key);
            _libraryCache.Remove(key);
            Close(key, entry);
        }

        private void Close(string key, AuthenticatedLibraryCacheEntry entry)
        {
            lock (_cacheKeys)
            {
                // The key leaves the set even when there was no entry.
                _cacheKeys.Remove(key);
            }
            // Only a library still open is closed, so one already closed elsewhere is not closed
            // again.
            if (entry != null && entry.Library.IsLibraryOpen)
            {
                entry.Library.CloseLibrary(true, true);
            }
        }

        private void OnEvent(EventHandler<AuthenticationEventArgs> handler, AuthenticationEventArgs args)
        {
            if (handler != null)
            {
                // Handlers run synchronously on the calling thread, and an exception from one
                // propagates to the login or logout caller.
                handler(this, args);
            }
        }
    }
}
