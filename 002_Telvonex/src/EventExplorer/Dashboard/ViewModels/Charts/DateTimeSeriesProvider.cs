/*
 * Builds the x and y axes and a chart series for rows keyed by a DateTime column, grouped by a
 * TimeBinTransform. The constructor first computes one timestamp per bin, at the bin's midpoint,
 * across the time range, or across a single period when the bins are periodic. GetSeries places
 * each row's value on its matching timestamp and fills bins with no row with null points, so they
 * show as gaps. GetXAxis picks the label format and tick step from the bin size and the full span.
 * GetYAxis sets only the lower limit.
 */
using Telvonex.EventExplorer.Dashboard.Data.Transforms;
using Telvonex.EventExplorer.Dashboard.UI.Util;
using Telvonex.OptimizerCommon.Util.Data;
using LiveChartsCore;
using LiveChartsCore.Defaults;
using LiveChartsCore.SkiaSharpView;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace Telvonex.EventExplorer.Dashboard.ViewModels.Charts
{
    using Axis = LiveChartsCore.SkiaSharpView.Axis;

    internal class DateTimeSeriesProvider : ISeriesProvider
    {
        private string seriesKey;
        private string axisKey;
        private Type seriesType;
        private bool origoZero;

        private TimeBinTransform timeBinTransform;
        private TimeRange timeRange;

        private List<DateTime> timestamps;

        public DateTimeSeriesProvider(string seriesKey, string axisKey, Type seriesType, bool origoZero, TimeBinTransform timeBinTransform, TimeRange timeRange)
        {
            this.seriesKey = seriesKey;
            this.axisKey = axisKey;
            this.seriesType = seriesType;
            this.origoZero = origoZero;

            this.timeBinTransform = timeBinTransform;
            this.timeRange = timeRange;

            timestamps = GetAvailableTimestamps();
        }

        /// <summary>
        /// Periodic bins count ticks from the start of the period, so they run from 0 to the
        /// period's length. Other bins use the absolute ticks of the range.
        /// </summary>
        private long StartTick => timeBinTransform.IsPeriodic ? 0 : (long)Math.Floor((double)timeRange.From.Ticks);
        private long EndTick => timeBinTransform.IsPeriodic ? (long)timeBinTransform.BinSize.PeriodicRange.Ticks : timeRange.To.Ticks;

        public Axis GetXAxis(IEnumerable<DataRow> rows)
        {
            var bin = timeBinTransform.BinSize;

            string timeFormat = string.Empty;
            TimeSpan fullRange = TimeSpan.Zero;
            if (timeBinTransform.IsPeriodic)
            {
                // Periodic labels show only the position within the period, such as the hour of
                // the day or the weekday, because these ticks are not real dates.
                timeFormat = bin == TimeBin.Minute ? "mm" :
                    bin == TimeBin.Hour ? "HH:00" :
                    bin == TimeBin.Day ? "dd" :
                    bin == TimeBin.DayOfWeek ? "ddd" : "MM";
                fullRange = bin.PeriodicRange;
            }
            else
            {
                timeFormat = bin == TimeBin.Minute ? "yy-MM-dd\r\nHH:mm" :
                    bin == TimeBin.Hour ? "yy-MM-dd\r\nHH:00" : "MM-dd";
                fullRange = timeRange.Duration;
            }

            // Tick values are shown in local time, while the bin timestamps keep the Kind of the
            // range start. Periodic ticks count from the period's start, so they are shown as they
            // are.
            var xAxis = new DateTimeAxis(bin.Span, t => (timeBinTransform.IsPeriodic ? t : t.ToLocalTime()).ToString(timeFormat))
            {
                MinLimit = StartTick,
                MaxLimit = EndTick,
                ShowSeparatorLines = false,
            };

            // Takes the largest step whose Range still fits within the full span. If the span is
            // shorter than every entry, x is null and the axis keeps its default step and tick
            // paints.
            var x = DateTimeStepInfo.All.OrderByDescending(d => d.Range).FirstOrDefault(d => d.Range <= fullRange);
            ChartTheme theme = DashboardThemeHandler.Instance.CurrentChartTheme;
            if (x != null)
            {
                xAxis.MinStep = x.TickStep.Ticks;
                xAxis.ForceStepToMin = true;
                xAxis.SubseparatorsCount = x.SubTickCount;
                xAxis.TicksPaint = theme.AxisTickColor.ToSolidPaint();
                xAxis.SubticksPaint = theme.AxisSubTickColor.ToSolidPaint();
            }

            return xAxis;
        }

        public Axis GetYAxis(IEnumerable<DataRow> rows)
        {
            var values = rows.Select(row => row.Field<double>(seriesKey));

            return new Axis
            {
                MinLimit = origoZero ? 0 : (values.Any() ? values.Min() : (double?)null),
                ShowSeparatorLines = true
            };
        }

        public ISeries GetSeries(IEnumerable<DataRow> rows)
        {
            rows = rows.OrderBy(row => row[axisKey]);

            // seriesType must have a public parameterless constructor and must produce an ISeries.
            var series = seriesType.GetConstructor(Type.EmptyTypes).Invoke(null) as ISeries;
            // Each timestamp in the axis column may appear only once, because ToDictionary rejects
            // duplicate keys. A value is matched only when its timestamp equals a bin midpoint
            // exactly.
            var values = rows.ToDictionary(row => row.Field<DateTime>(axisKey), row => row.Field<double>(seriesKey));

            // With no rows, Values is left unset, so the series has no points at all rather than a
            // row of nulls.
            if (values.Any())
                series.Values = timestamps.Select(t => values.ContainsKey(t) ? new DateTimePoint(t, values[t]) : new DateTimePoint(t, null)).ToList();

            return series;
        }

        private List<DateTime> GetAvailableTimestamps()
        {
            var binTicks = timeBinTransform.BinSize.Span.Ticks;
            // Example with one-hour bins, a start at 10:20 and an end at 12:00: the start index is
            // the bin for 10:00, and the end index is the bin for 12:00. The inclusive loop then
            // yields 10:30, 11:30 and 12:30, so the last midpoint can fall past EndTick.
            var startIntervalIdx = (long)Math.Floor((double)StartTick / binTicks);
            var endIntervalIdx = (long)Math.Ceiling((double)EndTick / binTicks);

            var ts = new List<DateTime>();
            for (long i = startIntervalIdx; i <= endIntervalIdx; i++)
            {
                double curTick = (i + 0.5) * binTicks;
                // Each timestamp takes the Kind of the range start, so it can match the row
                // timestamps by value.
                ts.Add(new DateTime((long)curTick, timeRange.From.Kind));
            }

            return ts;
        }
    }
}
