/*
 * Cache contract whose entries are addressed by a string key together with a Type.
 */
using System;

namespace Belbedor.Framework.Caching
{
    public interface ICache
    {
        T GetValue<T>(string key, Type type);
        void SetValue(string key, Type type, object value);
    }
}
