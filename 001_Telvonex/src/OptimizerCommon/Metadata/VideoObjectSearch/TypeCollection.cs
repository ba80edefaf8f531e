/*
 * Sums likelihoods per enum value so that the value with the largest total can be picked as the
 * best guess.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Telvonex.OptimizerCommon.Metadata.VideoObjectSearch
{
    internal class TypeCollection<T> where T : Enum
    {
        public ReadOnlyDictionary<T, double> TypeMap
        {
            get { return new ReadOnlyDictionary<T, double>(typeMap); }
        }

        public int TypeCount { get; private set; } = 0;

        /// <summary>
        /// Totals add up per key while TypeCount counts calls: adding Car 0.4, Car 0.3 and Truck
        /// 0.6 leaves Car 0.7, Truck 0.6 and a count of 3.
        /// </summary>
        public void Add(T value, double likelihood)
        {
            if (!typeMap.ContainsKey(value))
            {
                typeMap[value] = 0.0;
            }
            typeMap[value] += likelihood;
            ++TypeCount;
        }

        public bool Any(Func<T, bool> predicate)
        {
            return typeMap.Keys.Any(predicate);
        }

        /// <summary>
        /// An empty map yields default(T), the enum's zero value.
        /// </summary>
        public T GetBestGuess()
        {
            return typeMap.OrderByDescending(c => c.Value).FirstOrDefault().Key;
        }

        private Dictionary<T, double> typeMap = new Dictionary<T, double>();
    }
}
