/*
 * Chooses tick spacing, minor tick count and label format for a date-time chart axis from a table
 * of six range definitions. One constructor matches a range by its duration. The other matches a
 * time bin by its period kind and builds a range of that definition's length, starting at the
 * bin's offset from now. Both fall back to the last, month-sized entry. The properties expose the
 * range bounds as local-time ticks along with the chosen definition's steps and format.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Resources;
using Telvonex.EventExplorer.Dashboard.Data;
using Telvonex.EventExplorer.Dashboard.Data.Transforms;
using Telvonex.OptimizerCommon.Util;
using Telvonex.OptimizerCommon.Util.Data;

namespace Telvonex.EventExplorer.Dashboard.ViewModels.Time
{
    internal class DateTimeAxisInfo
    {
        [Localizable(false)]
        private static readonly string HourFormat = "HH:mm";

        [Localizable(false)]
        private static readonly string DayFormat = "yy-MM-dd";

        /// <summary>
        /// Each entry gives kind, covered range, major tick step, minor tick step and label format,
        /// in ascending range order because the first match wins.
        /// </summary>
        private readonly IList<TimeRangeDefinition> definitions = new List<TimeRangeDefinition>
        {
            new(TimeRangeKind.Hours2, TimeSpan.FromHours(2), TimeSpan.FromMinutes(30), TimeSpan.FromMinutes(10),
                HourFormat),
            new(TimeRangeKind.Hours6, TimeSpan.FromHours(6), TimeSpan.FromHours(1), TimeSpan.FromMinutes(30),
                HourFormat),
            new(TimeRangeKind.Hours12, TimeSpan.FromHours(12), TimeSpan.FromHours(2), TimeSpan.FromMinutes(30),
                HourFormat),
            new(TimeRangeKind.Hours24, TimeSpan.FromHours(24), TimeSpan.FromHours(6), TimeSpan.FromHours(1),
                HourFormat),
            new(TimeRangeKind.Week, TimeSpan.FromDays(7), TimeSpan.FromDays(1), TimeSpan.FromHours(6), DayFormat),
            new(TimeRangeKind.Month, TimeSpan.FromDays(30), TimeSpan.FromDays(7), TimeSpan.FromDays(1), DayFormat),
        };

        private TimeRangeDefinition definition;

        public DateTimeAxisInfo(TimeRange timeRange)
        {
            TimeRange = timeRange;
            // A 5-hour duration fails Hours2 (2 h) and takes Hours6; a 40-day duration matches
            // nothing and falls back to Month.
            definition = definitions.FirstOrDefault(d => timeRange.Duration.Ticks <= d.Range.Ticks) ??
                         definitions.Last(); // Default to month.
        }

        public DateTimeAxisInfo(TimeBin timeBin)
        {
            definition = definitions.FirstOrDefault(d => d.Kind == timeBin.PeriodKind) ??
                         definitions.Last(); // Default to month.
            DateTime beginning = timeBin.GetOffset(DateTime.Now);
            // Subtracting one tick keeps the end inside the period; an Hours24 range starting at
            // 00:00 ends at 23:59:59.9999999.
            TimeRange = new TimeRange(beginning, beginning.AddTicks(definition.Range.Ticks - 1));
        }

        public TimeRange TimeRange { get; }

        public DateTimeKind Kind => TimeRange.From.Kind;

        /// <summary>
        /// Bounds are converted to local time before taking ticks, so the axis positions match
        /// local clock times; double suits a numeric axis.
        /// </summary>
        public double StartTick => TimeRange.From.ToLocalTime().Ticks;

        public double EndTick => TimeRange.To.ToLocalTime().Ticks;

        public TimeSpan TickStep => definition.TickStep;

        /// <summary>
        /// The tick quotient is an integer division, and one is subtracted to count only the minor
        /// ticks between major ticks. Week gives 1 day / 6 h = 4, so 3 minor ticks; Hours6 gives 60
        /// / 30 = 2, so 1.
        /// </summary>
        public int SubTickCount => (int) Math.Round((double) (definition.TickStep.Ticks / definition.SubTickStep.Ticks)) -
                                   1;

        public string DateFormat => definition.DateFormat;
    }
}
