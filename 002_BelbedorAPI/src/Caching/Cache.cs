/*
 * Builds a user cache and a library cache over the same authentication and cache storage. Both are
 * exposed as ICache properties that are set only in the constructor.
 */
using Belbedor.API.Caching;
using Belbedor.API.Security;
using Belbedor.Framework.Caching;

namespace Belbedor.API.Caching
{
    class Cache
    {
        public Cache(IAuthentication authentication, ICacheStorage cacheStorage)
        {
            UserCache = new UserCache(authentication, cacheStorage);
            LibraryCache = new LibraryCache(authentication, cacheStorage);
        }

        public ICache UserCache { get; private set; }
        public ICache LibraryCache { get; private set; }
    }
}
