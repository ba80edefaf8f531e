using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;

namespace Telvonex.OptimizerCommon.Util.Data
{
    /// <summary>
    /// Collection of <see cref="TimeRange"/> objects, sorted in ascending order by <see cref="TimeRange.From"/>.
    /// 
    /// All <see cref="DateTime"/> object must have the same "Kind" (local, utc) or an exception is thrown.
    /// 
    /// </summary>
    [DataContract]
    [Localizable(false)]
    internal class TimeRangeCollection
    {

        /// <summary>
        /// Kept in a SortedSet so enumeration is always ascending; Gaps, HasOverlaps and the early
        /// break in GetOverlappingTimeRanges rely on that order.
        /// </summary>
        private SortedSet<TimeRange> timeRanges = new SortedSet<TimeRange>();
        public TimeRangeCollection()
        {
        }

        /// <summary>
        /// An empty range is dropped, so this yields an empty collection rather than one holding an
        /// empty item.
        /// </summary>
        public TimeRangeCollection(TimeRange timeRange)
        {
            if (!timeRange.IsEmpty)
            {
                timeRanges.Add(timeRange);
            }
        }

        public TimeRangeCollection(DateTime from, DateTime to) : this(new TimeRange(from, to))
        {
        }

        public TimeRangeCollection(TimeRangeCollection other) : this(other.Items)
        {
        }

        /// <summary>
        /// This constructor is intentionally private to make sure that the 
        /// serialized string must be a valid list of time ranges.
        /// </summary>
        /// <param name="items">Must be a sorted list of non-overlapping, non-empty time ranges</param>
        [JsonConstructor]
        private TimeRangeCollection(IReadOnlyList<TimeRange> items)
        {
            // Goes through the Items setter, so deserialized input that overlaps, touches or holds
            // an empty range throws ArgumentException.
            Items = items;
        }


        /// <summary>
        /// The time ranges of the collection, in ascending order.
        /// </summary>
        [DataMember(Name = "Items")]
        public IReadOnlyList<TimeRange> Items
        {
            // Returns a new list on every call, so callers can't change the set through it; index
            // into one captured copy rather than calling Items repeatedly.
            get { return timeRanges.ToList(); }
            set
            {
                // HasOverlaps compares each item with the previous To only, so the check is
                // meaningful only when the incoming list is already in ascending order.
                if (HasOverlaps(value))
                {
                    throw new ArgumentException("Item list can not contain overlapping time intervals.");
                }

                if (value.Any(t => t.IsEmpty))
                {
                    throw new ArgumentException("Item list should not contain empty time intervals.");
                }

                // Replaces the whole set; it is neither merged with the old content nor checked
                // for a mixed DateTimeKind.
                timeRanges = new SortedSet<TimeRange>(value);
            }
        }

        /// <summary>
        /// False if TimeRangeCollection contains any time ranges.
        /// </summary>
        public bool IsEmpty => timeRanges.Count == 0;

        /// <summary>
        /// Total duration occupied by the time ranges.
        /// </summary>
        public TimeSpan Duration => new TimeSpan(timeRanges.Sum(t => t.Duration.Ticks));


        /// <summary>
        /// Taken from the first range only; Add and Remove keep every range at this kind. An empty
        /// collection reports Unspecified.
        /// </summary>
        public DateTimeKind Kind => IsEmpty ? DateTimeKind.Unspecified : timeRanges.First().Kind;

        /// <summary>
        /// Start of the first range; default(DateTime) when empty.
        /// </summary>
        public DateTime From => IsEmpty ? default(DateTime) : timeRanges.Min.From;

        /// <summary>
        /// End of the last range; default(DateTime) when empty.
        /// </summary>
        public DateTime To => IsEmpty ? default(DateTime) : timeRanges.Max.To;

        /// <summary>
        /// The range from From to To, gaps included.
        /// </summary>
        public TimeRange Total => IsEmpty ? TimeRange.Empty : new TimeRange(From, To);


