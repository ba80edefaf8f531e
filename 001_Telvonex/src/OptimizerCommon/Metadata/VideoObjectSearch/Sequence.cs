/*
 * Time-ordered store that keys each item by whole milliseconds since StartTime in a
 * SortedDictionary. Enumeration therefore follows time order, and a lookup can find the first item
 * at or after a given time within a tolerance.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;

namespace Telvonex.OptimizerCommon.Metadata.VideoObjectSearch
{
    [DataContract, Localizable(false)]
    internal class Sequence<T>
    {
        /// <summary>
        /// The DataMember on this private field makes the items serialize under "Items".
        /// </summary>
        [DataMember(Name = "Items")]
        private readonly SortedDictionary<int, T> items;

        public Sequence(DateTime startTime)
        {
            this.items = new SortedDictionary<int, T>();
            this.StartTime = startTime;
        }

        [JsonConstructor]
        public Sequence(SortedDictionary<int, T> items, DateTime startTime)
        {
            this.items = items;
            this.StartTime = startTime;
        }

        [DataMember(Name = "Start")]
        public DateTime StartTime { get; }

        public IEnumerable<T> GetEnumerable() => this.items.Values;

        public void Add(DateTime timeUtc, T item)
        {
            // The offset is truncated to whole milliseconds. Two items that fall in the same
            // millisecond make Add throw, because SortedDictionary rejects duplicate keys.
            this.items.Add(GetOffsetInMilliseconds(timeUtc), item);
        }

        public T GetFirstOrDefaultFromTime(DateTime fromUtcTime, TimeSpan maxDiff)
        {
            int fromTimeOffsetMs = GetOffsetInMilliseconds(fromUtcTime);
            // Scans in key order for the first offset at or after the requested time. With items
            // at 0 ms and 400 ms, a query at 250 ms returns the 400 ms item when maxDiff is 200 ms
            // and default when it is 100 ms. When no later item exists, or the stored value equals
            // default(T), the result is default(T).
            var f = this.items.FirstOrDefault(b => b.Key >= fromTimeOffsetMs);
            if (!EqualityComparer<T>.Default.Equals(f.Value, default(T))
             && f.Key - fromTimeOffsetMs <= maxDiff.TotalMilliseconds)
            {
                return f.Value;
            }

            return default(T);
        }

        private int GetOffsetInMilliseconds(DateTime timeUtc)
        {
            return (int)(timeUtc - this.StartTime).TotalMilliseconds;
        }
    }
}
