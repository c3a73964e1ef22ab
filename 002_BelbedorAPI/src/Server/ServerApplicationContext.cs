using Belbedor.API.Security;

namespace Belbedor.API.Server
{
    /// <summary>
    /// The API server's context: its configuration file, and the services for WCF callers, each
    /// identified by the token in its request.
    /// </summary>
    internal class ServerApplicationContext : ApplicationContext
    {
        private ServerApplicationContext(APIServerConfiguration configuration)
            : base(new SessionAuthentication(configuration.Libraries,
                new WcfUserCredentialsProvider(configuration.TokenEncryptionKey, configuration.CookieDomain),
                new AuthenticatedLibraryCache(SessionDuration), configuration.BelbedorAuthentication,
                configuration.TokenEncryptionKey, configuration.RequiresApiToken, configuration.UserAccessLimiter))
        {
            Configuration = configuration;
        }

        /// <summary>
        /// The context loaded last by Load.
        /// </summary>
        public static ServerApplicationContext Instance { get; private set; }

        public APIServerConfiguration Configuration { get; private set; }

        /// <summary>
        /// Loads the server configuration file and makes its context the Instance.
        /// </summary>
        public static ServerApplicationContext Load(string configurationPath)
        {
            Instance = new ServerApplicationContext(new APIServerConfiguration(configurationPath));
            return Instance;
        }
    }
}
