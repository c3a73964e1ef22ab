/*
 * Cache storage contract keyed by string alone, with a generic typed read.
 */
namespace Belbedor.Framework.Caching
{
    public interface ICacheStorage
    {
        T GetValue<T>(string key);
        void SetValue(string key, object value);
    }
}
