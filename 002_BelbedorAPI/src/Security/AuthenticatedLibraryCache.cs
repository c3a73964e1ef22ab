using System.Collections.Generic;
using System;
using Belbedor.Framework.Logging;

namespace Belbedor.API.Security
{
    /// <summary>
    /// Contains temporary copies of authenticated libraries, keyed by an authentication identifier.
    /// This class is used as a cache in self-hosted scenarios, where we don't have access
    /// to the web cache.
    /// </summary>
    internal class AuthenticatedLibraryCache : IAuthenticatedLibraryCache
    {
        /// <summary>
        /// Entries and their expiry times are kept in two dictionaries that must always hold the
        /// same keys; every method that adds or removes a key touches both.
        /// </summary>
        private readonly Dictionary<string, AuthenticatedLibraryCacheEntry> _cache;
        private readonly Dictionary<string, DateTime> _cacheExpiryTimes;
        private TimeSpan _cacheDuration = TimeSpan.Zero;
        private static readonly Logger _logger = LoggerManager.GetLogger(typeof(AuthenticatedLibraryCache));

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="cacheDuration">The duration of time that authenticated client connections
        /// should be preserved (avoid expensive authentications of every request)</param>
        public AuthenticatedLibraryCache(TimeSpan cacheDuration)
        {
            _cache = new Dictionary<string, AuthenticatedLibraryCacheEntry>();
            _cacheExpiryTimes = new Dictionary<string, DateTime>();
            _cacheDuration = cacheDuration;
        }

        #region IAuthenticatedLibraryCache Members

        /// <summary>
        /// Invoked when a connection cache item expires
        /// </summary>
        public AuthenticatedLibraryCacheItemExpired CacheItemExpired { get; set; }

        public AuthenticatedLibraryCacheEntry Get(string key)
        {
            // Expired entries are purged before the lookup, so an entry past its expiry time is
            // never returned and its expiry callback fires here, inside Get.
            ProcessExpiries();
            if (!_cache.ContainsKey(key))
            {
                return null;
            }
            return _cache[key];
        }

        public void Set(string key, AuthenticatedLibraryCacheEntry cacheEntry)
        {
            // Setting an existing key replaces the entry and restarts its lifetime; for example a
            // 20 minute duration set at 10:00 and again at 10:15 now expires at 10:35.
            _cacheExpiryTimes[key] = DateTime.Now.Add(_cacheDuration);
            _cache[key] = cacheEntry;
        }

        public void Remove(string key)
        {
            if (!_cache.ContainsKey(key))
            {
                return;
            }
            // Removing by hand does not invoke CacheItemExpired; only ProcessExpiries raises it.
            _cacheExpiryTimes.Remove(key);
            _cache.Remove(key);
        }

        public bool ContainsKey(string key)
        {
            ProcessExpiries();
            return _cache.ContainsKey(key);
        }

        #endregion

        /// <summary>
        /// Determines whether any cache entries have expired
        /// </summary>
        private void ProcessExpiries()
        {
            // Keys are collected first and removed in a second loop, because removing from a
            // Dictionary while enumerating its Keys throws InvalidOperationException.
            List<string> keysToExpire = new List<string>();
            foreach (string key in _cache.Keys)
            {
                DateTime expiryTime = _cacheExpiryTimes[key];
                // An entry expires only once its expiry time is strictly earlier than now.
                if (expiryTime < DateTime.Now)
                {
                    keysToExpire.Add(key);
                }
            }
            foreach (string keyToExpire in keysToExpire)
            {
                AuthenticatedLibraryCacheEntry removedEntry = _cache[keyToExpire];
                _cache.Remove(keyToExpire);
                _cacheExpiryTimes.Remove(keyToExpire);
                // The callback may be unassigned, as the interface allows.
                if (CacheItemExpired != null)
                {
                    CacheItemExpired(keyToExpire, removedEntry);
                }
                
            }
        }

    }
}
