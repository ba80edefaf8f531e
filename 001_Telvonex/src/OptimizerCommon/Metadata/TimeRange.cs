using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;

namespace Telvonex.OptimizerCommon.Util.Data
{
    /// <summary>
    /// Closed interval from From to To with one DateTimeKind. All-zero ticks mean Empty.
    /// </summary>
    [DataContract, Localizable(false)]
    internal struct TimeRange : IComparable<TimeRange>
    {
        [Newtonsoft.Json.JsonConstructor]
        public TimeRange(DateTime from, DateTime to)
        {
            if (from.Kind != to.Kind)
                throw new ArgumentException("Cannot create time range with mixed kind");

            // A range with To equal to From is allowed. It has zero length but is only Empty when
            // both are at tick 0.
            if (to < from)
                throw new ArgumentException("To must be later than From");

            this.From = from;
            this.To = to;
        }

        public static TimeRange Empty => new TimeRange(new DateTime(0, DateTimeKind.Utc), new DateTime(0, DateTimeKind.Utc));

        [DataMember(Name = "From")]
        public DateTime From { get; }

        [DataMember(Name = "To")]
        public DateTime To { get; }

        /// <summary>
        /// Empty is only the tick-0 pair; a zero-length range at any other time is not Empty.
        /// </summary>
        public bool IsEmpty => this.To.Ticks == 0 && this.From.Ticks == 0;
        public TimeSpan Duration => this.To - this.From;
        public DateTimeKind Kind => this.From.Kind;

        /// <summary>
        /// Delimit the given interval by the maximum value
        /// between the given date time and its own end datetime
        /// </summary>
        /// <param name="a">The current time range to delimit from</param>
        /// <param name="b">The datetime to delimit by</param>
        /// <returns>A new time range whose end edge is bound by the given datetime</returns>
        public static TimeRange operator +(TimeRange a, DateTime b)
        {
            if (a.IsEmpty)
            {
                // Empty plus a point gives a zero-length range at that point.
                return new TimeRange(b, b); // enconomical
            }

            if (a.Kind != b.Kind)
            {
                throw new ArgumentException("Mixing different DateTimeKind is not supported");
            }

            if (b < a.To)
            {
                return a;
            }

            return new TimeRange(a.From, b);
        }

        /// <summary>
        /// Create a new time range containing two given intervals
        /// </summary>
        /// <param name="a">Interval A</param>
        /// <param name="b">Interval B</param>
        /// <returns>A new time range spanning the two intervals, without any gap time</returns>
        public static TimeRange operator +(TimeRange a, TimeRange b)
        {
            if(a.IsEmpty)
            {
                return b; // enconomical
            }
            else if(b.IsEmpty)
            {
                return a; // enconomical
            }

            if (a.Kind != b.Kind)
            {
                throw new ArgumentException("Mixing different DateTimeKind is not supported");
            }

            // Ranges that only touch, where a.To equals b.From, still join.
            if (a.To < b.From || b.To < a.From)
            {
                // Throw? Subtle issues going on when you do range solving
                // e.g. *forgetting to take care of your problem range's kind
                throw new ArgumentException($"Cannot create continous time range ([{a}] + [{b}])");
            }
            else
            {
                return new TimeRange(GetMinTime(a.From, b.From),
                                   GetMaxTime(a.To, b.To));
            }
        }

        /// <summary>
        /// Cuts b off one end of a. Example: 1-6 minus 0-2 gives 2-6. If b lies strictly inside a,
        /// this throws because the result would be two ranges.
        /// </summary>
        public static TimeRange operator -(TimeRange a, TimeRange b)
        {
            if(a.IsEmpty)
            {
                return TimeRange.Empty; // enconomical
            }
            else if(b.IsEmpty)
            {
                return a; // enconomical
            }

            if (a.Kind != b.Kind)
            {
                throw new ArgumentException("Mixing different DateTimeKind is not supported");
            }

            DateTime from, to;

            if (b.From <= a.From)
            {
                from = GetMaxTime(a.From, b.To);
                to = a.To;
            }
            else if (b.To >= a.To)
            {
                from = a.From;
                to = GetMinTime(a.To, b.From);
            }
            else
            {
                // Throw? Subtle issues going on when you do range solving
                // e.g. *forgetting to take care of your problem range's kind
                throw new ArgumentException($"Cannot create continous time range ([{a}] - [{b}])");
            }

            // If b covers all of a, the result is Empty rather than a range with To before From.
            if(from >= to)
            {
                return TimeRange.Empty;
            }

            return new TimeRange(from, to);
        }

        public override bool Equals(object obj)
        {
            if (obj is TimeRange tr)
            {
                if (this.From == tr.From && this.To == tr.To)
                {
                    return true;
                }
            }

            return false;
        }

        public override int GetHashCode()
        {
            var hashCode = -1676728671;
            hashCode = hashCode * -1521134295 + From.GetHashCode();
            hashCode = hashCode * -1521134295 + To.GetHashCode();
            return hashCode;
        }

        public override string ToString()
        {
            return (!IsEmpty) ? $"{From.ToLocalTime()} -> {To.ToLocalTime()}" : "<Empty>";
        }

        public int CompareTo(TimeRange other)
        {
            var c = From.CompareTo(other.From);

            if (c != 0)
            {
                return c;
            }

            return To.CompareTo(other.To);
        }

        private static DateTime GetMinTime(DateTime a, DateTime b)
        {
            // Kind comes from a. Callers check beforehand that both Kinds match.
            return new DateTime(Math.Min(a.Ticks, b.Ticks), a.Kind);
        }

        private static DateTime GetMaxTime(DateTime a, DateTime b)
        {
            return new DateTime(Math.Max(a.Ticks, b.Ticks), a.Kind);
        }
    }
}