        /// <summary>
        /// Time ranges not occupied by the time ranges. This is the set of gaps between the existing 
        /// <see cref="Items"/> 
        /// </summary>
        public TimeRangeCollection Gaps
        {
            get
            {
                // Each gap starts one tick after a range ends and ends one tick before the next
                // begins, so ranges [10,20] and [30,40] give the gap [21,29] in ticks. Zero or one
                // range gives no gaps.
                List<TimeRange> gaps = new List<TimeRange>();
                TimeRange? previousTimeRange = null;
                foreach (var timeRange in timeRanges)
                {
                    if (previousTimeRange != null)
                    {
                        // gaps are ranges between after previous range and before next range
                        gaps.Add(new TimeRange(AddOneTick(previousTimeRange.Value.To), SubtractOneTick(timeRange.From)));
                    }
                    previousTimeRange = timeRange;
                }
                return new TimeRangeCollection(gaps);
            }
        }

        /// <summary>
        /// Adds extra time ranges.
        /// </summary>
        public static TimeRangeCollection operator +(TimeRangeCollection a, TimeRangeCollection b)
        {
            // Copies a first so neither operand is changed by the operator.
            var result = new TimeRangeCollection(a.Items); // clone a
            foreach (var timeRange in b.Items)
            {
                result.Add(timeRange); // add b items
            }
            return result;
        }

        /// <summary>
        /// Removes time ranges.
        /// </summary>
        public static TimeRangeCollection operator -(TimeRangeCollection a, TimeRangeCollection b)
        {
            var result = new TimeRangeCollection(a.Items); // clone a
            foreach (var timeRange in b.Items)
            {
                result.Remove(timeRange); // remove b items
            }
            return result;
        }

        /// <summary>
        /// Adds <paramref name="newTimeRange"/> to the collection. 
        /// Adjacent or intersecting time ranges are merged into a single time range.
        /// </summary>
        public void Add(TimeRange newTimeRange)
        {
            // Empty ranges are ignored, so adding TimeRange.Empty changes nothing.
            if (newTimeRange.IsEmpty)
            {
                return;
            }
            if (!IsEmpty && Kind != newTimeRange.Kind)
            {
                throw new ArgumentException("Mixing different DateTimeKind is not supported");
            }

            // GetOverlappingTimeRanges returns a separate list, so removing from the set inside
            // this loop is allowed. Touching ranges count as overlapping, so [10,20] plus [21,30]
            // merge into [10,30].
            foreach (var timeRange in GetOverlappingTimeRanges(newTimeRange))
            {
                newTimeRange += timeRange;
                timeRanges.Remove(timeRange);
            }

            // After merging, the set holds no two ranges that overlap or touch.
            timeRanges.Add(newTimeRange);
        }


        /// <summary>
        /// Removes <paramref name="removedTimeRange"/> from the collection.
        /// </summary>
        public void Remove(TimeRange removedTimeRange)
        {
            if (removedTimeRange.IsEmpty)
            {
                return;
            }
            if (!IsEmpty && Kind != removedTimeRange.Kind)
            {
                throw new ArgumentException("Mixing different DateTimeKind is not supported");
            }

            // A removed range that sits strictly inside an existing one splits it in two. Removing
            // [15,17] from [10,20] leaves [10,14] and [18,20].
            foreach (var existingTimeRange in GetOverlappingTimeRanges(removedTimeRange))
            {
                timeRanges.Remove(existingTimeRange);
                if (removedTimeRange.From > existingTimeRange.From && removedTimeRange.To < existingTimeRange.To)
                {
                    timeRanges.Add(new TimeRange(existingTimeRange.From, SubtractOneTick(removedTimeRange.From)));
                    timeRanges.Add(new TimeRange(AddOneTick(removedTimeRange.To), existingTimeRange.To));
                }
                else
                {
                    // Otherwise the removed range covers one end or all of the existing range; an
                    // empty remainder means all of it is gone.
                    var remainder = existingTimeRange - removedTimeRange;
                    if (!remainder.IsEmpty)
                    {
                        timeRanges.Add(remainder);
                    }
                }
            }
        }


        /// <summary>
        /// Returns the parts of this collection that are also covered by <paramref name="b"/>. </summary>
        /// 
        public TimeRangeCollection Intersection(TimeRangeCollection b)
        {
            // An empty operand gives an empty result.
            if (IsEmpty || b.IsEmpty)
            {
                return new TimeRangeCollection();
            }
            // Builds everything outside b: its inner gaps plus the spans from the smallest
            // DateTime up to b's first range and from b's last range to the largest DateTime, all
            // in this collection's Kind. Subtracting that from this leaves only the overlap.
            var interleavingTimeRanges = b.Gaps;
            interleavingTimeRanges.Add(new TimeRange(new DateTime(DateTime.MinValue.Ticks, Kind),
                                                     SubtractOneTick(b.Items.First().From)));
            interleavingTimeRanges.Add(new TimeRange(AddOneTick(b.Items.Last().To),
                                                     new DateTime(DateTime.MaxValue.Ticks, Kind)));
            return this - interleavingTimeRanges;
        }



