/*
 * Defines the selectable dashboard time ranges and turns a selection into a TimeInfo. Each entry
 * takes one of three shapes: a fixed range (None, Absolute and custom entries), a rolling duration
 * that ends now, or a function that computes calendar bounds. GenerateTimeInfo works out the range
 * at call time, so rolling and calendar ranges follow the clock. The global and chart option lists
 * are filtered views of the same catalogue.
 */
using Telvonex.EventExplorer.Dashboard.Data;
using Telvonex.EventExplorer.Dashboard.Services;
using static Telvonex.OptimizerCommon.Definitions;
using Telvonex.OptimizerCommon.Util.Data;
using Telvonex.EventExplorer.Properties;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using VideoOS.Platform;

namespace Telvonex.EventExplorer.Dashboard.ViewModels.Time
{
    internal class TimeInfoViewModel
    {
        /// <summary>
        /// A new list with new instances is built on every access, so callers must compare entries
        /// with the value equality below. Today and Yesterday end one tick before midnight, and
        /// both ends are converted from local time to UTC.
        /// </summary>
        public static List<TimeInfoViewModel> All => new List<TimeInfoViewModel>
        {
            new TimeInfoViewModel(TimeRangeKind.None, Resources.DashboardTimeRangeSelect, TimeRange.Empty),
            new TimeInfoViewModel(TimeRangeKind.Hours1, Resources.DashboardTimeRangeHours1, TimeSpan.FromHours(1)),
            new TimeInfoViewModel(TimeRangeKind.Hours2, Resources.DashboardTimeRangeHours2, TimeSpan.FromHours(2)),
            new TimeInfoViewModel(TimeRangeKind.Hours6, Resources.DashboardTimeRangeHours6, TimeSpan.FromHours(6)),
            new TimeInfoViewModel(TimeRangeKind.Hours12, Resources.DashboardTimeRangeHours12, TimeSpan.FromHours(12)),
            new TimeInfoViewModel(TimeRangeKind.Hours24, Resources.DashboardTimeRangeHours24, TimeSpan.FromHours(24)),
            new TimeInfoViewModel(TimeRangeKind.Today, Resources.DashboardTimeRangeToday, () => new TimeRange(DateTime.Today.ToUniversalTime(), (DateTime.Today.AddDays(1).AddTicks(-1)).ToUniversalTime()), true),
            new TimeInfoViewModel(TimeRangeKind.Yesterday, Resources.DashboardTimeRangeYesterday, () =>
            new TimeRange(DateTime.Today.AddDays(-1).ToUniversalTime(), (DateTime.Today.AddTicks(-1)).ToUniversalTime()), false),
            new TimeInfoViewModel(TimeRangeKind.Week, Resources.DashboardTimeRangeDays7, TimeSpan.FromDays(7)),
            new TimeInfoViewModel(TimeRangeKind.ThisWeek, string.Format(Resources.DashboardTimeRangeThisWeek, GetWeekDefinitionString()), () => GetWeekTimeRange(), true),
            new TimeInfoViewModel(TimeRangeKind.LastWeek, string.Format(Resources.DashboardTimeRangeLastWeek, GetWeekDefinitionString()), () => GetWeekTimeRange(-1), false),
            new TimeInfoViewModel(TimeRangeKind.Month, Resources.DashboardTimeRangeDays30, TimeSpan.FromDays(30)),
            new TimeInfoViewModel(TimeRangeKind.Absolute, Resources.DashboardTimeRangeAbsolute, TimeRange.Empty)
        };

        /// <summary>
        /// In offline mode the default is the 30-day entry; otherwise it is Today.
        /// </summary>
        public static TimeInfoViewModel Default => EnvironmentManager.Instance.SmartClientInOfflineMode ? All.First(t => t.Kind == TimeRangeKind.Month) : All.First(t => t.Kind == TimeRangeKind.Today);
        /// <summary>
        /// The global list leaves out None and Absolute, which only the chart list offers.
        /// </summary>
        private static readonly IList<TimeRangeKind> KindsGlobalOptions = new List<TimeRangeKind>
        {
            TimeRangeKind.Hours1,
            TimeRangeKind.Hours2,
            TimeRangeKind.Hours6,
            TimeRangeKind.Hours12,
            TimeRangeKind.Hours24,
            TimeRangeKind.Today,
            TimeRangeKind.Yesterday,
            TimeRangeKind.Week,
            TimeRangeKind.ThisWeek,
            TimeRangeKind.LastWeek,
            TimeRangeKind.Month
        };

        private static readonly IList<TimeRangeKind> KindsChartOptions = new List<TimeRangeKind>
        {
            TimeRangeKind.None,
            TimeRangeKind.Hours1,
            TimeRangeKind.Hours2,
            TimeRangeKind.Hours6,
            TimeRangeKind.Hours12,
            TimeRangeKind.Hours24,
            TimeRangeKind.Today,
            TimeRangeKind.Yesterday,
            TimeRangeKind.Week,
            TimeRangeKind.ThisWeek,
            TimeRangeKind.LastWeek,
            TimeRangeKind.Month,
            TimeRangeKind.Absolute
        };

        public static List<TimeInfoViewModel> GlobalOptions => All.Where(t => KindsGlobalOptions.Contains(t.Kind)).ToList();
        public static List<TimeInfoViewModel> ChartOptions => All.Where(t => KindsChartOptions.Contains(t.Kind)).ToList();

        public TimeRangeKind Kind { get; private set; }
        public string Name { get; }
        /// <summary>
        /// True for rolling durations and for Today and ThisWeek, whose ranges contain the current
        /// moment. False for fixed ranges, Yesterday and LastWeek.
        /// </summary>
        public bool IsLiveCompatible => includesNow;
        public TimeSpan StepSize { get; }

