/*
 * Builds two dashboard chart templates for scene-analysis report data, using a
 * VideoAnalyticsReportProvider passed to the base class. The first template counts distinct
 * sources whose object-attributes-detected column is true, and it backs that count with a
 * per-source coverage table. The second template shows only the coverage table, with no filter.
 * Both templates share one coverage column and one tag array.
 */
namespace Telvonex.EventExplorer.Dashboard.Templates.Collections
{
    using System.Collections.Generic;
    using System.ComponentModel;

    using Telvonex.EventExplorer.Dashboard.Data;
    using Telvonex.EventExplorer.Dashboard.Data.Charts;
    using Telvonex.EventExplorer.Dashboard.Data.Filters;
    using Telvonex.EventExplorer.Dashboard.Data.Transforms;
    using Telvonex.EventExplorer.Dashboard.DataProviders;
    using Telvonex.EventExplorer.Dashboard.DataProviders.Metadata;
    using Ax=Telvonex.EventExplorer.Properties;

    using TemplateTag = Telvonex.EventExplorer.Dashboard.Templates.TemplateTag;

    /// <summary>
    /// Defines templates related to the <see cref="VideoAnalyticsReportProvider"/> provider.
    /// </summary>
    internal class VideoAnalyticsReportTemplateCollection : BaseTemplateCollection
    {
        /// <summary>
        /// Kept out of localization because it is passed as the big number's metric tracking name.
        /// </summary>
        [Localizable(false)]
        private const string TrackingMetricSceneAnalysisCameras = "SceneAnalysisCameras";

        /// <summary>
        /// Initialize a new instance of the <see cref="VideoAnalyticsReportTemplateCollection"/> class.
        /// </summary>
        public VideoAnalyticsReportTemplateCollection()
            : base(new VideoAnalyticsReportProvider())
        {
        }

        /// <summary>
        /// Averages the coverage percent per group. For example, rows of 40 and 60 for one source
        /// yield 50. It is static, so both templates and every call reuse the same column
        /// definition.
        /// </summary>
        private static readonly TransformedColumn CoverageColumn = new TransformedColumn(
            VideoAnalyticsReportProvider.CoveragePercentColumn,
            new List<ITransform>
            {
                new SummaryTransform(SummaryFunction.Average),
            });

        /// <inheritdoc cref="BaseTemplateCollection.GetTemplates"/>
        public override IList<ChartTemplate> GetTemplates()
        {
            // Counts each source once, however many rows it has. For example, rows from sources A,
            // A and B give 2.
            var metric = new TransformedColumn(
                BaseDataProvider.SourceColumn,
                new List<ITransform>
                {
                    new SummaryTransform(SummaryFunction.DistinctCount),
                });

            // The rows kept here are those whose object-attributes-detected column equals true.
            // The same list object is given to both components of the first template, so the count
            // and the table are filtered alike, and changing one entry would change both.
            var filters = new List<IFilter>
            {
                new EqualsFilter(VideoAnalyticsReportProvider.ObjectAttributesDetectedColumn, true, false, FilterType.Pre),
            };

            // One array is shared by both templates.
            var tags = new[] { TemplateTag.TelvonexSceneMetadata };

            var templates = new List<ChartTemplate>();

            // The table here is placed in the tooltip and the CSV export, and its header comes
            // from the coverage resource text. The null argument is passed through as it stands.
            templates.Add(new ChartTemplate(
                Ax.Resources.DashboardChartTitleSceneAnalysisCameras,
                KnownChartTemplateIds.VideoAnalyticsReportCameraCountId,
                DataProviderId,
                new List<FilteredChartComponent>
                {
                    new FilteredChartComponent(
                        new BigNumber(
                            metric,
                            ChartPlacement.Primary,
                            metricTrackingName: TrackingMetricSceneAnalysisCameras),
                        filters),
                    new FilteredChartComponent(
                        new TableChart(
                            SourceColumn,
                            CoverageColumn,
                            null,
                            Ax.Resources.DashboardChartMetricHeaderVideoAnalyticsCoverage,
                            ChartPlacement.TooltipPrimary | ChartPlacement.CsvExport),
                        filters),
                },
                defaultInfoText: Ax.Resources.DashboardChartInfoTextSceneAnalysisCameras,
                sizeKind: ChartSizeKind.Undefined,
                userCanAddToDashboard: true,
                tags: tags));

            // Uses plain chart components with no filter list, so this table covers all rows
            // rather than only those with object attributes detected.
            templates.Add(new ChartTemplate(
                Ax.Resources.DashboardChartTitleVideoAnalyticsCoverage,
                KnownChartTemplateIds.VideoAnalyticsReportCameraListId,
                DataProviderId,
                new List<ChartComponent>
                {
                    new TableChart(
                        SourceColumn,
                        CoverageColumn,
                        null,
                        Ax.Resources.DashboardChartMetricHeaderVideoAnalyticsCoverage,
                        ChartPlacement.Primary),
                },
                defaultInfoText: Ax.Resources.DashboardChartInfoTextVideoAnalyticsCoverage,
                sizeKind: ChartSizeKind.Undefined,
                userCanAddToDashboard: true,
                tags: tags));

            // Holds two templates, in the order they were added.
            return templates;
        }
    }
}