        public bool Contains(DateTime dateTime)
        {
            if (!IsEmpty && Kind != dateTime.Kind)
            {
                throw new ArgumentException("Mixing different DateTimeKind is not supported");
            }
            // Both ends are inclusive.
            return timeRanges.Any(t => t.From <= dateTime && dateTime <= t.To);
        }



        /// <summary>
        /// Two time range collections are equal if all of their time ranges are equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            var b = obj as TimeRangeCollection;
            if (b == null)
            {
                return false;
            }
            var aItems = Items;
            var bItems = b.Items;
            if (aItems.Count != bItems.Count)
            {
                return false;
            }
            // Loops over timeRanges.Count, which matches aItems.Count because aItems is a copy of
            // the same set.
            for (int i = 0; i < timeRanges.Count; i++)
            {
                if (!aItems[i].Equals(bItems[i]))
                {
                    return false;
                }
            }
            return true;
        }


        /// <summary>
        /// Hash value is an exclusive-or of each time intervals hash values.
        /// </summary>
        public override int GetHashCode()
        {
            // XOR ignores order, which is fine because equal collections hold the same ranges in
            // the same order.
            var hash = -1781160927;
            foreach (var timeInterval in Items)
            {
                hash ^= timeInterval.GetHashCode();
            }
            return hash;
        }


        public override string ToString()
        {
            // Times are shown as local time, and the duration is formatted as
            // days.hours:minutes:seconds.
            return IsEmpty
                ? "<Empty>"
                : $"{timeRanges.Count} range(s) from {timeRanges.First().From.ToLocalTime()}" +
                  $" to {timeRanges.Last().To.ToLocalTime()}" +
                  $" with total duration: {Duration:d\\.hh\\:mm\\:ss}";
        }




        private static bool HasOverlaps(IEnumerable<TimeRange> timeRangeList)
        {
            DateTime? maxTo = null;
            foreach (var timeRange in timeRangeList)
            {
                // Compares with the previous range's To only, so this holds just for input sorted
                // by From.
                if (maxTo != null && IsOverlapp(maxTo.Value, timeRange.From))
                {
                    return true;
                }
                maxTo = timeRange.To;
            }
            return false;
        }


        /// <summary>
        /// If the gap between two <see cref="TimeRange"/> is zero (contiguous), the two <see cref="TimeRange"/> are said
        /// to be overlapping.
        /// </summary>
        private static bool IsOverlapp(DateTime to, DateTime from)
        {
            // Ranges that are one tick apart count as overlapping, so To=20 with From=21 returns
            // true, and ranges that touch get merged.
            return to >= SubtractOneTick(from);
        }


        /// <summary>
        /// Clamped so that stepping past the edge of DateTime doesn't throw. The check compares
        /// ticks only, so the Kind doesn't matter.
        /// </summary>
        private static DateTime AddOneTick(DateTime dateTime)
        {
            return dateTime == DateTime.MaxValue ? DateTime.MaxValue : dateTime.AddTicks(1);
        }

        private static DateTime SubtractOneTick(DateTime dateTime)
        {
            return dateTime == DateTime.MinValue ? DateTime.MinValue : dateTime.AddTicks(-1);
        }


        /// <summary>
        /// Gets time ranges that overlap with <paramref name="timeRange"/>.
        /// </summary>
        private List<TimeRange> GetOverlappingTimeRanges(TimeRange timeRange)
        {
            var overlappingTimeIntervals = new List<TimeRange>();
            foreach (var currentTimeRange in timeRanges)
            {
                // Two ranges overlap or touch when each starts at most one tick after the other
                // ends.
                if (IsOverlapp(timeRange.To, currentTimeRange.From) && IsOverlapp(currentTimeRange.To, timeRange.From))
                {
                    overlappingTimeIntervals.Add(currentTimeRange);
                }
                else if (currentTimeRange.From > timeRange.To)
                {
                    // time ranges are sorted by time ascending. You can
                    // stop searching after the first "from" larger than "to"
                    break;
                }
            }
            return overlappingTimeIntervals;
        }

    }

}