        private readonly TimeSpan? duration;
        private readonly Func<TimeRange> timeRangeFunc;
        private readonly bool includesNow;

        /// <summary>
        /// Set only by the fixed-range constructor and left Empty for other kinds. It only tells
        /// custom Absolute entries apart in equality.
        /// </summary>
        private TimeRange absoluteTimeRange = TimeRange.Empty;

        private TimeInfoViewModel(TimeRangeKind kind, string name, TimeRange timeRange)
        {
            Kind = kind;
            Name = name;
            absoluteTimeRange = timeRange;
            includesNow = false;
        }

        private TimeInfoViewModel(TimeRangeKind kind, string name, Func<TimeRange> timeRangeFunc, bool includesNow)
        {
            Kind = kind;
            Name = name;
            this.timeRangeFunc = timeRangeFunc;
            this.includesNow = includesNow;
        }

        private TimeInfoViewModel(TimeRangeKind kind, string name, TimeSpan duration)
        {
            Kind = kind;
            Name = name;
            this.duration = duration;
            includesNow = true;
        }

        /// <summary>
        /// Wraps a caller's range as an Absolute entry; a null, empty or whitespace name throws
        /// ArgumentException.
        /// </summary>
        public static TimeInfoViewModel CreateCustom(TimeRange timeRange, string name)
        {
            if (string.IsNullOrWhiteSpace(name))
            {
                throw new ArgumentException(@"Name cannot be empty", nameof(name));
            }

            return new TimeInfoViewModel(TimeRangeKind.Absolute, name, timeRange);
        }

        public static bool operator ==(TimeInfoViewModel left, TimeInfoViewModel right)
        {
            // Two nulls compare equal and a single null compares unequal; otherwise the Equals
            // override decides.
            return EqualityComparer<TimeInfoViewModel>.Default.Equals(left, right);
        }

        public static bool operator !=(TimeInfoViewModel left, TimeInfoViewModel right)
        {
            return !(left == right);
        }

        public TimeInfo GenerateTimeInfo()
        {
            // None and Absolute yield TimeInfo.Empty, even when a custom Absolute entry holds a
            // range.
            if (Kind == TimeRangeKind.None || Kind == TimeRangeKind.Absolute)
            {
                return TimeInfo.Empty;
            }

            TimeRange timeRange;
            if (duration != null)
            {
                // The range is recomputed on each call: for the 6-hour entry at 14:00 UTC it runs
                // from 08:00 to 14:00 UTC.
                timeRange = new TimeRange(DateTime.UtcNow.Subtract(duration.Value), DateTime.UtcNow);
            }
            else
            {
                timeRange = timeRangeFunc();
            }

            return new TimeInfo(new TimeRangeCollection(timeRange), includesNow);
        }

        public override bool Equals(object obj)
        {
            // Compares kind and fixed range. A null obj, or one that is not a TimeInfoViewModel,
            // gives false, because the null kind never equals Kind.
            return Kind == (obj as TimeInfoViewModel)?.Kind && this.absoluteTimeRange.Equals((obj as TimeInfoViewModel).absoluteTimeRange);
        }

        public override int GetHashCode()
        {
            // Hashes the same two fields that Equals compares.
            return (Kind, this.absoluteTimeRange).GetHashCode();
        }

        private static TimeRange GetWeekTimeRange(int offsetWeeks = 0)
        {
            var firstDayOfWeek = CultureInfo.CurrentUICulture.DateTimeFormat.FirstDayOfWeek;
            var today = DateTime.Today;

            // Counts the days since the culture's first weekday, from 0 to 6, and adding 7 keeps
            // the modulo non-negative. With Monday first and today a Sunday, (0 - 1 + 7) % 7 = 6,
            // so the week began six days ago.
            var weekdayDiff = -((today.DayOfWeek - firstDayOfWeek + 7) % 7);
            // An offsetWeeks of -1 moves to the previous week.
            var firstDayOfTheWeek = today.AddDays(weekdayDiff).AddDays(offsetWeeks * 7);
            // The range ends one tick before the next week begins, and both ends are converted
            // from local time to UTC.
            var lastDayOfTheWeek = firstDayOfTheWeek.AddDays(7).AddTicks(-1);
            return new TimeRange(firstDayOfTheWeek.ToUniversalTime(), lastDayOfTheWeek.ToUniversalTime());
        }

        private static string GetWeekDefinitionString()
        {
            // Some cultures excludes the firstday/lastday in abbreviateddaynames (english): Mon/??/Sun, so whe need to
            // use another approach to enforce that theyre included (C#/InvariantCulture: Mon/Tue/Wed/Thu/Fri/Sat/Sun)
            var currentFormat = SupportedLanguageCodes.Contains(CultureInfo.CurrentUICulture.TwoLetterISOLanguageName) ? CultureInfo.CurrentUICulture.DateTimeFormat : CultureInfo.InvariantCulture.DateTimeFormat;

            var firstDayOfWeek = CultureInfo.CurrentUICulture.DateTimeFormat.FirstDayOfWeek;
            // The last day is the one before the first day, wrapping around: Monday (1) gives (1 +
            // 6) % 7 = 0, which is Sunday.
            var lastDayOfWeek = (DayOfWeek)(((int)firstDayOfWeek + 6) % 7);

            // Gives a label such as Mon-Sun, used in the ThisWeek and LastWeek names.
            return string.Format(@"{0}-{1}", currentFormat.GetAbbreviatedDayName(firstDayOfWeek), currentFormat.GetAbbreviatedDayName(lastDayOfWeek));
        }
    }
}
