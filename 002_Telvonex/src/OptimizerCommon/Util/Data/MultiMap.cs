using System.Collections.Generic;
using System.Linq;

namespace Telvonex.OptimizerCommon.Util.Data
{
    /// <summary>
    /// A map from each key to the values added under it, in the order added.
    /// </summary>
    internal class MultiMap<TKey, TValue>
    {
        private readonly Dictionary<TKey, List<TValue>> map = new Dictionary<TKey, List<TValue>>();

        public void Add(TKey key, TValue value)
        {
            if (!map.TryGetValue(key, out var values))
            {
                map[key] = values = new List<TValue>();
            }
            values.Add(value);
        }

        /// <summary>
        /// No values gives an empty sequence.
        /// </summary>
        public IEnumerable<TValue> GetValues(TKey key)
        {
            return map.TryGetValue(key, out var values) ? values : Enumerable.Empty<TValue>();
        }
    }
}
