/*
 * Picks and builds the series provider for a cartesian chart, along with the generic series type
 * it will instantiate. The chart must expose both a metric (y) and an x coordinate. Histogram
 * charts are handled first, whatever the kind of their x column. Otherwise the x column's
 * properties choose between time, category and numeric providers, checked in that order.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;

using System.Linq;

namespace Telvonex.EventExplorer.Dashboard.ViewModels.SeriesProviders
{
    using Data;
    using Data.Charts;
    using Data.Transforms;
    using LiveChartsCore.SkiaSharpView;

    [Localizable(false)]
    class SeriesProviderFactory
    {
        public static ISeriesProvider GetSeriesProvider(CartesianChart chart, TimeInfo timeInfo, List<DataRow> rows)
        {
            // Both casts throw InvalidCastException if the chart lacks the metric or x-coordinate
            // interface.
            TransformedColumn y     = ((IHasMetric)chart).Metric;
            TransformedColumn x     = ((IHasXCoordinate)chart).X;
            Type              type  = GetSeriesType(chart);

            // Checked before the column kind, so a histogram never reaches the temporal or
            // categorical branches.
            if (chart.VisualizationType == VisualizationType.Histogram)
            {
                return new HistogramSeriesProvider(x, y, type, rows);
            }

            if ( x.Properties.IsTemporal )
            {
                TimeBinTransform binTransform = x.Transforms.OfType<TimeBinTransform>().FirstOrDefault();
                // Temporal x uses the total time range rather than the rows.
                return new DateTimeSeriesProvider(x, y, type, timeInfo.TimeRanges.Total);
            }
            else if (x.Properties.IsCategorical)
            {
                return new LabeledPointSeriesProvider(x, y, type, rows);
            }
            else if (x.Properties.IsNumeric)
            {
                return new CoordinateSeriesProvider(x, y, type);
            }
            else throw new ArgumentException("X column has to be numeric, temporal or categorical");
        }

        private static Type GetSeriesType(CartesianChart chart)
        {
            // Any chart implementing IHasGroups counts as stacked.
            bool stacked = chart is IHasGroups;

            switch ( chart.VisualizationType )
            {
                case VisualizationType.Bar:
                {
                    return stacked ? typeof(StackedRowSeries<>) : typeof(RowSeries<>);
                }
                case VisualizationType.Column:
                case VisualizationType.Histogram:
                {
                    return stacked ? typeof(StackedColumnSeries<>) : typeof(ColumnSeries<>);
                }
                case VisualizationType.Line:
                {
                    // Line charts use the same series type whether grouped or not.
                    return typeof(LineSeries<>);
                }
                case VisualizationType.Area:
                {
                    // An unstacked area falls back to LineSeries.
                    return stacked ? typeof(StackedAreaSeries<>) : typeof(LineSeries<>);
                }
                // Any other visualization type, such as one not listed above, is rejected here.
                default: throw new ArgumentException($"Can't create series for visualization type {chart.VisualizationType}");
            }
        }
    }
}
