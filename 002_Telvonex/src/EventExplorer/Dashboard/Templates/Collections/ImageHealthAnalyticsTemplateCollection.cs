/*
 * Builds the chart templates for the image health analytics dashboard, backed by an
 * ImageHealthAnalyticsProvider handed to the base collection. GetTemplates creates five templates
 * on every call. The sensor-count template reads from the ACAP info provider and is limited to one
 * ACAP number, while the other four use this collection's DataProviderId. The private helpers
 * supply filter lists: one set of options switches the sensor count between installed, stopped and
 * running, another narrows by event type. Every helper call returns new lists, and the only shared
 * state is the static event-type column.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Telvonex.EventExplorer.Dashboard.Data;
using Telvonex.EventExplorer.Dashboard.Data.Charts;
using Telvonex.EventExplorer.Dashboard.Data.Filters;
using Telvonex.EventExplorer.Dashboard.Data.Transforms;
using Telvonex.EventExplorer.Dashboard.DataProviders.Device;
using Telvonex.EventExplorer.Dashboard.DataProviders.Metadata.Aiha;
using Telvonex.EventExplorer.Properties;

namespace Telvonex.EventExplorer.Dashboard.Templates.Collections
{
    internal class ImageHealthAnalyticsTemplateCollection : BaseTemplateCollection
    {
        /// <summary>
        /// Created once and shared by the table, pie and stacked charts, which use it as the
        /// category or series column for event types.
        /// </summary>
        private static readonly TransformedColumn EventTypeColumn = new TransformedColumn(ImageHealthAnalyticsProvider.EventTypeColumn);

        /// <summary>
        /// The provider given to the base is the one whose id the templates reach through
        /// DataProviderId.
        /// </summary>
        public ImageHealthAnalyticsTemplateCollection()
            : base(new ImageHealthAnalyticsProvider())
        {
        }

        /// <summary>
        /// Templates are added in a fixed order (sensor count, event count, types, patterns,
        /// history), so the returned list keeps that order.
        /// </summary>
        public override IList<ChartTemplate> GetTemplates()
        {
            // Keeps only rows whose ACAP number equals the image health ACAP's number. Both
            // components of the sensor-count chart share this single list instance.
            var imageHealthFilters = new List<IFilter>
            {
                new EqualsFilter(AcapInfoProvider.AcapNumberColumn, ImageHealthAnalyticsProvider.AcapNumber),
            };

            var templates = new List<ChartTemplate>();

            // Reads from AcapInfoProvider rather than this collection's provider, so it counts
            // sensors and not events. The list of sources appears only in the tooltip and the CSV
            // export, and the status filter options set the installed, stopped or running view.
            templates.Add(new ChartTemplate(
                Resources.DashboardChartTitleImageHealthSensorCount,
                KnownChartTemplateIds.ImageHealthSensorCountChartId,
                new AcapInfoProvider().Id,
                new List<FilteredChartComponent>
                {
                    new(new BigNumber(CountColumn), imageHealthFilters),
                    new(new ListChart(SourceColumn, ChartPlacement.TooltipPrimary | ChartPlacement.CsvExport, Resources.DashboardChartMetricHeaderImageHealthSensors), imageHealthFilters)
                },
                defaultTitle: string.Format(Resources.DashboardChartDefaultTitleImageHealthSensorCount, ChartTemplate.FilterPlaceholderInline),
                defaultInfoText: Resources.DashboardChartInfoTextImageHealthSensorCount,
                filterOptions: GetAcapStatusFilterOptions(),
                tags: new List<TemplateTag> { TemplateTag.ImageHealth },
                sizeKind: ChartSizeKind.S));

            // Its components carry no filters of their own, so any narrowing by event type comes
            // only from the event-type filter options.
            templates.Add(new ChartTemplate(
                Resources.DashboardChartTitleImageHealthEventCount,
                new Guid("337C7C90-41B7-4EA5-B196-A86E5900D9C4"),
                DataProviderId,
                new List<ChartComponent>
                {
                    new BigNumber(CountColumn),
                    new TableChart(EventTypeColumn, CountColumn, placement: ChartPlacement.TooltipPrimary | ChartPlacement.CsvExport)
                },
                defaultTitle: string.Format(Resources.DashboardChartTitleImageHealthEventCountDefaultTitle, ChartTemplate.FilterPlaceholderInline),
                defaultInfoText: Resources.DashboardChartInfoTextImageHealthEventCount,
                adminNotes: Resources.DashboardAdminNotesImageHealthAnalytics,
                filterOptions: GetEventTypeFilterOptions(),
                tags: new List<TemplateTag> { TemplateTag.ImageHealth },
                sizeKind: ChartSizeKind.M));

            // The pie is limited to the known event types, so events whose type is not in
            // KnownValues are left out of its slices. This template takes no filter options and no
            // default title.
            templates.Add(new ChartTemplate(
                Resources.DashboardChartTitleImageHealthTypes,
                new Guid("9AACFCB3-03B5-4212-B762-EF428B1D84A4"),
                DataProviderId,
                new List<FilteredChartComponent>
                {
                    new(
                        new PieChart(EventTypeColumn, CountColumn),
                        GetAllEventTypesFilter())
                },
                adminNotes: Resources.DashboardAdminNotesImageHealthAnalytics,
                tags: new List<TemplateTag>() { TemplateTag.ImageHealth }));

            // Stacks the normalized count for each event type over the hours of a day, which gives
            // a daily pattern rather than a timeline.
            templates.Add(new ChartTemplate(
                Resources.DashboardChartTitleImageHealthPatterns,
                new Guid("997ADA17-9726-45E7-91B3-F72BD449BBA5"),
                DataProviderId,
                new List<ChartComponent>
                {
                    new StackedCartesianChart(
                        HoursInADayColumn,
                        NormalizedCountColumn,
                        EventTypeColumn,
                        VisualizationType.Area
                        )
                },
                defaultTitle: Resources.DashboardChartTitleImageHealthPatternsDefaultTitle,
                adminNotes: Resources.DashboardAdminNotesImageHealthAnalytics,
                filterOptions: GetEventTypeFilterOptions(),
                tags: new List<TemplateTag> { TemplateTag.ImageHealth }));

            // Stacks counts in five-minute buckets per source rather than per event type; the
            // event type is chosen only through the filter options.
            templates.Add(new ChartTemplate(
                Resources.DashboardChartTitleImageHealthHistory,
                new Guid("95BE5060-A9C9-4B8D-B57C-108047919320"),
                DataProviderId,
                new List<ChartComponent>
                {
                    new StackedCartesianChart(
                        Minutes5Column,
                        CountColumn,
                        SourceColumn,
                        VisualizationType.Area
                        )
                },
                adminNotes: Resources.DashboardAdminNotesImageHealthAnalytics,
                filterOptions: GetEventTypeFilterOptions(),
                tags: new List<TemplateTag> { TemplateTag.ImageHealth }));

            return templates;
        }

        /// <summary>
        /// Option filters are applied against AcapStatusColumn. Installed has an empty filter list
        /// and adds no condition, Stopped keeps rows whose status differs from the first known
        /// value, and Running keeps rows whose status equals it.
        /// </summary>
        private IList<FilterOption> GetAcapStatusFilterOptions()
        {
            // Takes the first entry of KnownValues, so the order of those values decides what
            // Stopped and Running mean. LINQ First throws InvalidOperationException when the
            // sequence is empty.
            var acapInstalled = AcapInfoProvider.AcapStatusColumn.KnownValues.First().Value;

            return new List<FilterOption>
            {
                new(Resources.AihaFilterInstalled, KnownFilterIds.AihaInstalledFilterId, new List<IFilter>()),
                new(Resources.AihaFilterStopped,
                    KnownFilterIds.AihaStoppedFilterId,
                    new List<IFilter>
                    {
                        new EqualsFilter(AcapInfoProvider.AcapStatusColumn, acapInstalled, invert: true),
                    }),
                new(Resources.AihaFilterRunning,
                    KnownFilterIds.AihaRunningFilterId,
                    new List<IFilter>
                    {
                        new EqualsFilter(AcapInfoProvider.AcapStatusColumn, acapInstalled),
                    })
            };
        }

        /// <summary>
        /// Builds one option per known event type, labelled with the value and identified by that
        /// value's Id. Each option filters for equality on the value. For known values A and B the
        /// result is [All, A, B].
        /// </summary>
        private IList<FilterOption> GetEventTypeFilterOptions()
        {
            var eventTypeColumn = ImageHealthAnalyticsProvider.EventTypeColumn;

            var allOptions = new FilterOption(
                    Resources.ImageHealthFilterAll,
                    new Guid("AD257F35-5CD4-4837-AC38-47F8EB2C8BDB"),
                    GetAllEventTypesFilter());

            var list = eventTypeColumn.KnownValues.Select(
                    v => new FilterOption(v.Value, v.Id, new[] { new EqualsFilter(eventTypeColumn, v.Value) }))
                .ToList();
            // Putting All at index 0 makes it the first choice, ahead of the individual types.
            list.Insert(0, allOptions);

            return list;
        }

        /// <summary>
        /// Boxes every known event-type value as an object for a single InListFilter, and returns a
        /// new list on each call.
        /// </summary>
        private List<IFilter> GetAllEventTypesFilter()
        {
            var eventTypeColumn = ImageHealthAnalyticsProvider.EventTypeColumn;
            return new List<IFilter>
            {
                new InListFilter(eventTypeColumn, eventTypeColumn.KnownValues.Select(v => v.Value).ToList<object>()),
            };
        }
    }
}
