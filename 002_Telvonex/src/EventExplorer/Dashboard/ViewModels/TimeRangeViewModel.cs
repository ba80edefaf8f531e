/*
 * Defines the dashboard's preset time ranges. Each preset is either a rolling duration that ends
 * now, or a fixed range in local calendar days. Every access to a preset property builds a new
 * instance. Equality therefore compares the name and the duration instead of references.
 */
using Telvonex.OptimizerCommon.Util.Data;
using System;
using System.Collections.Generic;

namespace Telvonex.EventExplorer.Dashboard.ViewModels
{
    internal class TimeRangeViewModel
    {
        /// <summary>
        /// Static properties are evaluated on every access, so Today and Yesterday follow the current
        /// date, in local time. Today ends one tick before the next midnight.
        /// </summary>
        private static TimeRange todayRange => new TimeRange(DateTime.Today, DateTime.Today + TimeSpan.FromDays(1) - TimeSpan.FromTicks(1));
        /// <summary>
        /// Yesterday runs from the previous midnight to one tick before today's midnight.
        /// </summary>
        private static TimeRange yesterdayRange => new TimeRange(DateTime.Today - TimeSpan.FromDays(1), DateTime.Today - TimeSpan.FromTicks(1));

        private TimeRange? timeRange;
        private TimeSpan? duration;
        public TimeRangeViewModel(string name, TimeRange timeRange)
        {
            Name = name;
            this.timeRange = timeRange;
        }
        public TimeRangeViewModel(string name, TimeSpan duration)
        {
            Name = name;
            this.duration = duration;
        }

        public string Name { get; }
        /// <summary>
        /// Each constructor sets exactly one of the two fields, so the fixed range is only read
        /// when no duration was given.
        /// </summary>
        public TimeSpan Duration => duration ?? timeRange!.Value.Duration;
        /// <summary>
        /// For a duration preset, each read builds a new range that ends at the current UTC time.
        /// Today and Yesterday instead keep their local-date range.
        /// </summary>
        public TimeRange TimeRange => timeRange ?? new TimeRange(DateTime.UtcNow - Duration, DateTime.UtcNow);
        public TimeSpan StepSize { get; }

        public static List<TimeRangeViewModel> All => [Hours2, Hours6, Hours12, Hours24, Today, Yesterday, Week, Month];
        public static TimeRangeViewModel Hours2 => new TimeRangeViewModel("Last 2 hours", TimeSpan.FromHours(2));
        public static TimeRangeViewModel Hours6 => new TimeRangeViewModel("Last 6 hours", TimeSpan.FromHours(6));
        public static TimeRangeViewModel Hours12 => new TimeRangeViewModel("Last 12 hours", TimeSpan.FromHours(12));
        public static TimeRangeViewModel Hours24 => new TimeRangeViewModel("Last 24 hours", TimeSpan.FromHours(24));
        public static TimeRangeViewModel Today => new TimeRangeViewModel("Today", todayRange);
        public static TimeRangeViewModel Yesterday => new TimeRangeViewModel("Yesterday", yesterdayRange);
        public static TimeRangeViewModel Week => new TimeRangeViewModel("Last 7 days", TimeSpan.FromDays(7));
        public static TimeRangeViewModel Month => new TimeRangeViewModel("Last 30 days", TimeSpan.FromDays(30));

        public static bool operator ==(TimeRangeViewModel left, TimeRangeViewModel right) => left.Equals(right);
        public static bool operator !=(TimeRangeViewModel left, TimeRangeViewModel right) => !left.Equals(right);

        /// <summary>
        /// Two entries are equal when their hash codes match. For example, two "Last 2 hours"
        /// instances are equal, while "Today" (one day minus a tick) and a one-day entry with the
        /// same name are not.
        /// </summary>
        public override bool Equals(object obj) => GetHashCode() == (obj as TimeRangeViewModel)?.GetHashCode();
        /// <summary>
        /// The hash is the name's hash plus 7 times the duration's hash.
        /// </summary>
        public override int GetHashCode() => Name.GetHashCode() + 7 * Duration.GetHashCode();
    }
}
