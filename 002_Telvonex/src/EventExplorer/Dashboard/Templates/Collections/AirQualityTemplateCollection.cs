/*
 * Builds the air quality dashboard charts: a line chart of 5-minute average metric values split by
 * source, and a big number showing the largest of the latest metric values. Its summary columns
 * are static fields over the provider's metric value column, one layered on another. Both
 * templates share admin notes, tags and one filter option per known metric type.
 */
using Telvonex.EventExplorer.Dashboard.Data;
using System.Collections.Generic;
using System.Linq;

namespace Telvonex.EventExplorer.Dashboard.Templates.Collections
{
    internal class AirQualityTemplateCollection : BaseTemplateCollection
    {
        /// <summary>
        /// Reduces the metric value column with a last-value summary; it feeds both the max column
        /// below and the transform pass of the latest-value chart.
        /// </summary>
        private static readonly TransformedColumn LastMetricColumn =
            new TransformedColumn(
                DataProviders.Metadata.Sensor.AirQualityDataProvider.MetricValueColumn,
                new List<Data.Transforms.ITransform> { new Data.Transforms.SummaryTransform(Data.Transforms.SummaryFunction.LastValue) });

        /// <summary>
        /// Stacks a Max summary on LastMetricColumn rather than on the raw column, so the big
        /// number is the maximum taken over last values, not over every reading.
        /// </summary>
        private static readonly TransformedColumn LastMetricMaxColumn =
            new TransformedColumn(
                LastMetricColumn,
                new List<Data.Transforms.ITransform> { new Data.Transforms.SummaryTransform(Data.Transforms.SummaryFunction.Max) });

        /// <summary>
        /// Average of the raw metric values, the history chart's y-axis against the 5-minute
        /// column.
        /// </summary>
        private static readonly TransformedColumn AvgMetricValueColumn =
            new TransformedColumn(
                DataProviders.Metadata.Sensor.AirQualityDataProvider.MetricValueColumn,
                new List<Data.Transforms.ITransform> { new Data.Transforms.SummaryTransform(Data.Transforms.SummaryFunction.Average) });

        /// <summary>
        /// Hands a new air quality provider to the base, which supplies DataProviderId,
        /// SourceColumn and Minutes5Column used below.
        /// </summary>
        public AirQualityTemplateCollection()
            : base(new DataProviders.Metadata.Sensor.AirQualityDataProvider())
        {
        }

        public override IList<ChartTemplate> GetTemplates()
        {
            // A single pass pairing SourceColumn with LastMetricColumn; only the big number chart
            // receives it.
            var transformChain =
                new List<TransformPass>
                {
                    new TransformPass(
                        new[]
                        {
                            SourceColumn
                        }.ToList(),
                        new[]
                        {
                            LastMetricColumn
                        }.ToList()),
                };

            List<ChartTemplate> templates = new List<ChartTemplate>();

            // History chart: one line per source across 5-minute buckets; the GUID literal keeps
            // the template's identity fixed between runs.
            templates.Add(new ChartTemplate
                (
                    Properties.Resources.DashboardChartTitleAirQualityHistory,
                    new System.Guid("A0A6653E-AAA4-4415-8F23-D88C3EC9C4FF"),
                    DataProviderId,
                    new[]
                    {
                        new Data.Charts.StackedCartesianChart
                        (
                            Minutes5Column,
                            AvgMetricValueColumn,
                            SourceColumn,
                            Data.Charts.VisualizationType.Line
                        )
                    },
                    defaultTitle: ChartTemplate.FilterPlaceholder,
                    adminNotes: Properties.Resources.DashboardAdminNotesAirQuality,
                    filterOptions: GetFilterOptions(),
                    tags: [TemplateTag.AirQuality]
                ));

            // Latest chart: one BigNumber in the primary placement, with its own info text on top
            // of the shared settings.
            templates.Add(new ChartTemplate
                                    (
                                        Properties.Resources.DashboardChartTitleAirQualityLatest,
                                        new System.Guid("28019371-F4D0-414A-857A-C440F9B31236"),
                                        DataProviderId,
                                        new[]
                                        {
                                            new Data.Charts.BigNumber
                                            (
                                                LastMetricMaxColumn,
                                                Data.Charts.ChartPlacement.Primary,
                                                transformPasses: transformChain
                                            )
                                        },
                                        defaultTitle: ChartTemplate.FilterPlaceholder,
                                        defaultInfoText: Properties.Resources.DashboardChartInfoTextAirQualityLatest,
                                        adminNotes: Properties.Resources.DashboardAdminNotesAirQuality,
                                        filterOptions: GetFilterOptions(),
                                        tags: [TemplateTag.AirQuality]
                                    ));

            return templates;
        }
        /// <summary>
        /// Makes one option per known metric type value, labelled by the value, keyed by its id and
        /// carrying an EqualsFilter on that column; no known values gives an empty list.
        /// </summary>
        private IList<FilterOption> GetFilterOptions()
        {
            IList<FilterOption> knownFilters = null;
            var mCol = DataProviders.Metadata.Sensor.AirQualityDataProvider.MetricTypeColumn;
            knownFilters =
                mCol.KnownValues
                .Select(v => new FilterOption(v.Value, v.Id, [new Data.Filters.EqualsFilter(mCol, v.Value)]))
                .ToList();

            return knownFilters;
        }
    }
}
