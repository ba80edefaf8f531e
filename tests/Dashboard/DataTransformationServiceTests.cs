/*
 * Runs DataTransformationService over a TableProvider holding seven rows and checks the table it
 * returns for one chart per kind of pass: numeric bins, time bins, a two-step summary, a rolling
 * sum, and pre- and post-filters. Transform fixes the scope for every test at 10:00 to 12:00 UTC
 * with cameras A and B, so five rows count, with speeds human 3, car 12, human 4, car 17 and human
 * 6. Each test describes its columns as TransformedColumn chains, where a column built on another
 * column applies its transforms to that column's result. Output cells are read by each column's
 * Key.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Telvonex.EventExplorer.Dashboard;
using Telvonex.EventExplorer.Dashboard.Data;
using Telvonex.EventExplorer.Dashboard.Data.Charts;
using Telvonex.EventExplorer.Dashboard.Data.Filters;
using Telvonex.EventExplorer.Dashboard.Data.Transforms;
using Telvonex.EventExplorer.Dashboard.DataProviders;
using Telvonex.EventExplorer.Dashboard.DataSources;
using Telvonex.EventExplorer.Dashboard.Services;
using Telvonex.OptimizerCommon.Util.Data;
using Xunit;

namespace Telvonex.Tests.Dashboard
{
    /// <summary>
    /// One chart per kind of pass, computed from a small table: cameras A and B inside the time
    /// range, plus a row of camera C and a row after the range that the service must leave out.
    /// </summary>
    public class DataTransformationServiceTests
    {
        /// <summary>
        /// Start of the scope: every row time and expected bin below is an offset from 10:00 UTC.
        /// </summary>
        private static readonly DateTime T10 = new DateTime(2026, 1, 5, 10, 0, 0, DateTimeKind.Utc);
        private static readonly IDataSource CameraA = new DataSource(DataSourceTypeIds.Camera, "a", "Camera A");
        private static readonly IDataSource CameraB = new DataSource(DataSourceTypeIds.Camera, "b", "Camera B");
        private static readonly IDataSource CameraC = new DataSource(DataSourceTypeIds.Camera, "c", "Camera C");

        /// <summary>
        /// Grouping column with no transform, so rows are keyed by their object type as stored.
        /// </summary>
        private static readonly TransformedColumn Type = new TransformedColumn(TableProvider.TypeColumn);
        /// <summary>
        /// Counts the rows of each group through the provider's index column. It serves as a chart
        /// value and also as the first pass of the summary test.
        /// </summary>
        private static readonly TransformedColumn Count = new TransformedColumn(BaseDataProvider.IndexColumn,
            new List<ITransform> { new SummaryTransform(SummaryFunction.Count) });

        private static TableProvider CreateProvider()
        {
            var provider = new TableProvider();
            provider.Add(T10.AddMinutes(1), CameraA, "human", 3);
            provider.Add(T10.AddMinutes(2), CameraA, "car", 12);
            provider.Add(T10.AddMinutes(7), CameraB, "human", 4);
            provider.Add(T10.AddMinutes(8), CameraB, "car", 17);
            // 11:20 is still inside the two-hour scope, so this row counts in every chart.
            provider.Add(T10.AddMinutes(80), CameraA, "human", 6);
            // Camera C is not among the sources Transform passes, so this row is left out even
            // though its time is in range.
            provider.Add(T10.AddMinutes(9), CameraC, "human", 30);
            // 15:00 lies after the 12:00 end of the scope, so this row is left out.
            provider.Add(T10.AddHours(5), CameraA, "human", 40);
            return provider;
        }

        private static DataTable Transform(IFilteredDataProvider provider, ChartComponent chart, params IFilter[] filters)
        {
            var timeInfo = new TimeInfo(new TimeRangeCollection(T10, T10.AddHours(2)), false);
            // Filters are bound to the chart component, and only cameras A and B are given as
            // sources.
            return new DataTransformationService(provider)
                .GetTransformedData(new FilteredChartComponent(chart, filters), timeInfo, new List<IDataSource> { CameraA, CameraB });
        }

        /// <summary>
        /// ToDictionary throws on a repeated key, so this helper also requires one row per key.
        /// </summary>
        private static Dictionary<string, double> Values(DataTable table, TransformedColumn key, TransformedColumn value) =>
            table.Rows.Cast<DataRow>().ToDictionary(r => Convert.ToString(r[key.Key]), r => Convert.ToDouble(r[value.Key]));

        [Fact]
        public void NumericBinsCountSpeedsPerTypeInBinsOfFive()
        {
            // Bins of width 5 labelled by their middle: speeds 3 and 4 fall in 0 to 5 (2.5), 6 in
            // 5 to 10 (7.5), 12 in 10 to 15 (12.5) and 17 in 15 to 20 (17.5).
            var speedBin = new TransformedColumn(TableProvider.SpeedColumn, new List<ITransform> { new NumericBinTransform(5) });
            // Stacked by Type, so each bin yields one row per type present in it.
            var chart = new StackedCartesianChart(speedBin, Count, Type, VisualizationType.Histogram);

            var table = Transform(CreateProvider(), chart);

            var counts = table.Rows.Cast<DataRow>().ToDictionary(r => ((double)r[speedBin.Key], (string)r[Type.Key]), r => Convert.ToDouble(r[Count.Key]));
            // The human rows at speeds 3 and 4 share the 2.5 bin. The excluded speeds 30 and 40
            // would add bins of their own, so their absence shows the scope was applied.
            Assert.Equal(new Dictionary<(double, string), double> { [(2.5, "human")] = 2, [(7.5, "human")] = 1, [(12.5, "car")] = 1, [(17.5, "car")] = 1 }, counts);
        }

        [Fact]
        public void TimeBinsCountRowsPerFiveMinutes()
        {
            // Five-minute bins labelled by their middle: 10:01 and 10:02 fall in 10:00 to 10:05
            // (10:02:30), 10:07 and 10:08 in 10:05 to 10:10 (10:07:30), and 11:20 in 11:20 to
            // 11:25 (11:22:30, i.e. 82.5 minutes).
            var minutes5 = new TransformedColumn(BaseDataProvider.TimestampColumn, new List<ITransform> { new TimeBinTransform(TimeBin.Minutes5) });
            var chart = new CartesianChart(minutes5, Count, VisualizationType.Column);

            var table = Transform(CreateProvider(), chart);

            var counts = table.Rows.Cast<DataRow>().ToDictionary(r => (DateTime)r[minutes5.Key], r => Convert.ToDouble(r[Count.Key]));
            // The empty bins between 10:10 and 11:20 produce no rows at all.
            Assert.Equal(new Dictionary<DateTime, double>
            {
                [T10.AddMinutes(2.5)] = 2,
                [T10.AddMinutes(7.5)] = 2,
                [T10.AddMinutes(82.5)] = 1,
            }, counts);
        }

        [Fact]
        public void SummaryPassesGiveThePeakHourCount()
        {
            var hours = new TransformedColumn(BaseDataProvider.TimestampColumn, new List<ITransform> { new TimeBinTransform(TimeBin.Hour) });
            var maxCount = new TransformedColumn(Count, new List<ITransform> { new SummaryTransform(SummaryFunction.Max) });
            // The first pass groups by hour and counts: 10:00 to 11:00 holds four rows and 11:00
            // to 12:00 holds one. The chart's column then takes the maximum of those counts, 4.
            var countPerHour = new TransformPass(new[] { hours }, new[] { Count });
            var chart = new BigNumber(maxCount, transformPasses: new List<TransformPass> { countPerHour });

            var table = Transform(CreateProvider(), chart);

            Assert.Equal(4.0, Convert.ToDouble(Assert.Single(table.Rows.Cast<DataRow>())[maxCount.Key]));
        }

        [Fact]
        public void RollingSumRunsInTimeOrderWhateverTheRowOrder()
        {
            // Relative counts added newest first, as playback delivers them: +1 +1 -1 +1 in time
            // order give the running counts 1 2 1 2, so each five minutes ends at 2.
            var provider = new TableProvider();
            provider.Add(T10.AddMinutes(9), CameraA, "human", 0, +1);
            provider.Add(T10.AddMinutes(6), CameraA, "human", 0, -1);
            provider.Add(T10.AddMinutes(3), CameraA, "human", 0, +1);
            provider.Add(T10.AddMinutes(1), CameraA, "human", 0, +1);
            var minutes5 = new TransformedColumn(BaseDataProvider.TimestampColumn, new List<ITransform> { new TimeBinTransform(TimeBin.Minutes5) });
            // Cumulative sum of the delta column, run within each type group of the first pass.
            // The expected totals show that it follows time order, not the order in which the rows
            // were added.
            var running = new TransformedColumn(TableProvider.DeltaColumn, new ITransform[] { new RollingTransform(RollingFunction.CumulativeSum) });
            var last = new TransformedColumn(running, new List<ITransform> { new SummaryTransform(SummaryFunction.LastValue) });
            var total = new TransformedColumn(last, new List<ITransform> { new SummaryTransform(SummaryFunction.Sum) });
            var runningPerType = new TransformPass(new[] { Type }, new[] { running });
            // The second pass keeps the last running value per five-minute bin and type: 2 at
            // 10:03 for the first bin and 2 at 10:09 for the second. The chart then sums those
            // values over types, and with only human rows the sum stays 2.
            var lastPerBinAndType = new TransformPass(new[] { minutes5, Type }, new[] { last });
            // Passes run in list order, so the running sum exists before the per-bin last value
            // reads it.
            var chart = new StackedCartesianChart(minutes5, total, Type, VisualizationType.Line,
                transformPasses: new List<TransformPass> { runningPerType, lastPerBinAndType });

            var table = Transform(provider, chart);

            var counts = table.Rows.Cast<DataRow>().ToDictionary(r => (DateTime)r[minutes5.Key], r => Convert.ToDouble(r[total.Key]));
            Assert.Equal(new Dictionary<DateTime, double> { [T10.AddMinutes(2.5)] = 2, [T10.AddMinutes(7.5)] = 2 }, counts);
        }

        [Fact]
        public void PreFilterKeepsOnlyMatchingRowsInRangeAndSources()
        {
            // No grouping column, so the whole filtered scope is counted into one row.
            var chart = new BigNumber(Count);

            // Pre-filter on type: of the five in-scope rows, three are human (10:01 and 11:20 on
            // A, 10:07 on B). The camera C row and the 15:00 row are human too but fall outside
            // the scope.
            var table = Transform(CreateProvider(), chart, new EqualsFilter(TableProvider.TypeColumn, "human"));

            Assert.Equal(3.0, Convert.ToDouble(Assert.Single(table.Rows.Cast<DataRow>())[Count.Key]));
        }

        [Fact]
        public void PostFilterDropsSlicesAfterCounting()
        {
            // Pie of counts per type: human 3 and car 2 before any filtering.
            var chart = new PieChart(Type, Count);

            // Post filter on the Count column, applied after counting: 3 > 2 keeps human, while 2
            // > 2 fails and drops car.
            var table = Transform(CreateProvider(), chart, new NumericFilter(Count, NumericOperations.GreaterThan, 2, FilterType.Post));

            Assert.Equal(new Dictionary<string, double> { ["human"] = 3 }, Values(table, Type, Count));
        }
    }
}
