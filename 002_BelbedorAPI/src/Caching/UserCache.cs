using System;
using Belbedor.API.Security;
using Belbedor.Framework.Caching;

namespace Belbedor.API.Caching
{
	/// <summary>
	/// Cache that keeps a separate entry per user of each library: the library cache, with the
	/// caller's domain and user name added to the key. Example: key "x" for user "anna" is kept
	/// as the library cache's key "x|\anna".
	/// </summary>
	internal class UserCache : ICache
	{
		private const char KEY_SEPARATOR = '|';

		private IAuthentication _authentication;
		private LibraryCache _libraryCache;

		internal UserCache(IAuthentication authentication, ICacheStorage cacheStorage)
		{
			_authentication = authentication;
			_libraryCache = new LibraryCache(authentication, cacheStorage);
		}

		public void SetValue(string key, Type type, object value)
		{
			_libraryCache.SetValue(GetUserKey(key), type, value);
		}

		public T GetValue<T>(string key, Type type)
		{
			return _libraryCache.GetValue<T>(GetUserKey(key), type);
		}

		private string GetUserKey(string key)
		{
			UserCredentials userCredentials = _authentication.GetUserCredentials();
			return key + KEY_SEPARATOR + userCredentials.Domain + "\\" + userCredentials.Username;
		}
	}
}
