/*
 * Builds the dashboard templates for vehicle events, handing a VehicleEventDataProvider to the
 * base collection. GetTemplates returns a new single-item list with a stacked area chart of
 * vehicle counts in five-minute buckets, split by direction.
 */
using System.Collections.Generic;
using Telvonex.EventExplorer.Dashboard.Data;
using Telvonex.EventExplorer.Dashboard.Data.Charts;
using Telvonex.EventExplorer.Dashboard.Data.Transforms;
using Telvonex.EventExplorer.Dashboard.DataProviders.Metadata;
using Telvonex.EventExplorer.Properties;

namespace Telvonex.EventExplorer.Dashboard.Templates.Collections
{
    internal class VehicleTemplateCollection : BaseTemplateCollection
    {
        /// <summary>
        /// Created once and shared, this wraps the provider's direction column so it can serve as
        /// the series dimension of the stacked chart.
        /// </summary>
        private static readonly TransformedColumn DirectionColumn = new TransformedColumn(VehicleEventDataProvider.DirectionColumn);

        public VehicleTemplateCollection()
            : base(new VehicleEventDataProvider())
        {
        }

        /// <summary>
        /// A new list is built on every call, so callers can change it without affecting other
        /// calls.
        /// </summary>
        public override IList<ChartTemplate> GetTemplates()
        {
            var templates = new List<ChartTemplate>();

            // The id comes from KnownChartTemplateIds. The description resource appears twice
            // among the positional arguments, with null between them, and the size is left as
            // ChartSizeKind.Undefined.
            templates.Add(new ChartTemplate(
                Resources.DashboardChartTitleIdentifiedVehicles,
                KnownChartTemplateIds.VehicleLineChartId,
                DataProviderId,
                new List<ChartComponent>
                {
                    new StackedCartesianChart(
                        Minutes5Column,
                        CountColumn,
                        DirectionColumn,
                        VisualizationType.Area)
                },
                Resources.DashboardChartDescriptionIdentifiedVehicles,
                null,
                Resources.DashboardChartDescriptionIdentifiedVehicles,
                sizeKind: ChartSizeKind.Undefined,
                tags: new TemplateTag[] { TemplateTag.Vehicles }));

            return templates;
        }
    }
}
