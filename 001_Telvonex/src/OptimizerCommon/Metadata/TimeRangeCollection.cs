using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;

namespace Telvonex.OptimizerCommon.Metadata
{
    /// <summary>
    /// Set of non-overlapping time ranges kept sorted by start, then end. Add merges overlapping or
    /// touching ranges, Remove cuts them back, and ranges of zero length are never stored.
    /// </summary>
    [DataContract, Localizable(false)]
    internal class TimeRangeCollection
    {
        /// <summary>
        /// Replaced as a whole by the Items setter, so it is not readonly.
        /// </summary>
        private SortedSet<TimeRange> timeRanges = new SortedSet<TimeRange>();

        public TimeRangeCollection() { }
        public TimeRangeCollection(TimeRange timeRange)
        {
            // A range of zero ticks at both ends means "none", so the collection starts out empty.
            if (!timeRange.IsEmpty)
            {
                this.timeRanges.Add(timeRange);
            }
        }
        public TimeRangeCollection(DateTime from, DateTime to) : this(new TimeRange(from, to))
        {
        }

        /// <summary>
        /// Json passes the stored list back through the Items setter, so a persisted list with
        /// overlaps or zero-length ranges fails to load.
        /// </summary>
        [Newtonsoft.Json.JsonConstructor]
        private TimeRangeCollection(IReadOnlyList<TimeRange> items)
        {
            this.Items = items;
        }

        [DataMember(Name="Items")]
        public IReadOnlyList<TimeRange> Items
        {
            // A copy each time: callers cannot change the set, and it allows indexing in sorted
            // order.
            get => new List<TimeRange>(timeRanges);
            set
            {
                // The check depends on order, so the list must already be sorted by From. Ranges
                // that only touch, such as 1-2 and 2-3, pass.
                if (HasOverlaps(value))
                    throw new ArgumentException("Item list can not contain overlapping time intervals.");
                
                if (value.Any(t => t.Duration.Ticks <= 0))
                    throw new ArgumentException("Item list can not contain empty time intervals.");

                timeRanges = new SortedSet<TimeRange>(value);
            }
        }

        public bool IsEmpty => (this.timeRanges.Count == 0);

        public TimeSpan Duration => new TimeSpan(timeRanges.Sum(t => t.Duration.Ticks));

        public DateTimeKind Kind => !IsEmpty ? this.timeRanges.First().Kind : DateTimeKind.Unspecified;

        /// <summary>
        /// Holes between stored ranges. Example: [1-2, 4-5, 7-8] gives [2-4, 5-7]. A single range
        /// or an empty set has no gaps.
        /// </summary>
        public TimeRangeCollection Gaps
        {
            get
            {
                var nonconsecIntervals = new List<TimeRange>();

                TimeRange? intermediate = null;

                foreach (var interval in this.timeRanges)
                {
                    if (intermediate != null)
                    {
                        // Stored ranges never overlap, so To is at or before the next From here
                        // and the constructor does not throw.
                        nonconsecIntervals.Add(new TimeRange(intermediate.Value.To, interval.From));
                    }

                    intermediate = interval;
                }

                return new TimeRangeCollection(nonconsecIntervals);
            }
        }

        // Union (set plus)
        //
        public static TimeRangeCollection operator +(TimeRangeCollection a, TimeRangeCollection b)
        {
            // Copied first so that neither operand is changed.
            var result = new TimeRangeCollection(a.Items);
            foreach (var timeRange in b.Items)
            {
                result.Add(timeRange);
            }

            return result;
        }

        // Relative complement/set minus
        //
        public static TimeRangeCollection operator -(TimeRangeCollection a, TimeRangeCollection b)
        {
            // Copied first so that neither operand is changed.
            var result = new TimeRangeCollection(a.Items);
            foreach (var timeRange in b.Items)
            {
                result.Remove(timeRange);
            }

            return result;
        }

        /// <summary>
        /// Add the given time range into this time range collection
        /// using a union operation
        /// </summary>
        /// <param name="newTimeRange">To add</param>
        public void Add(TimeRange newTimeRange)
        {
            // Ranges of zero or negative length add nothing and would break the rule that no empty
            // range is stored.
            if (newTimeRange.Duration.Ticks <= 0)
            {
                return; // ignore
            }

            // Check & enforce consistency
            //
            if (!IsEmpty && Kind != newTimeRange.Kind)
            {
                throw new ArgumentException("Mixing different DateTimeKind is not supported");
            }

            // The list is collected before the loop, so removing items from the set while merging
            // is allowed. Ranges that only touch count as overlapping and are joined into one.
            foreach (var timeRange in GetOverlappingTimeRanges(newTimeRange))
            {
                newTimeRange += timeRange;
                this.timeRanges.Remove(timeRange);
            }

            this.timeRanges.Add(newTimeRange);
        }

