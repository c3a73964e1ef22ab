/*
 * Callback type held by IAuthenticatedLibraryCache.CacheItemExpired, given an entry's key and
 * value.
 */
namespace Belbedor.API.Security
{
    delegate void AuthenticatedLibraryCacheItemExpired(string key, AuthenticatedLibraryCacheEntry cacheEntry);
}
