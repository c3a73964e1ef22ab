using System.Collections.Generic;

namespace Belbedor.Framework.DataTypes
{
    /// <summary>
    /// A dictionary holding a list of values per key. Adding to a new key starts its list.
    /// </summary>
    public class MultiDictionary<TKey, TValue>
    {
        private readonly Dictionary<TKey, List<TValue>> _values = new Dictionary<TKey, List<TValue>>();

        public IEnumerable<TKey> Keys
        {
            get { return _values.Keys; }
        }

        public List<TValue> this[TKey key]
        {
            get { return _values[key]; }
        }

        public void Add(TKey key, TValue value)
        {
            List<TValue> values;
            if (!_values.TryGetValue(key, out values))
            {
                values = new List<TValue>();
                _values[key] = values;
            }
            values.Add(value);
        }
    }
}
