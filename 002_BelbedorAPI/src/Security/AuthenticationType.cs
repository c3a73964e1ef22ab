using Belbedor.Framework.Authentication;
using Belbedor.Framework;

namespace Belbedor.API.Security
{
    /// <summary>
    /// The type of authentication to use
    /// </summary>
    public enum AuthenticationType
    {
        /// <summary>
        /// Basic username/password
        /// </summary>
        Basic,

        /// <summary>
        /// Uses CodeFab.ActiveDirectory.Manager to retrieve information from AD rather
        /// than using a local cache (only applicable to client side)
        /// </summary>
        RemoteActiveDirectory,

        /// <summary>
        /// Uses Windows authentication for both client and server
        /// </summary>
        IntegratedActiveDirectory
    }
}
