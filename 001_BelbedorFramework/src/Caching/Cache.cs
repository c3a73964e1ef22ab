using System;

namespace Belbedor.Framework.Caching
{
    public class Cache : ICache
    {
        private ICacheStorage _cacheStorage;

        public Cache(ICacheStorage cacheStorage)
        {
            _cacheStorage = cacheStorage;
        }

        public T GetValue<T>(string key, Type type)
        {
            return _cacheStorage.GetValue<T>(GetCacheKey(key, type));
        }

        public void SetValue(string key, Type type, object value)
        {
            _cacheStorage.SetValue(GetCacheKey(key, type), value);
        }

        /// <summary>
        /// Keys are scoped by type. Example: key "user" with type T gives "user|" followed by T's full name
        /// (Mono gives every type without a Guid attribute the same empty GUID).
        /// The same key under different types does not collide.
        /// </summary>
        private string GetCacheKey(string key, Type type)
        {
            return key + '|' + type.FullName;
        }
    }
}