        /// <summary>
        /// Remove the given time range from this time range collection,
        /// using a set minus operation
        /// </summary>
        /// <param name="newTimeRange">To remove</param>
        public void Remove(TimeRange newTimeRange)
        {
            if (newTimeRange.Duration.Ticks <= 0)
            {
                return; // ignore
            }

            // Check & enforce consistency
            //
            if (!IsEmpty && Kind != newTimeRange.Kind)
            {
                throw new ArgumentException("Mixing different DateTimeKind is not supported");
            }

            foreach (var timeRange in GetOverlappingTimeRanges(newTimeRange))
            {
                // Example: removing 3-4 from 1-6 leaves 1-3 and 4-6. Removing 0-2 from 1-6 leaves
                // 2-6.
                this.timeRanges.Remove(timeRange);

                // Note special case where we are storing an island
                if (newTimeRange.From > timeRange.From
                 && newTimeRange.To < timeRange.To)
                {
                    this.timeRanges.Add(new TimeRange(timeRange.From, newTimeRange.From));
                    this.timeRanges.Add(new TimeRange(newTimeRange.To, timeRange.To));
                }
                else
                {
                    // Swapped parameters doesn't give the same result (intentional)
                    var tr = timeRange - newTimeRange;
                    // A range that is fully covered gives Empty and is dropped.
                    if (tr.Duration.Ticks > 0)
                    {
                        this.timeRanges.Add(tr);
                    }
                }
            }
        }

        /// <summary>
        /// Determine the intersection of this time range set with
        /// another, to find where the data overlaps in time. This is
        /// particularly useful for finding where two devices or detections
        /// can both provide data for some analytics view.
        /// </summary>
        /// <param name="b">The other time range set</param>
        /// <returns>The intersection of the two time range sets</returns>
        public TimeRangeCollection Union(TimeRangeCollection b)
        {
            // This is an intersection, whatever the name says. If either side is empty there is
            // nothing to share.
            if (this.IsEmpty || b.IsEmpty)
            {
                return new TimeRangeCollection();
            }

            // Builds the complement of b, from MinValue to MaxValue, with the Kind of this
            // collection. Subtracting it leaves only the time covered by both.
            var outer = b.Gaps;
            
            // Add bounds to the inverted range
            outer.Add(new TimeRange(new DateTime(DateTime.MinValue.Ticks, Kind),
                        b.Items.First().From));
            outer.Add(new TimeRange(b.Items.Last().To,
                        new DateTime(DateTime.MaxValue.Ticks, Kind)));

            // Invert it to get the the inner border of this time range set (A - outer(B))
            return this - outer;
        }

        public override bool Equals(object obj)
        {
            var tr = obj as TimeRangeCollection;

            if (tr is null)
            {
                return false;
            }

            var items = Items;
            var oItems = tr.Items;

            if (items.Count != oItems.Count)
            {
                return false;
            }

            // The counts are equal here, so the indexing stays in range.
            for (int i = 0; i < timeRanges.Count; ++i)
            {
                if (!items[i].Equals(oItems[i]))
                {
                    return false;
                }
            }

            return true;
        }

        public override int GetHashCode()
        {
            var hashCode = -1781160927;
            
            foreach(var tr in Items)
            {
                // XOR ignores order, which is fine because Items is always sorted.
                hashCode ^= tr.GetHashCode();
            }
            
            return hashCode;
        }

        public override string ToString()
        {
            return (!IsEmpty ? $"{timeRanges.Count} range(s) " +
                $"from {this.timeRanges.First().From.ToLocalTime()} " +
                $"to {this.timeRanges.Last().To.ToLocalTime()} " +
                $"with total duration: {Duration:d\\.hh\\:mm\\:ss}" : "<Empty>");
        }

        /// <summary>
        /// Check whether the given ordered time ranges overlap each other
        /// </summary>
        /// <param name="timeRangeList">The time ranges to check</param>
        /// <returns>True if a time range starts before the previous one ends, False otherwise</returns>
        private static bool HasOverlaps(IEnumerable<TimeRange> timeRangeList)
        {
            // Times before MinValue cannot occur, so the first range always passes.
            DateTime from = DateTime.MinValue;

            foreach (var tr in timeRangeList)
            {
                if (tr.From < from) // verify the non-overlapping property
                    return true;

                from = tr.To;
            }

            return false;
        }

        private List<TimeRange> GetOverlappingTimeRanges(TimeRange timeRange)
        {
            List<TimeRange> overlappingTimeRanges = new List<TimeRange>();

            foreach (TimeRange tr in this.timeRanges)
            {
                // Inclusive bounds, so ranges that only touch end to end also match.
                if (tr.From <= timeRange.To
                 && tr.To >= timeRange.From
                )
                {
                    overlappingTimeRanges.Add(tr);
                }
                else if (tr.From > timeRange.To) // perf. optim; search ordered set of time ranges up to known interval
                {
                    break;
                }
            }

            return overlappingTimeRanges;
        }
    }

}
