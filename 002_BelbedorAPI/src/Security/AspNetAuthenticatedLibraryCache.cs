using System.Collections.Generic;
using System;
using System.Web;
using System.Web.Caching;

namespace Belbedor.API.Security
{
    /// <summary>
    /// Contains temporary copies of authenticated libraries, keyed by an authentication identifier.
    /// This class uses ASP.NET's cache capabilities. It is used when we may be 
    /// running under a web configuration, and so should leverage that capability
    /// to preserve authenticated connections
    /// </summary>
    internal class AspNetAuthenticatedLibraryCache : IAuthenticatedLibraryCache
    {
    
        private TimeSpan _cacheDuration = TimeSpan.Zero;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="cacheDuration">The duration of time that authenticated client connections
        /// should be preserved (avoid expensive authentications of every request)</param>
        public AspNetAuthenticatedLibraryCache(TimeSpan cacheDuration)
        {
            _cacheDuration = cacheDuration;
        }

        #region IAuthenticatedLibraryCache Members

        /// <summary>
        /// Invoked when a connection cache item expires
        /// </summary>
        public AuthenticatedLibraryCacheItemExpired CacheItemExpired { get; set; }

        /// <summary>
        /// Determines whether the specificed key is in the cache
        /// </summary>
        /// <param name="key">The cache key</param>
        /// <returns>True if the cache key exists</returns>
        public bool ContainsKey(string key)
        {
            // HttpContext.Current is null outside an ASP.NET request, so every member of this
            // class needs a current request to work.
            return HttpContext.Current.Cache[key] != null;
        }

        /// <summary>
        /// Gets a library connection instance from the cache
        /// </summary>
        /// <param name="key">The key against which the connection instance
        /// has been stored</param>
        /// <returns>A connection instance</returns>
        public AuthenticatedLibraryCacheEntry Get(string key)
        {
            return HttpContext.Current.Cache[key] as AuthenticatedLibraryCacheEntry;
        }

        /// <summary>
        /// Sets a library connection instance in the cache
        /// </summary>
        /// <param name="key"></param>
        /// <param name="cacheEntry"></param>
        public void Set(string key, AuthenticatedLibraryCacheEntry cacheEntry)
        {
            // Cache.Add does not replace an existing item; if the key is already present the
            // stored entry and its expiry stay as they were. TimeSpan.Zero here means no sliding
            // expiration, only the absolute expiry.
            HttpContext.Current.Cache.Add(key, cacheEntry, null, 
                DateTime.Now.Add(_cacheDuration), TimeSpan.Zero, CacheItemPriority.High,
                new CacheItemRemovedCallback(WebCacheItemRemoved));
        }

        /// <summary>
        /// Removes the specified cache item (without invoking callback)
        /// </summary>
        /// <param name="key"></param>
        public void Remove(string key)
        {
            // The removal callback still runs, with reason Removed, which WebCacheItemRemoved
            // filters out.
            HttpContext.Current.Cache.Remove(key);
        }

        #endregion

        /// <summary>
        /// Invoked when a cache item expires
        /// </summary>
        /// <param name="key"></param>
        /// <param name="cacheEntry"></param>
        /// <param name="removedReason"></param>
        private void WebCacheItemRemoved(string key, Object cacheEntry, CacheItemRemovedReason removedReason)
        {
            // Explicit removals are skipped so CacheItemExpired fires only for expiry, underused
            // or dependency removal, matching the self-hosted cache where Remove raises no event.
            if (CacheItemExpired != null && removedReason != CacheItemRemovedReason.Removed)
            {
                CacheItemExpired(key, cacheEntry as AuthenticatedLibraryCacheEntry);
            }
        }
    }
}
