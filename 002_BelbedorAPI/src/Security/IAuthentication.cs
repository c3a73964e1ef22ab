using System;

namespace Belbedor.API.Security
{
    /// <remarks>
    /// Authentication deals with authenticating users and keeping track of the library objects
    /// </remarks>
    interface IAuthentication
    {
        /// <summary>
        /// Don't use this yourself!!!
        /// The library needs to be in authenticated mode
        /// IsLoggedIn() returns true
        /// GetLibrary() is for internal use only!!!!!!!!!!
        /// </summary>
        BelbeDor.Library GetLibrary();
        /// <summary>
        /// Overload that resolves the library for the given credentials instead of the current
        /// ones.
        /// </summary>
        BelbeDor.Library GetLibrary(UserCredentials userCredentials);

        /// <summary>
        /// Returns the cached entry for the current credentials.
        /// </summary>
        AuthenticatedLibraryCacheEntry GetLibraryCacheEntry();
        AuthenticatedLibraryCacheEntry GetLibraryCacheEntry(UserCredentials userCredentials);

        float GetSupportedLibraryVersion();
        UserCredentials GetUserCredentials();

        /// <summary>
        /// Returns true if the library currently has a valid authenticated session.
        /// </summary>
        bool IsLoggedIn();

        /// <summary>
        /// Same check as IsLoggedIn(), but also returns the cache entry so the caller avoids a
        /// second lookup.
        /// </summary>
        bool IsLoggedIn(out AuthenticatedLibraryCacheEntry libraryCacheEntry);

        /// <summary>
        /// Attempts to log on to the library and returns a result
        /// </summary>
        Belbedor.API.Dto.LoginResult Login(UserCredentials userCredentials, bool isTemporaryAuthentication, bool isUserInitiated);

        /// <summary>
        /// Logs out the current credentials. The overloads target specific credentials, optionally
        /// only temporary authentication.
        /// </summary>
        void Logout();
        void Logout(UserCredentials userCredentials);
        void Logout(UserCredentials userCredentials, bool isTemporaryAuthentication);
        /// <summary>
        /// Ends every session tracked by this authentication.
        /// </summary>
        void LogoutAll();

        IUserCredentialsProvider UserCredentialsProvider { get; }
        Belbedor.API.Configuration.LibraryConfigurationList LibrariesConfiguration { get; }
        Belbedor.Framework.Authentication.AuthenticationConfiguration AuthenticationConfiguration { get; }
        /// <summary>
        /// When RequiresApiToken is set, login can fail with LoginResult.FailureInvalidApiToken.
        /// </summary>
        string IdentityToken { get; set; }
        bool RequiresApiToken { get; set; }

        /// <summary>
        /// Raised around Login and Logout, so handlers can act before and after the change.
        /// </summary>
        event EventHandler<AuthenticationEventArgs> BeforeLogin;
        event EventHandler<AuthenticationEventArgs> AfterLogin;

        event EventHandler<AuthenticationEventArgs> BeforeLogout;
        event EventHandler<AuthenticationEventArgs> AfterLogout;
    }
}
