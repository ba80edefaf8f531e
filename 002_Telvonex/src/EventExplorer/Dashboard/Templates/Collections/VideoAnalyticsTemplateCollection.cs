/*
 * Builds the set of dashboard chart templates for video-analytics object detections, all bound to
 * the data provider that the constructor hands to the base class. GetTemplates puts together
 * column definitions, transform passes, time-range filters and filter-option menus, then returns a
 * new list of ChartTemplate objects on each call. The dwell-time template is added only when its
 * feature flag is on. Two private helpers build the filter menus: one sorts detections into all
 * known types, humans or vehicles, and the other into vehicle subtypes for the speed charts. The
 * static columns are shared by every call, while the columns, passes and filters built inside a
 * call are shared only by the templates of that call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Telvonex.EventExplorer.Dashboard.Data;
using Telvonex.EventExplorer.Dashboard.Data.Charts;
using Telvonex.EventExplorer.Dashboard.Data.Filters;
using Telvonex.EventExplorer.Dashboard.Data.Transforms;
using Telvonex.EventExplorer.Dashboard.DataProviders;
using Telvonex.EventExplorer.Dashboard.DataProviders.Metadata;
using Telvonex.OptimizerCommon;
using Telvonex.OptimizerCommon.Metadata.VideoObjectSearch;
using Resources = Telvonex.EventExplorer.Properties.Resources;

namespace Telvonex.EventExplorer.Dashboard.Templates.Collections
{
    /// <summary>
    /// Members used here without qualification, such as CountColumn, HoursColumn, Minutes5Column,
    /// SourceColumn, NormalizedCountColumn, HoursInADayColumn and DataProviderId, are not declared
    /// in this class, so they come from BaseTemplateCollection.
    /// </summary>
    internal class VideoAnalyticsTemplateCollection : BaseTemplateCollection
    {
        /// <summary>
        /// Static and read-only, so the same column instances are reused by every GetTemplates call
        /// and by every instance of this collection. Nothing in this class mutates them.
        /// </summary>
        private static readonly TransformedColumn ObjectTypeColumn = new TransformedColumn(VideoAnalyticsProvider.TypeColumn);
        /// <summary>
        /// Used only as the slice column of the people-by-colour pie chart. That chart also filters
        /// out rows whose upper-body colour is empty, so no blank slice appears.
        /// </summary>
        private static readonly TransformedColumn UpperClothingColorColumn = new TransformedColumn(VideoAnalyticsProvider.UpperBodyColorColumn);
        /// <summary>
        /// Speed column passed through a NumericBinTransform with argument 5, which turns raw
        /// speeds into the bins shown along the histogram axis of the speed-groups chart.
        /// </summary>
        private static readonly TransformedColumn BinnedObjectSpeedColumn = new TransformedColumn(
            VideoAnalyticsProvider.AbsoluteSpeedColumn,
            new List<ITransform> { new NumericBinTransform(5) });
        /// <summary>
        /// The same speed column as the binned one but summarised with Average. It is used as the
        /// value axis of the speed-history chart, so each 5-minute point shows the mean speed of
        /// the objects in it.
        /// </summary>
        private static readonly TransformedColumn AvgObjectSpeedColumn = new TransformedColumn(
            VideoAnalyticsProvider.AbsoluteSpeedColumn,
            new List<ITransform> { new SummaryTransform(SummaryFunction.Average) });
        /// <summary>
        /// Speed column summarised with Max. The daily max-speed chart plots it against hour of
        /// day, so each point is the largest speed seen in that hour rather than a mean.
        /// </summary>
        private static readonly TransformedColumn MaxObjectSpeedColumn = new TransformedColumn(
            VideoAnalyticsProvider.AbsoluteSpeedColumn,
            new List<ITransform> { new SummaryTransform(SummaryFunction.Max) });

        /// <summary>
        /// Each collection instance creates its own VideoAnalyticsProvider, and the base class
        /// keeps it. DataProviderId, which every template below references, comes from that base.
        /// </summary>
        public VideoAnalyticsTemplateCollection() : base(new VideoAnalyticsProvider()) { }

        /// <summary>
        /// Returns a new list on every call, with ten templates or eleven when the dwell-time flag
        /// is on. Every template uses the same DataProviderId, and all but the people-by-colour
        /// chart are offered either the object-type or the vehicle-subtype filter menu.
        /// </summary>
        public override IList<ChartTemplate> GetTemplates()
        {
            // Counts rows of the index column. It becomes the per-group count once the first
            // transform pass groups rows by hour.
            var objectCountColumn = new TransformedColumn(
                VideoAnalyticsProvider.IndexColumn,
                new[] { new SummaryTransform(SummaryFunction.Count) });
            // Wraps the count column in a further Max summary. For example, if the hourly counts
            // are 4, 12 and 7, the max over that column is 12, which the peak template shows as
            // its big number.
            var objectCountColumnMax = new TransformedColumn(
                objectCountColumn,
                new[] { new SummaryTransform(SummaryFunction.Max) });
            // Average detection duration in seconds. It is used only by the dwell-time chart
            // below, which averages it per 5-minute slot and stacks the result by source.
            var durationSeconds = new TransformedColumn(
                VideoAnalyticsProvider.DurationSecondsColumn,
                new List<ITransform> { new SummaryTransform(SummaryFunction.Average) });


            // Groups rows by hour and counts each group, producing one count per hour. Both
            // components of the peak-count template run this pass first, so any change here
            // changes both the shown peak and the reported peak hour.
            var firstTransformPass = new TransformPass(
                groupColumns: new[] { HoursColumn },
                summaryColumns: new[] { objectCountColumn });
            // Has no group columns, so it summarises the whole per-hour table from the first pass.
            // Only the peak-hour tooltip list runs it, after the first pass.
            var secondTransformPass = new TransformPass(summaryColumns: new[] { objectCountColumnMax });
            // Built once per call, and this same list instance is passed to every template that
            // offers object-type filtering.
            var objectTypeTemplates = GetObjectTypeFilterTemplates();
            // Vehicle-subtype filter menu, shared by the three speed templates. They use it
            // instead of the object-type menu.
            var vehicleSubcategories = GetVehicleTypeFilterTemplates();

            // The big number in the recent-count template is filtered with this window alone.
            var timeRangeFilters = new[] { new TimeRangeFilter(TimeSpan.FromMinutes(5), TimeSpan.Zero) };
            // Each value here is five minutes later than its counterpart in the window above. The
            // trend comparison and the previous-count tooltip share this filter, so they both read
            // a window separate from the big number's.
            var trendComparisonTimeRangeFilters = new[] { new TimeRangeFilter(TimeSpan.FromMinutes(10), TimeSpan.FromMinutes(5)) };

            // Base tag set given to every template. The speed templates add Speed and RadarFusion
            // through Concat, which builds a new list and leaves this array unchanged.
            var telvonexSceneMetadata = new[] { TemplateTag.TelvonexSceneMetadata };

            // The first three templates are single-value cards: a total count, a recent count with
            // trend, and a peak hourly count. All three use the object-type filter menu.
            var templates = new List<ChartTemplate>
            {
                new ChartTemplate(
                    Resources.DashboardChartTitleTotalCount,
                    KnownChartTemplateIds.VideoAnalyticsObjectCountId,
                    DataProviderId,
                    new List<ChartComponent> { new BigNumber(CountColumn) },
                    defaultInfoText: Resources.DashboardChartInfoTextTotalCount,
                    filterOptionsTitle: Resources.ChartFilterObjectType,
                    filterOptions: objectTypeTemplates,
                    tags: telvonexSceneMetadata,
                    userCanAddToDashboard: true),

                new ChartTemplate(
                    Resources.DashboardChartTitleObjectCountLast,
                    KnownChartTemplateIds.VideoAnalyticsObjectCount5MinutesId,
                    DataProviderId,
                    new[]
                    {
                        new FilteredChartComponent(new BigNumber(CountColumn), timeRangeFilters),
                        new FilteredChartComponent(new TrendComparison(CountColumn, null), trendComparisonTimeRangeFilters),
                        new FilteredChartComponent(new ListChart(CountColumn, ChartPlacement.TooltipPrimary, Resources.DashboardChartTooltipPreviousCount), trendComparisonTimeRangeFilters)
                    },
                    defaultInfoText: Resources.DashboardChartInfoTextObjectCountLast,
                    filterOptionsTitle: Resources.ChartFilterObjectType,
                    filterOptions: objectTypeTemplates,
                    tags: telvonexSceneMetadata,
                    userCanAddToDashboard: true),

                new ChartTemplate(Resources.DashboardChartTitleObjectCountPeak,
                    KnownChartTemplateIds.VideoAnalyticsObjectCountMaxHourId,
                    DataProviderId,
                    new List<ChartComponent>
                    {
                        new BigNumber(objectCountColumnMax, transformPasses: new List<TransformPass>() { firstTransformPass }),
                        new ListChart(HoursColumn, ChartPlacement.TooltipPrimary, Resources.DashboardChartTooltipPeakHour, transformPasses: new List<TransformPass>() { firstTransformPass, secondTransformPass })
                    },
                    defaultInfoText: Resources.DashboardChartInfoTextObjectCountPeak,
                    filterOptionsTitle: Resources.ChartFilterObjectType,
                    filterOptions: objectTypeTemplates,
                    tags: telvonexSceneMetadata,
                    userCanAddToDashboard: true)
            };

            #region DailyActivityPatterns
            // Line chart of the normalised count over hour of day, with one line per object type.
            // The description resource also serves as the default info text.
            templates.Add(new ChartTemplate(
                Resources.DashboardChartTitleDailyActivityPatterns,
                KnownChartTemplateIds.VideoAnalyticsDailyActivityId,
                DataProviderId,
                new List<ChartComponent> {
                    new StackedCartesianChart(
                        HoursInADayColumn,
                        NormalizedCountColumn,
                        ObjectTypeColumn,
                        VisualizationType.Line)
                },
                templateDescription: Resources.DashboardChartDescriptionDailyActivityPatterns,
                defaultInfoText: Resources.DashboardChartDescriptionDailyActivityPatterns,
                filterOptionsTitle: Resources.ChartFilterObjectType,
                filterOptions: objectTypeTemplates,
                tags: telvonexSceneMetadata,
                userCanAddToDashboard: true));
            #endregion

            // Raw count per 5-minute slot, stacked by object type. It differs from the daily
            // pattern chart in using the actual timeline instead of hour of day, and an
            // unnormalised count.
            templates.Add(new ChartTemplate(
                Resources.DashboardChartTitleActivityHistory,
                KnownChartTemplateIds.VideoAnalyticsActivityHistoryId,
                DataProviderId,
                new List<ChartComponent>
                {
                    new StackedCartesianChart(
                        Minutes5Column,
                        CountColumn,
                        ObjectTypeColumn,
                        VisualizationType.Line),
                },
                templateDescription: Resources.DashboardChartDescriptionActivityHistory,
                defaultInfoText: Resources.DashboardChartDescriptionActivityHistory,
                filterOptionsTitle: Resources.ChartFilterObjectType,
                filterOptions: objectTypeTemplates,
                tags: telvonexSceneMetadata,
                userCanAddToDashboard: true));

            // Pie of counts sliced by object type. With the object-type menu set to humans or
            // vehicles, it shows only the types that the chosen filter lets through.
            templates.Add(new ChartTemplate(
                Resources.DashboardChartTitleDetectedObjectsByType,
                KnownChartTemplateIds.VideoAnalyticsObjectCountByTypeId,
                DataProviderId,
                new List<ChartComponent>
                {
                    new PieChart(ObjectTypeColumn, CountColumn)
                },
                templateDescription: Resources.DashboardChartDescriptionDetectedObjectsByType,
                defaultInfoText: Resources.DashboardChartDescriptionDetectedObjectsByType,
                filterOptionsTitle: Resources.ChartFilterObjectType,
                filterOptions: objectTypeTemplates,
                tags: telvonexSceneMetadata,
                userCanAddToDashboard: true));

            // Same count pie, but sliced by the source column instead of by type, while it keeps
            // the object-type filter menu.
            templates.Add(new ChartTemplate(
                Resources.DashboardChartTitleDetectedObjectsByCamera,
                KnownChartTemplateIds.VideoAnalyticsObjectCountByCameraId,
                DataProviderId,
                new List<ChartComponent>
                {
                    new PieChart(SourceColumn, CountColumn)
                },
                templateDescription: Resources.DashboardChartDescriptionDetectedObjectsByCamera,
                defaultInfoText: Resources.DashboardChartDescriptionDetectedObjectsByCamera,
                filterOptionsTitle: Resources.ChartFilterObjectType,
                filterOptions: objectTypeTemplates,
                tags: telvonexSceneMetadata,
                userCanAddToDashboard: true));

            // This is the only template without filter options or a filter title. Its
            // NotEmptyFilter on the upper-body colour column drops rows that have no colour before
            // the pie is built.
            templates.Add(new ChartTemplate(
                Resources.DashboardChartTitleDetectedPeopleByColor,
                KnownChartTemplateIds.VideoAnalyticsObjectCountByClothingColorId,
                DataProviderId,
                new List<FilteredChartComponent>
                {
                    new FilteredChartComponent(
                        new PieChart(UpperClothingColorColumn, CountColumn),
                        new List<IFilter>{new NotEmptyFilter(VideoAnalyticsProvider.UpperBodyColorColumn)})
                },
                templateDescription: Resources.DashboardChartDescriptionDetectedPeopleByColor,
                defaultInfoText: Resources.DashboardChartDescriptionDetectedPeopleByColor,
                tags: telvonexSceneMetadata,
                userCanAddToDashboard: true));

            // Histogram of counts over speed bins, stacked by object type. Rows with an empty
            // speed are filtered out first. The nulls and flags after the visualization type are
            // positional constructor arguments, so their order must match the
            // StackedCartesianChart signature. Unlike the other speed templates, this one sets no
            // description or default info text.
            templates.Add(new ChartTemplate(
                Resources.DashboardChartTitleObjectSpeedGroups,
                KnownChartTemplateIds.VideoAnalyticsObjectCountBySpeedId,
                DataProviderId,
                new List<FilteredChartComponent>
                {
                    new FilteredChartComponent(
                        new StackedCartesianChart(
                            BinnedObjectSpeedColumn,
                            CountColumn,
                            ObjectTypeColumn,
                            VisualizationType.Histogram,
                            null,
                            null,
                            true,
                            false,
                            ChartPlacement.Primary,
                            true),
                        new List<IFilter> { new NotEmptyFilter(VideoAnalyticsProvider.AbsoluteSpeedColumn) })
                },
                adminNotes: Resources.DashboardAdminNotesSpeed,
                filterOptions: vehicleSubcategories,
                tags: telvonexSceneMetadata
                    .Concat(new[] { TemplateTag.Speed, TemplateTag.RadarFusion })
                    .ToList(),
                userCanAddToDashboard: true));

            // Unstacked line of maximum speed per hour of day, so object types are not split out.
            // Filtering rows with no speed keeps them from entering the max.
            templates.Add(new ChartTemplate(
                Resources.DashboardChartTitleDailyMaxSpeedPatterns,
                KnownChartTemplateIds.VideoAnalyticsObjectDailyMaxSpeedPatternsId,
                DataProviderId,
                new List<FilteredChartComponent>
                {
                    new FilteredChartComponent(
                        new CartesianChart(
                            HoursInADayColumn,
                            MaxObjectSpeedColumn,
                            VisualizationType.Line),
                        new List<IFilter> { new NotEmptyFilter(VideoAnalyticsProvider.AbsoluteSpeedColumn) })
                },
                templateDescription: Resources.DashboardChartDescriptionDailyMaxSpeedPatterns,
                defaultInfoText: Resources.DashboardChartDescriptionDailyMaxSpeedPatterns,
                adminNotes: Resources.DashboardAdminNotesSpeed,
                filterOptions: vehicleSubcategories,
                tags: telvonexSceneMetadata
                    .Concat(new[] { TemplateTag.Speed, TemplateTag.RadarFusion })
                    .ToList(),
                userCanAddToDashboard: true));

            // Mean speed per 5-minute slot with one line per object type. Like the other speed
            // charts, it drops rows with an empty speed and uses the vehicle-subtype menu.
            templates.Add(new ChartTemplate(
                Resources.DashboardChartTitleObjectSpeedHistory,
                KnownChartTemplateIds.VideoAnalyticsObjectAverageSpeedId,
                DataProviderId,
                new List<FilteredChartComponent>
                {
                    new FilteredChartComponent(
                        new StackedCartesianChart(
                            Minutes5Column,
                            AvgObjectSpeedColumn,
                            ObjectTypeColumn,
                            VisualizationType.Line),
                        new List<IFilter> { new NotEmptyFilter(VideoAnalyticsProvider.AbsoluteSpeedColumn) })
                },
                templateDescription: Resources.DashboardChartDescriptionObjectSpeedHistory,
                defaultInfoText: Resources.DashboardChartDescriptionObjectSpeedHistory,
                adminNotes: Resources.DashboardAdminNotesSpeed,
                filterOptions: vehicleSubcategories,
                tags: telvonexSceneMetadata
                    .Concat(new[] { TemplateTag.Speed, TemplateTag.RadarFusion })
                    .ToList(),
                userCanAddToDashboard: true));

            #region DWELL TIME DASHBOARD
            // The dwell-time template exists in the returned list only while this flag is set.
            // With the flag off, the list has ten templates.
            if (FeatureFlags.DwellTimeChart)
            {
                // Unlike the other templates, its identifier is written inline as a GUID literal
                // instead of coming from KnownChartTemplateIds. It stacks average duration by
                // source, not by object type.
                templates.Add(new ChartTemplate(
                    Resources.DashboardChartTitleAverageDwellTime,
                    new Guid("598CAEBE-2B1E-4259-BDE4-85A6FF294E2E"),
                    DataProviderId,
                    new List<ChartComponent>
                    {
                        new StackedCartesianChart(
                            Minutes5Column,
                            durationSeconds,
                            SourceColumn,
                            VisualizationType.Line),
                    },
                    filterOptionsTitle: Resources.ChartFilterObjectType,
                    filterOptions: objectTypeTemplates,
                    tags: telvonexSceneMetadata,
                    userCanAddToDashboard: true));
            }
            #endregion
            // The list belongs to the caller. Each call rebuilds it, together with its filter
            // menus.
            return templates;
        }

        /// <summary>
        /// Builds three options. The first, despite its "all" label, is an InListFilter over six
        /// named types, so rows of any other type are excluded when it is chosen. The human and
        /// vehicle options split those six types.
        /// </summary>
        private IList<FilterOption> GetObjectTypeFilterTemplates()
        {
            // The values are display strings from AsDisplayString, so these filters match only
            // when the type column holds exactly those strings.
            var defaultFilters = new List<IFilter>
            {
                new InListFilter(VideoAnalyticsProvider.TypeColumn, new List<object> { ObjectClassTypeDescription.AsDisplayString(ObjectClassType.Human), ObjectClassTypeDescription.AsDisplayString(ObjectClassType.Vehicle), ObjectClassTypeDescription.AsDisplayString(ObjectClassType.Car), ObjectClassTypeDescription.AsDisplayString(ObjectClassType.Bus), ObjectClassTypeDescription.AsDisplayString(ObjectClassType.Bike), ObjectClassTypeDescription.AsDisplayString(ObjectClassType.Truck) })
            };
            // A single equality on the human display string.
            var humanFilters = new EqualsFilter(VideoAnalyticsProvider.TypeColumn, ObjectClassTypeDescription.AsDisplayString(ObjectClassType.Human));
            // Includes the generic Vehicle type along with car, bus, bike and truck. Together with
            // the human filter, it covers the same six types as the default option.
            var carFilters = new InListFilter(VideoAnalyticsProvider.TypeColumn, new List<object> { ObjectClassTypeDescription.AsDisplayString(ObjectClassType.Vehicle), ObjectClassTypeDescription.AsDisplayString(ObjectClassType.Car), ObjectClassTypeDescription.AsDisplayString(ObjectClassType.Bus), ObjectClassTypeDescription.AsDisplayString(ObjectClassType.Bike), ObjectClassTypeDescription.AsDisplayString(ObjectClassType.Truck) });

            // Each option pairs a label resource, a known filter ID and its filters. Single
            // filters are wrapped in arrays because FilterOption takes a collection.
            return new List<FilterOption>()
            {
                new FilterOption(
                    Resources.VideoAnalyticsFilterAll,
                    KnownFilterIds.VideoAnalyticsKnownTypesFilterId,
                    defaultFilters),
                new FilterOption(
                    Resources.VideoAnalyticsFilterHuman,
                    KnownFilterIds.VideoAnalyticsHumanFilterId,
                    new[] { humanFilters }),
                 new FilterOption(
                    Resources.VideoAnalyticsFilterVehicles,
                    KnownFilterIds.VideoAnalyticsVehicleFilterId,
                    new[] { carFilters }),
            };
        }

        /// <summary>
        /// Builds six options for the speed charts: all vehicles, specific vehicles, and one for
        /// each of car, truck, bus and bike.
        /// </summary>
        private IList<FilterOption> GetVehicleTypeFilterTemplates()
        {
            // Includes the generic Vehicle type. This is the only thing that sets it apart from
            // the specific-vehicles list below.
            var defaultFilters = new List<IFilter>
            {
                new InListFilter(VideoAnalyticsProvider.TypeColumn, new List<object> { ObjectClassTypeDescription.AsDisplayString(ObjectClassType.Vehicle), ObjectClassTypeDescription.AsDisplayString(ObjectClassType.Car), ObjectClassTypeDescription.AsDisplayString(ObjectClassType.Bus), ObjectClassTypeDescription.AsDisplayString(ObjectClassType.Bike), ObjectClassTypeDescription.AsDisplayString(ObjectClassType.Truck) })
            };
            // Lists only the four subtypes, so detections classed just as the generic Vehicle fall
            // out of the chart when this option is chosen.
            var specificFilters = new List<IFilter>
            {
                new InListFilter(VideoAnalyticsProvider.TypeColumn, new List<object> { ObjectClassTypeDescription.AsDisplayString(ObjectClassType.Car), ObjectClassTypeDescription.AsDisplayString(ObjectClassType.Bus), ObjectClassTypeDescription.AsDisplayString(ObjectClassType.Bike), ObjectClassTypeDescription.AsDisplayString(ObjectClassType.Truck) })
            };
            // The four single-type filters each match one display string exactly. Each is used on
            // its own by one option below.
            var carFilters = new EqualsFilter(VideoAnalyticsProvider.TypeColumn, ObjectClassTypeDescription.AsDisplayString(ObjectClassType.Car));
            var truckFilters = new EqualsFilter(VideoAnalyticsProvider.TypeColumn, ObjectClassTypeDescription.AsDisplayString(ObjectClassType.Truck));
            var busFilters = new EqualsFilter(VideoAnalyticsProvider.TypeColumn, ObjectClassTypeDescription.AsDisplayString(ObjectClassType.Bus));
            var bikeFilters = new EqualsFilter(VideoAnalyticsProvider.TypeColumn, ObjectClassTypeDescription.AsDisplayString(ObjectClassType.Bike));


            // The order of this list sets the order of the options, with the two grouped choices
            // first and then each vehicle subtype.
            return new List<FilterOption>()
            {
                new FilterOption(
                    Resources.VideoAnalyticsFilterAllVehicles,
                    KnownFilterIds.VideoAnalyticsAllVehicleTypesFilterId,
                    defaultFilters),
                new FilterOption(
                    Resources.VideoAnalyticsFilterSpecificVehicles,
                    KnownFilterIds.VideoAnalyticsSpecificVehicleTypesFilterId,
                    specificFilters),
                 new FilterOption(
                    Resources.VideoAnalyticsFilterCar,
                    KnownFilterIds.VideoAnalyticsCarFilterId,
                    new[] { carFilters }),
                 new FilterOption(
                    Resources.VideoAnalyticsFilterTruck,
                    KnownFilterIds.VideoAnalyticsTruckFilterId,
                    new[] { truckFilters }),
                 new FilterOption(
                    Resources.VideoAnalyticsFilterBus,
                    KnownFilterIds.VideoAnalyticsBusFilterId,
                    new[] { busFilters }),
                 new FilterOption(
                    Resources.VideoAnalyticsFilterBike,
                    KnownFilterIds.VideoAnalyticsBikeFilterId,
                    new[] { bikeFilters })
            };
        }
    }
}
