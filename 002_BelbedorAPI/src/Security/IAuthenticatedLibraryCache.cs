/*
 * Internal cache of authenticated library entries keyed by string, plus a settable expiry
 * callback.
 */
namespace Belbedor.API.Security
{
    interface IAuthenticatedLibraryCache
    {
        AuthenticatedLibraryCacheEntry Get(string key);
        void Set(string key, AuthenticatedLibraryCacheEntry cacheEntry);
        void Remove(string key);
        AuthenticatedLibraryCacheItemExpired CacheItemExpired { get; set; }
        bool ContainsKey(string key);
    }
}
