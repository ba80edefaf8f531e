/*
 * Builds the dashboard chart templates for camera status data, using a CameraStatusProvider passed
 * to the base class. It defines one template. In that template a big-number count and a list of
 * sources both use the same status filter, so they describe the same set of offline or unknown
 * cameras.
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
    using Telvonex.EventExplorer.Dashboard.DataProviders.Vms;

    using TemplateTag = Telvonex.EventExplorer.Dashboard.Templates.TemplateTag;
    using Ax=Telvonex.EventExplorer.Properties;

    /// <summary>
    /// Defines templates related to the <see cref="CameraStatusProvider"/> provider.
    /// </summary>
    internal class CameraStatusTemplateCollection : BaseTemplateCollection
    {
        /// <summary>
        /// Marked not localizable because this fixed text is handed to the big number as its metric
        /// tracking name, not shown to users.
        /// </summary>
        [Localizable(false)]
        private const string TrackingMetricOfflineCameras = "OfflineCameras";

        /// <summary>
        /// Initialize a new instance of the <see cref="CameraStatusTemplateCollection"/> class.
        /// </summary>
        public CameraStatusTemplateCollection()
            : base(new CameraStatusProvider())
        {
        }

        /// <summary>
        /// Built once for the type and shared by every call to GetTemplates; it wraps the
        /// provider's status column with no transforms, so filters see the raw status values.
        /// </summary>
        private static readonly TransformedColumn StatusColumn = new TransformedColumn(CameraStatusProvider.StatusColumn);

        /// <inheritdoc cref="BaseTemplateCollection.GetTemplates"/>
        public override IList<ChartTemplate> GetTemplates()
        {
            // The list holds the localized resource texts for offline and unknown, so a row passes
            // only if its status value equals one of those texts. One instance is given to both
            // components below, so the count and the list always cover the same rows.
            var statusFilter = new InListFilter(
                StatusColumn,
                new List<object>
                {
                    Ax.Resources.DeviceStatusOffline,
                    Ax.Resources.DeviceStatusUnknown,
                },
                FilterType.Pre);

            // A new list is returned on each call, so callers may change it without affecting
            // later calls.
            var templates = new List<ChartTemplate>();

            // The count is the primary display, while the source list is combined from two
            // placement flags so it appears in the tooltip and in the CSV export.
            templates.Add(new ChartTemplate(
                Ax.Resources.DashboardChartTitleOfflineCameras,
                KnownChartTemplateIds.CameraStatusOfflineCamerasId,
                DataProviderId,
                new List<FilteredChartComponent>
                {
                    new FilteredChartComponent(
                        new BigNumber(
                            CountColumn,
                            ChartPlacement.Primary,
                            metricTrackingName: TrackingMetricOfflineCameras),
                        new List<IFilter>
                        {
                            statusFilter,
                        }),
                    new FilteredChartComponent(
                        new ListChart(
                            new TransformedColumn(BaseDataProvider.SourceColumn),
                            ChartPlacement.TooltipPrimary | ChartPlacement.CsvExport,
                            Ax.Resources.DashboardChartTitleOfflineCameras),
                        new List<IFilter>
                        {
                            statusFilter,
                        }),
                },
                defaultInfoText: Ax.Resources.DashboardChartInfoTextOfflineCameras,
                sizeKind: ChartSizeKind.Undefined,
                userCanAddToDashboard: true,
                tags: new[] { TemplateTag.DeviceInfo }));

            // Holds exactly one template.
            return templates;
        }
    }
}
