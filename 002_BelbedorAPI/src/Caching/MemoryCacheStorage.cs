using System.Collections.Generic;
using Belbedor.Framework.Caching;

namespace Belbedor.API.Caching
{
	/// <summary>
	/// Cache storage in process memory, shared by every caller of the application context.
	/// </summary>
	internal class MemoryCacheStorage : ICacheStorage
	{
		private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

		public T GetValue<T>(string key)
		{
			lock (_values)
			{
				object value;
				return _values.TryGetValue(key, out value) ? (T)value : default(T);
			}
		}

		public void SetValue(string key, object value)
		{
			lock (_values)
			{
				_values[key] = value;
			}
		}
	}
}
