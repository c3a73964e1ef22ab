using System;
using Belbedor.API.Security;
using Belbedor.Framework.Caching;

namespace Belbedor.API.Caching
{
	/// <summary>
	/// Cache that keeps a separate entry per library. The key includes the caller's library alias,
	/// so two libraries never share an entry for the same key and type.
	/// </summary>
	internal class LibraryCache : ICache
	{
		private const char KEY_SEPARATOR = '|';
		private IAuthentication _authentication;
		private ICacheStorage _cacheStorage;

		internal LibraryCache(IAuthentication authentication, ICacheStorage cacheStorage)
		{
			if (authentication == null)
			{
				throw new ArgumentNullException("authentication");
			}
			if (cacheStorage == null)
			{
				throw new ArgumentNullException("cacheStorage");
			}
			_authentication = authentication;
			_cacheStorage = cacheStorage;
		}

		public void SetValue(string key, Type type, object value)
		{
			string cacheKey = GetCacheKey(key, type);
			_cacheStorage.SetValue(cacheKey, value);
		}

		public T GetValue<T>(string key, Type type)
		{
			string cacheKey = GetCacheKey(key, type);
			return _cacheStorage.GetValue<T>(cacheKey);
		}

		/// <summary>
		/// Example: key "x", alias "lib1" and type T give "x|lib1|" followed by T's full name (Mono
		/// gives every type without a Guid attribute the same empty GUID). A key
		/// that itself contains '|' can collide with another combination.
		/// </summary>
		private string GetCacheKey(string key, Type type)
		{
			UserCredentials userCredentials = _authentication.GetUserCredentials();
			return key + KEY_SEPARATOR + userCredentials.LibraryAlias + KEY_SEPARATOR + type.FullName;
		}
	}
}
