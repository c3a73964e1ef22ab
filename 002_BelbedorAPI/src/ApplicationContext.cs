using System;
using Belbedor.API.Caching;
using Belbedor.API.Configuration;
using Belbedor.API.Security;
using Belbedor.API.Services;

namespace Belbedor.API
{
    /// <summary>
    /// Runs the API services in-process for one user, over the given libraries. Each service type
    /// has one instance, from GetServiceInstance.
    /// </summary>
    public class ApplicationContext
    {
        /// <summary>
        /// How long a logged-in library is kept without use.
        /// </summary>
        internal static readonly TimeSpan SessionDuration = TimeSpan.FromHours(8);

        private readonly ServiceFactory _serviceFactory;

        public ApplicationContext(LibraryConfigurationList libraries)
            : this(CreateAuthentication(libraries, Guid.NewGuid().ToString("N")))
        {
        }

        internal ApplicationContext(Security.IAuthentication authentication)
        {
            Authentication = authentication;
            _serviceFactory = new ServiceFactory(authentication, new Cache(authentication, new MemoryCacheStorage()), false);
        }

        internal Security.IAuthentication Authentication { get; private set; }

        public T GetServiceInstance<T>() where T : ServiceBase, new()
        {
            return _serviceFactory.GetServiceInstance<T>();
        }

        internal ServiceBase GetServiceInstance(Type serviceType)
        {
            return _serviceFactory.GetServiceInstance(serviceType);
        }

        private static Security.IAuthentication CreateAuthentication(LibraryConfigurationList libraries, string tokenKey)
        {
            return new SessionAuthentication(libraries, new SingleUserCredentialsProvider(tokenKey), new AuthenticatedLibraryCache(SessionDuration), null, tokenKey, false, null);
        }
    }
}
