/*
 * Turns a chart definition into an ISeriesProvider for LiveChartsCore. GetSeriesProvider reads the
 * chart's metric and X column, picks a series type from the chart class and from whether X holds
 * DateTime values, and passes the column keys to DoubleSeriesProvider or DateTimeSeriesProvider.
 * Only the DateTime path receives the time bin and time range.
 */
using System;
using System.Linq;
using Telvonex.EventExplorer.Dashboard.Data;
using Telvonex.EventExplorer.Dashboard.Data.Charts;
using Telvonex.EventExplorer.Dashboard.Data.Transforms;
using Telvonex.OptimizerCommon.Util.Data;
using LiveChartsCore;
using LiveChartsCore.Defaults;
using LiveChartsCore.SkiaSharpView;

namespace Telvonex.EventExplorer.Dashboard.ViewModels.Charts
{
    internal class SeriesProviderFactory
    {
        public static ISeriesProvider GetSeriesProvider(Chart chart, TimeRange timeRange)
        {
            // The chart must implement both IHasMetric and IHasXCoordinate; otherwise the as cast
            // yields null and the member access throws.
            TransformedColumn metric = (chart as IHasMetric).Metric;
            TransformedColumn xAxis = (chart as IHasXCoordinate).X;
            
            // A Count summary in the metric's transforms sets rowChart just as ColumnChart or
            // BarChart does; for example a StackedBarChart with a Count metric gets true.
            bool countXDimension = metric.Transforms.Any(t => t is SummaryTransform s && s.Function == SummaryFunction.Count);
            bool rowChart = chart is ColumnChart || chart is BarChart || countXDimension;

            bool dateTimeSeries = xAxis.Column.Type == typeof(DateTime);
            Type seriesType = GetSeriesType(chart, dateTimeSeries);
            // Null when X has no TimeBinTransform; if there are several, the first one is used.
            var binTransform = xAxis.Transforms.OfType<TimeBinTransform>().FirstOrDefault();

            if (!dateTimeSeries)
            {
                return new DoubleSeriesProvider(metric.Key, xAxis.Key, seriesType, rowChart);
            }

            return new DateTimeSeriesProvider(metric.Key, xAxis.Key, seriesType, rowChart, binTransform, timeRange);
        }

        private static Type GetSeriesType(
            Chart chart,
            bool dateTimeSeries)
        {
            // Checks run in order and the first matching chart class wins; each maps to a series
            // with ObservableValue points for numeric X and DateTimePoint for DateTime X.
            if (chart is StackedAreaChart)
            {
                if (!dateTimeSeries)
                {
                    return typeof(StackedAreaSeries<ObservableValue>);
                }

                return typeof(StackedAreaSeries<DateTimePoint>);
            }

            if (chart is LineChart)
            {
                if (!dateTimeSeries)
                {
                    return typeof(LineSeries<ObservableValue>);
                }

                return typeof(LineSeries<DateTimePoint>);
            }
            
            // Stacked bar charts map to the horizontal StackedRowSeries.
            if (chart is StackedBarChart)
            {
                
                if (!dateTimeSeries)
                {
                    return typeof(StackedRowSeries<ObservableValue>);
                }

                return typeof(StackedRowSeries<DateTimePoint>);
            }

            if (chart is StackedColumnChart)
            {
                if (!dateTimeSeries)
                {
                    return typeof(StackedColumnSeries<ObservableValue>);
                }

                return typeof(StackedColumnSeries<DateTimePoint>);
            }

            if (chart is BarChart)
            {

                if (!dateTimeSeries)
                {
                    return typeof(RowSeries<ObservableValue>);
                }

                return typeof(RowSeries<DateTimePoint>);
            }

            if (chart is ColumnChart)
            {
                if (!dateTimeSeries)
                {
                    return typeof(ColumnSeries<ObservableValue>);
                }

                return typeof(ColumnSeries<DateTimePoint>);
            }

            // Chart classes matching none of the checks above end here.
            throw new ArgumentException($"Can't create series for chart type {chart?.GetType()}");
        }
    }
}
