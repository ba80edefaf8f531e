/*
 * Builds LiveCharts axes and a series that plot one value column against a time-binned date
 * column. The constructor fixes the axis layout from the bin size for periodic columns, or from
 * the given time range otherwise. It then precomputes the center of every bin the axis spans.
 * GetSeries lines each row up against those centers.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Telvonex.EventExplorer.Dashboard.Data;
using Telvonex.EventExplorer.Dashboard.Data.Transforms;
using Telvonex.EventExplorer.Dashboard.UI.Util;
using Telvonex.EventExplorer.Dashboard.ViewModels.Time;
using Telvonex.OptimizerCommon.Util.Data;
using LiveChartsCore;
using LiveChartsCore.Defaults;
using LiveChartsCore.Drawing;
using LiveChartsCore.SkiaSharpView;
using LiveChartsCore.SkiaSharpView.Drawing;

namespace Telvonex.EventExplorer.Dashboard.ViewModels.SeriesProviders
{
    internal class DateTimeSeriesProvider : ISeriesProvider
    {
        private TransformedColumn y;
        private TransformedColumn x;
        private Type seriesType;
        private TimeBinTransform timeBinTransform;
        private List<DateTime> timestamps;
        private DateTimeAxisInfo axisInfo;
        /// <summary>
        /// x must carry at least one TimeBinTransform, because Last() throws otherwise, and the
        /// last one sets the bin size. seriesType must be an open generic series type with one
        /// parameter and a parameterless constructor.
        /// </summary>
        public DateTimeSeriesProvider(TransformedColumn x, TransformedColumn y, Type seriesType, TimeRange timeRange)
        {
            this.x = x;
            this.y = y;
            this.seriesType = seriesType.MakeGenericType(typeof(DateTimePoint));
            timeBinTransform = x.Transforms.OfType<TimeBinTransform>().Last();

            if (x.Properties.IsPeriodic)
            {
                axisInfo = new DateTimeAxisInfo(timeBinTransform.BinSize);
            }
            else
            {
                axisInfo = new DateTimeAxisInfo(timeRange);
            }

            // Must run after axisInfo is set, because the bin list is derived from its start and
            // end ticks.
            timestamps = GetAvailableTimestamps();
        }

        public LiveChartsCore.SkiaSharpView.Axis GetXAxis()
        {
            var xAxis = new DateTimeAxis(TimeSpan.FromMinutes(1), t => t.ToString(axisInfo.DateFormat))
            {
                MinLimit = axisInfo.StartTick,
                MaxLimit = axisInfo.EndTick,
                ShowSeparatorLines = false,
            };
            var theme = DashboardThemeHandler.Instance.CurrentChartTheme;
            xAxis.MinStep = axisInfo.TickStep.Ticks;
            // With ForceStepToMin set, the axis steps by the TickStep from axisInfo.
            xAxis.ForceStepToMin = true;
            xAxis.SubseparatorsCount = axisInfo.SubTickCount;

            xAxis.TicksPaint = theme.AxisTickColor.ToSolidPaint();
            xAxis.SubticksPaint = theme.AxisSubTickColor.ToSolidPaint();

            return xAxis;
        }

        public LiveChartsCore.SkiaSharpView.Axis GetYAxis()
        {
            // A positive-only column pins the lower limit at 0; null leaves it unset.
            return new LiveChartsCore.SkiaSharpView.Axis
            {
                MinLimit = y.Properties.IsPositive ? 0 : (double?)null,
                ShowSeparatorLines = true
            };
        }

        public ISeries GetSeries(IEnumerable<DataRow> rows)
        {
            rows = rows.OrderBy(row => row[x.Key]);

            var series = seriesType.GetConstructor(Type.EmptyTypes).Invoke(null) as ISeries;
            // Keys are the row times converted to local time, and a row is plotted only if its key
            // equals a bin center exactly. Two rows with the same time make ToDictionary throw.
            var values = rows.ToDictionary(row => row.Field<DateTime>(x.Key).ToLocalTime(), row => row.Field<double>(y.Key));
            // With no rows, Values stays unset on the new series.
            if (values.Any())
            {
                series.Values = timestamps.Select(t =>
                {
                    if (values.ContainsKey(t))
                    {
                        return new DateTimePoint(t, values[t]);
                    }
                    // A bin without a row is dropped for state columns and for columns without a
                    // true zero, which leaves a gap; other columns get a 0 point.
                    if (y.Properties.IsState)
                    {
                        return null;
                    }

                    if (!y.Properties.HasTrueZero)
                    {
                        return null;
                    }
                    return new DateTimePoint(t, 0);

                }).Where(t => t != null).ToList();
            }

            return series;
        }

        private List<DateTime> GetAvailableTimestamps()
        {
            var binsize = timeBinTransform.BinSize.Span.Ticks;

            // Bin indices are kept as long so that very small bins over tick-based dates
            // stay in range.
            var first = (long)Math.Floor(axisInfo.StartTick / binsize);
            // With one-hour bins, a start of 10:20 and an end of 12:10 floor and ceil to the 10:00
            // and 13:00 bins, so the loop yields 10:30, 11:30, 12:30 and 13:30.
            var last = (long)Math.Ceiling(axisInfo.EndTick / binsize);

            var timestamps = new List<DateTime>();
            for (var i = first; i <= last; i++)
            {
                // Each timestamp sits at the middle of its bin, in the DateTimeKind from axisInfo.
                var tick = (i + 0.5) * binsize;
                timestamps.Add(new DateTime((long)tick, axisInfo.Kind));
            }

            return timestamps;
        }
    }
}
