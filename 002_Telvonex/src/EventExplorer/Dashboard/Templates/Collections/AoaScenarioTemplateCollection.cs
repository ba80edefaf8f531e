/*
 * Builds the four dashboard chart templates for AOA scenario data: a 5-minute-binned history line
 * chart and a latest-count chart for each of the crossline counting and occupancy providers.
 * GetTemplates calls the two chart builders once per provider. It passes a flag that chooses
 * between the relative count column with a cumulative-sum rolling transform and the plain count
 * column. Each builder chains TransformedColumns into transform passes, wraps them in chart
 * components and hands them to a ChartTemplate. Each template also gets the object-type filter
 * options and tags derived from its provider id. The static columns, the five-minute filter and
 * the provider ids are shared by every template built here.
 */
using Telvonex.EventExplorer.Dashboard.Data;
using Telvonex.EventExplorer.Dashboard.Data.Charts;
using Telvonex.EventExplorer.Dashboard.Data.Filters;
using Telvonex.EventExplorer.Dashboard.Data.Transforms;
using Telvonex.EventExplorer.Dashboard.DataProviders;
using Telvonex.EventExplorer.Dashboard.DataProviders.Metadata.Aoa;
using Telvonex.EventExplorer.Properties;
using Telvonex.OptimizerCommon.Metadata.VideoObjectSearch;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Telvonex.EventExplorer.Dashboard.Templates.Collections
{
    /// <summary>
    /// A collection of chart templates relating to AOA scenarios.
    /// </summary>
    internal class AoaScenarioTemplateCollection : ITemplateCollection
    {
        /// <summary>
        /// The trend threshold in minutes. Over last 5 minutes.
        /// </summary>
        private const int Minutes5TrendThreshold = 5;

        #region Provider GUIDs

        /// <summary>
        /// Provider ids are read from throwaway provider instances once, at type initialization.
        /// GetTemplates and GetTemplateTagFromDataProviderId both compare against these exact
        /// values, so a template's provider and its tag stay matched.
        /// </summary>
        private static readonly Guid CrosslineCountProviderId = new AoaCrosslineCountProvider().Id;
        private static readonly Guid OccupancyCountProviderId = new AoaOccupancyCountProvider().Id;

        #endregion

        #region Columns and filters

        /// <summary>
        /// Object-type column with no transforms. It is a grouping key in every transform pass and
        /// the series split of the history chart, while the filter options test the underlying
        /// provider column directly.
        /// </summary>
        private static readonly TransformedColumn ObjectTypeColumn = new TransformedColumn(AoaScenarioBaseDataProvider.ObjectTypeColumn);

        /// <summary>
        /// The time range column in 5 minute bins.
        /// </summary>
        private static readonly TransformedColumn Minutes5Column = new TransformedColumn(BaseDataProvider.TimestampColumn,
            new List<ITransform>
            {
                new TimeBinTransform(TimeBin.Minutes5)
            });

        /// <summary>
        /// Source column with no transforms, used only in the latest-count pass so that the last
        /// value is taken per object type and source before the sum.
        /// </summary>
        private static readonly TransformedColumn SourceColumn = new TransformedColumn(BaseDataProvider.SourceColumn);

        /// <summary>
        /// Single time-range filter with timeSpanTo of Minutes5TrendThreshold, i.e.
        /// TimeSpan.FromMinutes(5). The array is static, so both latest-count templates share this
        /// one filter instance.
        /// </summary>
        private static readonly TimeRangeFilter[] PrevLast5MinutesFilter =
        {
            new TimeRangeFilter(timeSpanTo: TimeSpan.FromMinutes(Minutes5TrendThreshold))
        };

        #endregion

        /// <inheritdoc/>
        public IList<ChartTemplate> GetTemplates()
        {
            // Templates are returned in this order. Crossline charts pass true for isRelativeCount
            // and occupancy charts pass false. The Guid literals are fixed template ids, separate
            // from the provider ids.
            return new List<ChartTemplate>
            {
                CreateCountHistoryChart(Resources.DashboardChartTitleAoaCrosslineHistory, Guid.Parse("AD4FCC56-D6E0-45A2-9F54-69305DD6859D"), Resources.DashboardAdminNotesAoaCrosslineCounting, CrosslineCountProviderId, true),
                CreateLastCountChart(Resources.DashboardChartTitleAoaCrosslineLatest, Resources.DashboardChartInfoTextAoaCrosslineCount, Resources.DashboardAdminNotesAoaCrosslineCounting, Guid.Parse("72E7139C-9395-4FB9-AED1-0139492DAC12"), CrosslineCountProviderId, true),
                CreateCountHistoryChart(Resources.DashboardChartTitleAoaOccupancyHistory, Guid.Parse("F8A3EFC5-D8AC-4A08-B7FD-5F48E28DA41E"), Resources.DashboardAdminNotesAoaOccupancy, OccupancyCountProviderId, false),
                CreateLastCountChart(Resources.DashboardChartTitleAoaOccupancyLatest, Resources.DashboardChartInfoTextAoaOccupancyCount, Resources.DashboardAdminNotesAoaOccupancy, Guid.Parse("312B0850-9B75-45D6-93EB-260CC22CF2CF"), OccupancyCountProviderId, false)
            };
        }

        /// <summary>
        /// Builds a stacked line chart over 5-minute bins with one series per object type. Values
        /// go through two summary levels: the last value per group, then a sum that forms the
        /// plotted value.
        /// </summary>
        private ChartTemplate CreateCountHistoryChart(string templateName, Guid id, string adminNotes, Guid dataProviderId, bool isRelativeCount)
        {
            // With isRelativeCount the relative count column gets a cumulative-sum rolling
            // transform; otherwise the provider's count column is used as is. For example,
            // crossline templates take the first branch and occupancy templates the second.
            var countColumn = isRelativeCount ? new TransformedColumn(AoaScenarioBaseDataProvider.ObjectCountRelativeColumn, 
                    new[] { new RollingTransform(RollingFunction.CumulativeSum) }) : 
                new TransformedColumn(AoaScenarioBaseDataProvider.ObjectCountColumn);

            // Takes the last value of countColumn within each group of the pass that produces it.
            var customSummaryColumn = new TransformedColumn(countColumn, new List<ITransform>
                {
                    new SummaryTransform(SummaryFunction.LastValue)
                });

            // Sums customSummaryColumn; this is the value column the chart plots.
            var minute5SummaryColumn = new TransformedColumn(customSummaryColumn, new List<ITransform>
                {
                    new SummaryTransform(SummaryFunction.Sum)
                });

            // Groups by object type alone and produces countColumn, so the rolling column exists
            // before any time binning.
            var firstTransformPass = new TransformPass(
                new[] { ObjectTypeColumn },
                new[] { countColumn });

            // Groups by 5-minute bin and object type and produces customSummaryColumn from
            // countColumn.
            var secondTransformPass = new TransformPass(
                new[] { Minutes5Column, ObjectTypeColumn },
                new[] { customSummaryColumn });

            List<TransformPass> transformPasses;
            // For plain counts only the second pass is used. For relative counts the first pass
            // must come before the second, because the second pass summarizes the column the first
            // one produces.
            if (!isRelativeCount)
            {
                transformPasses = new List<TransformPass>{ secondTransformPass };
            }
            else
            {
                transformPasses = new List<TransformPass> { firstTransformPass, secondTransformPass };
            }

            // One component in the primary placement: the 5-minute bin is the axis, the summed
            // value is the height, and object type splits the series.
            var chartComponents = new List<ChartComponent>
            {
                new StackedCartesianChart(Minutes5Column, minute5SummaryColumn, ObjectTypeColumn,
                    VisualizationType.Line,
                    placement: ChartPlacement.Primary,
                    transformPasses: transformPasses
                ),
            };

            // Each template gets its own filter option list and two tags: Aoa plus the tag chosen
            // from the provider id. A provider id with no matching tag throws here.
            return new ChartTemplate(templateName, id, dataProviderId, chartComponents,
                adminNotes: adminNotes, 
                filterOptions: GetObjectTypeFilterTemplates(),
                tags: new[] 
                { 
                    TemplateTag.Aoa, 
                    GetTemplateTagFromDataProviderId(dataProviderId),
                });
        }

        /// <summary>
        /// Builds a latest-count template from three components over one total column: a big
        /// number, an absolute trend comparison using the five-minute threshold, and a tooltip
        /// list.
        /// </summary>
        private ChartTemplate CreateLastCountChart(string templateName, string defaultInfoText, string adminNotes, Guid id, Guid dataProviderId, bool isRelativeCount)
        {
            // Same base choice as the history chart: cumulatively summed relative counts for
            // crossline, plain counts for occupancy.
            var baseColumn = isRelativeCount ? new TransformedColumn(AoaScenarioBaseDataProvider.ObjectCountRelativeColumn, 
                    new[] { new RollingTransform(RollingFunction.CumulativeSum) }) : 
                new TransformedColumn(AoaScenarioBaseDataProvider.ObjectCountColumn);

            var customSummaryColumn = new TransformedColumn(baseColumn, 
                new List<ITransform>
                {
                    new SummaryTransform(SummaryFunction.LastValue)
                });

            // Sums the per-group last values; every component of this template displays this
            // column.
            var totalCountColumn = new TransformedColumn(customSummaryColumn, new List<ITransform>
                {
                    new SummaryTransform(SummaryFunction.Sum)
                });

            // One pass grouped by object type and source, with no time bin. For example, two
            // sources whose last counts for one object type are 3 and 4 give a total of 7.
            var transformPasses = new[]
            {
                new TransformPass(new[] { ObjectTypeColumn, SourceColumn }.ToList(),
                    new[]
                    {
                        customSummaryColumn
                    }.ToList())
            }.ToList();

            // The big number has no extra filter, while the trend and the tooltip list carry
            // PrevLast5MinutesFilter. All three share the same transformPasses list instance.
            var chartComponents = new List<FilteredChartComponent>
            {
                new FilteredChartComponent(new BigNumber(totalCountColumn, transformPasses: transformPasses)),
                new FilteredChartComponent(new TrendComparison(totalCountColumn, TrendFunction.Absolute, Minutes5TrendThreshold, transformPasses: transformPasses), 
                    PrevLast5MinutesFilter),
                new FilteredChartComponent(new ListChart(totalCountColumn, ChartPlacement.TooltipPrimary, Resources.DashboardChartTooltipPreviousCountAoa, transformPasses), 
                    PrevLast5MinutesFilter),
            };

            // Unlike the history chart, this template also carries the default info text passed in
            // from GetTemplates.
            return new ChartTemplate(templateName, id, dataProviderId, chartComponents,
                adminNotes: adminNotes,
                defaultInfoText: defaultInfoText,
                filterOptions: GetObjectTypeFilterTemplates(), 
                tags: new[] 
                {
                    TemplateTag.Aoa, 
                    GetTemplateTagFromDataProviderId(dataProviderId),
                });
        }

        /// <summary>
        /// Maps the two provider ids built at type initialization to their tags by Guid equality.
        /// </summary>
        private TemplateTag GetTemplateTagFromDataProviderId(Guid dataProviderId)
        {
            if (dataProviderId.Equals(CrosslineCountProviderId))
            {
                return TemplateTag.CrosslineCounting;
            }
            if (dataProviderId.Equals(OccupancyCountProviderId))
            {
                return TemplateTag.Occupancy;
            }

            // Any other provider id throws, so a new provider passed to either builder needs a
            // branch here first.
            throw new NotImplementedException($"No matching {nameof(TemplateTag)} for data provider ({dataProviderId})");
        }

        /// <summary>
        /// Returns a collection of filter options corresponding to the object types.
        /// </summary>
        private IList<FilterOption> GetObjectTypeFilterTemplates()
        {
            // The "all" option keeps six object types, Human plus the five vehicle types, as a pre
            // filter on the provider's object-type column.
            var knownObjectTypesFilters = new List<IFilter> 
            {
                new InListFilter(
                    AoaScenarioBaseDataProvider.ObjectTypeColumn,
                    new List<object>
                    {
                        ObjectClassTypeDescription.AsDisplayString(ObjectClassType.Human),
                        ObjectClassTypeDescription.AsDisplayString(ObjectClassType.Vehicle),
                        ObjectClassTypeDescription.AsDisplayString(ObjectClassType.Car),
                        ObjectClassTypeDescription.AsDisplayString(ObjectClassType.Bus),
                        ObjectClassTypeDescription.AsDisplayString(ObjectClassType.Bike),
                        ObjectClassTypeDescription.AsDisplayString(ObjectClassType.Truck)
                    }, FilterType.Pre)
            };
            // Each single-type option uses an EqualsFilter on the same column, with the type's
            // display string as the value, also as a pre filter.
            var videoAnalyticsHumanFilter = new EqualsFilter(AoaScenarioBaseDataProvider.ObjectTypeColumn,
                ObjectClassTypeDescription.AsDisplayString(ObjectClassType.Human),
                false, FilterType.Pre);
            // Vehicle group: the same list as the "all" option without Human.
            var videoAnalyticsVehicleFilter = new List<IFilter>
            {
                new InListFilter(
                    AoaScenarioBaseDataProvider.ObjectTypeColumn,
                    new List<object>
                    {
                        ObjectClassTypeDescription.AsDisplayString(ObjectClassType.Vehicle),
                        ObjectClassTypeDescription.AsDisplayString(ObjectClassType.Car),
                        ObjectClassTypeDescription.AsDisplayString(ObjectClassType.Bus),
                        ObjectClassTypeDescription.AsDisplayString(ObjectClassType.Bike),
                        ObjectClassTypeDescription.AsDisplayString(ObjectClassType.Truck)
                    }, FilterType.Pre)
            };
            var videoAnalyticsCarFilter = new EqualsFilter(AoaScenarioBaseDataProvider.ObjectTypeColumn,
                ObjectClassTypeDescription.AsDisplayString(ObjectClassType.Car),
                false, FilterType.Pre);
            var videoAnalyticsTruckFilter = new EqualsFilter(AoaScenarioBaseDataProvider.ObjectTypeColumn,
                ObjectClassTypeDescription.AsDisplayString(ObjectClassType.Truck),
                false, FilterType.Pre);
            var videoAnalyticsBusFilter = new EqualsFilter(AoaScenarioBaseDataProvider.ObjectTypeColumn,
                ObjectClassTypeDescription.AsDisplayString(ObjectClassType.Bus),
                false, FilterType.Pre);
            var videoAnalyticsBikeFilter = new EqualsFilter(AoaScenarioBaseDataProvider.ObjectTypeColumn,
                ObjectClassTypeDescription.AsDisplayString(ObjectClassType.Bike),
                false, FilterType.Pre);


            // Each option pairs a localized label with a fixed id from KnownFilterIds and its
            // filter list.
            var videoAnalyticsKnownTypesFilterOption = new FilterOption(Resources.VideoAnalyticsFilterAll, KnownFilterIds.VideoAnalyticsKnownTypesFilterId, knownObjectTypesFilters);
            var videoAnalyticsHumanFilterOption = new FilterOption(Resources.VideoAnalyticsFilterHuman, KnownFilterIds.VideoAnalyticsHumanFilterId, new[] { videoAnalyticsHumanFilter });
            var videoAnalyticsAllVehicleTypesFilterOption = new FilterOption(Resources.VideoAnalyticsFilterAllVehicles, KnownFilterIds.VideoAnalyticsAllVehicleTypesFilterId, videoAnalyticsVehicleFilter);
            var videoAnalyticsCarFilterOption = new FilterOption(Resources.VideoAnalyticsFilterCar, KnownFilterIds.VideoAnalyticsCarFilterId, new[] { videoAnalyticsCarFilter });
            var videoAnalyticsTruckFilterOption = new FilterOption(Resources.VideoAnalyticsFilterTruck, KnownFilterIds.VideoAnalyticsTruckFilterId, new[] { videoAnalyticsTruckFilter });
            var videoAnalyticsBusFilterOption = new FilterOption(Resources.VideoAnalyticsFilterBus, KnownFilterIds.VideoAnalyticsBusFilterId, new[] { videoAnalyticsBusFilter });
            var videoAnalyticsBikeFilterOption = new FilterOption(Resources.VideoAnalyticsFilterBike, KnownFilterIds.VideoAnalyticsBikeFilterId, new[] { videoAnalyticsBikeFilter });

            // Options appear in this order: all types, human, all vehicles, then car, truck, bus
            // and bike. Every call builds a fresh array and fresh filters.
            return new[]
            {
                videoAnalyticsKnownTypesFilterOption,
                videoAnalyticsHumanFilterOption,
                videoAnalyticsAllVehicleTypesFilterOption,
                videoAnalyticsCarFilterOption,
                videoAnalyticsTruckFilterOption,
                videoAnalyticsBusFilterOption,
                videoAnalyticsBikeFilterOption,
            };
        }
    }
}
