using System;
using Belbedor.API.Security;
using Belbedor.Framework.Caching;

namespace Belbedor.API.Caching
{
	/// <summary>
	/// Cache that keeps a separate entry per user of each library. The key includes the caller's
	/// library alias and user name, so two users never share an entry for the same key and type.
	/// </summary>
	internal class UserCache : ICache
	{
		private const char KEY_SEPARATOR = '|';

		private IAuthentication _authentication;
		private ICacheStorage _cacheStorage;

		internal UserCache(IAuthentication authentication, ICacheStorage cacheStorage)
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
			_cacheStorage.SetValue(GetCacheKey(key, type), value);
		}

		public T GetValue<T>(string key, Type type)
		{
			return _cacheStorage.GetValue<T>(GetCacheKey(key, type));
		}

		/// <summary>
		/// Example: key "x", alias "lib1", domain "" and user "anna" with type T give
		/// "x|lib1|\anna|" followed by T's full name.
		/// </summary>
		private string GetCacheKey(string key, Type type)
		{
			UserCredentials userCredentials = _authentication.GetUserCredentials();
			return key + KEY_SEPARATOR + userCredentials.LibraryAlias + KEY_SEPARATOR + userCredentials.Domain + "\\" + userCredentials.Username + KEY_SEPARATOR + type.FullName;
		}
	}
}
