/*
 * Offers the preset time windows a dashboard user can pick. Each preset either holds a fixed
 * duration counted back from now, or a function that computes calendar-based bounds. TimeRange is
 * recomputed on every read, so a stored preset keeps rolling forward with the clock. Presets
 * compare and hash by display name only, which lets fresh instances from All match previously
 * selected ones.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Telvonex.EventExplorer.Dashboard.Data;
using Telvonex.OptimizerCommon.Util.Data;
using VideoOS.Platform;

namespace Telvonex.EventExplorer.Dashboard.ViewModels.Time
{
    class TimeRangeViewModel
    {
        /// <summary>
        /// Leaves duration null, so TimeRange falls through to calling this function on each read.
        /// </summary>
        public TimeRangeViewModel(TimeRangeKind kind, string name, Func<TimeRange> timeRangeFunc)
        {
            Kind = kind;
            Name = name;
            this.timeRangeFunc = timeRangeFunc;
        }

        /// <summary>
        /// Sets duration, so TimeRange uses the rolling window instead of a function.
        /// </summary>
        public TimeRangeViewModel(TimeRangeKind kind, string name, TimeSpan duration)
        {
            Kind = kind;
            Name = name;
            this.duration = duration;
        }

        /// <summary>
        /// Builds a new list on every access. Yesterday runs from local midnight one day ago,
        /// expressed in UTC, up to one tick before today's local midnight, so it never overlaps
        /// Today.
        /// </summary>
        public static List<TimeRangeViewModel> All =>
            new List<TimeRangeViewModel>
            {
                new TimeRangeViewModel(TimeRangeKind.Hours2, "Last 2 hours", TimeSpan.FromHours(2)),
                new TimeRangeViewModel(TimeRangeKind.Hours6, "Last 6 hours", TimeSpan.FromHours(6)),
                new TimeRangeViewModel(TimeRangeKind.Hours12, "Last 12 hours", TimeSpan.FromHours(12)),
                new TimeRangeViewModel(TimeRangeKind.Hours24, "Last 24 hours", TimeSpan.FromHours(24)),
                new TimeRangeViewModel(TimeRangeKind.Today, "Today", () =>
                    new TimeRange(DateTime.Today.ToUniversalTime(), DateTime.UtcNow)),
                new TimeRangeViewModel(TimeRangeKind.Yesterday, "Yesterday", () =>
                    new TimeRange(DateTime.Today.ToUniversalTime() - TimeSpan.FromDays(1), DateTime.Today.ToUniversalTime() - TimeSpan.FromTicks(1))),
                new TimeRangeViewModel(TimeRangeKind.Week, "Last 7 days", TimeSpan.FromDays(7)),
                new TimeRangeViewModel(TimeRangeKind.Month, "Last 30 days", TimeSpan.FromDays(30))
            };

        /// <summary>
        /// In offline Smart Client mode the default is the 30-day window; otherwise it is Today.
        /// First cannot fail because All contains both kinds.
        /// </summary>
        public static TimeRangeViewModel Default => EnvironmentManager.Instance.SmartClientInOfflineMode ?
            All.First(t => t.Kind == TimeRangeKind.Month) :
            All.First(t => t.Kind == TimeRangeKind.Today);

        public TimeRangeKind Kind { get; private set; }

        public string Name { get; }

        /// <summary>
        /// For example, the 2-hour preset read at 14:00 UTC yields 12:00 to 14:00. Reading it again
        /// later shifts both ends.
        /// </summary>
        public TimeRange TimeRange => duration.HasValue
                                          ? new TimeRange(DateTime.UtcNow.Subtract(duration.Value), DateTime.UtcNow)
                                          : timeRangeFunc();

        public TimeSpan StepSize { get; }

        private readonly TimeSpan? duration;
        private readonly Func<TimeRange> timeRangeFunc;

        public static bool operator ==(TimeRangeViewModel left, TimeRangeViewModel right)
        {
            // Two nulls are equal, and a null on only one side is unequal; otherwise the
            // comparison defers to the name-based Equals.
            return left is null ? right is null : left.Equals(right);
        }

        public static bool operator !=(TimeRangeViewModel left, TimeRangeViewModel right)
        {
            return !(left == right);
        }

        public override bool Equals(object obj)
        {
            // Kind is ignored, so two presets with the same Name but different kinds count as
            // equal.
            return Name == (obj as TimeRangeViewModel)?.Name;
        }

        public override int GetHashCode()
        {
            // Hashes Name to stay consistent with Equals.
            return Name.GetHashCode();
        }
    }
}
