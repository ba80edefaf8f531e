/*
 * Runs a zone speed search over metadata devices. The active filters in the search criteria become
 * the conditions of one event rule. An event searcher then reads metadata playback over the
 * requested time range, and each match is turned into a search result and fired back. Search
 * blocks until the searcher finishes; unless the search was cancelled, it then records usage
 * telemetry and shows or hides a warning notification based on the per-device reports. SetFilters
 * must run before each StartAsync, because it replaces the rules the searcher uses.
 */
using Telvonex.ApplicationTracking;
using Telvonex.LoggerRegistryConfig;
using Telvonex.OptimizerCommon.Metadata;
using Telvonex.OptimizerCommon.Metadata.EventSearch;
using Telvonex.OptimizerCommon.Metadata.EventSearch.Acap;
using Telvonex.OptimizerCommon.Metadata.Source;
using Telvonex.OptimizerCommon.Tracking;
using Telvonex.OptimizerCommon.UI.Elements;
using Telvonex.OptimizerCommon.Util;
using Telvonex.OptimizerCommon.Util.Data;
using Telvonex.SearchAgents.Filters;
using Telvonex.SearchAgents.Metadata;
using Telvonex.SearchAgents.Properties;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using VideoOS.Platform;
using VideoOS.Platform.Messaging;
using VideoOS.Platform.Search;
using VideoOS.Platform.Search.Errors;
using VideoOS.Platform.Search.FilterValues;

namespace Telvonex.SearchAgents.SpeedSearch
{
    /// <summary>
    /// An implementation of SearchDefinition that handles the Telvonex Zone Speed Search.
    /// </summary>
    public class ZoneSpeedSearchDefinition : SearchDefinition, IDisposable
    {
        /// <summary>
        /// Looks up the ACAP filter definition for each filter type and extracts string filter
        /// values from the search criteria.
        /// </summary>
        private readonly IFilterService filterService = new FilterService();
        private readonly SmartClientNotification notification;
        private readonly EventSearcher eventSearcher;

        /// <summary>
        /// Creates a new <see cref="ZoneSpeedSearchDefinition" />.
        /// </summary>
        /// <param name="searchScope">The <see cref="SearchScope" />.</param>
        public ZoneSpeedSearchDefinition(SearchScope searchScope)
            : base(searchScope)
        {
            notification = new SmartClientNotification(this);
            eventSearcher = new EventSearcher(new MetadataPlaybackReader());
            // Every match the searcher raises during StartAsync is turned into a result by
            // EventSearcher_OnMatch.
            eventSearcher.OnMatch += EventSearcher_OnMatch;
        }

        /// <summary>
        /// Close the search definition.
        /// </summary>
        public override void Close()
        {
            // Removes any warning left by CheckForConfigurationProblemsAsync before the base class
            // closes the definition.
            notification.Hide();

            base.Close();
        }

        /// <summary>
        /// Releases the unmanaged resources and disposes of the managed resources.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Releases the unmanaged resources and optionally releases the managed resources.
        /// </summary>
        /// <param name="disposing">
        /// true to release both managed and unmanaged resources; false to release only unmanaged resources.
        /// </param>
        protected virtual void Dispose(bool disposing)
        {
            // The notification is the only resource this method releases.
            if (disposing)
                notification.Dispose();
        }

        /// <summary>
        /// Initiate search asynchronous. When results are identified then send back through the SearchResultsReadyEvent.
        /// Send any errors identified to the user through the ErrorOccurredEvent
        /// </summary>
        /// <param name="sessionId">Session ID for searching. Must be sent back with ResultsReady</param>
        /// <param name="from">Start time for the search.</param>
        /// <param name="to">End time for the search.</param>
        /// <param name="items">References to the items to be searching. Defined by the Item extension.</param>
        /// <param name="cancellationToken">Token that is set "IsCancelled == true" when the search is cancelled.
        /// Check using the IsCancellationRequested.</param>
        protected override void Search(Guid sessionId, DateTime from, DateTime to, IEnumerable<Item> items, CancellationToken cancellationToken)
        {
            try
            {
                var timeRange = new TimeRange(from, to);
                // GetMetadataDevices narrows the selected items to their metadata devices, which
                // are what the searcher reads.
                var searchParameters = new SearchParameters(DeviceItem.GetMetadataDevices(items), timeRange, false, sessionId);

                Log.Info(string.Format(null, "New speed search: [{0}] Active filters: {1}", timeRange, GetActiveFiltersString()));

                // Must come before StartAsync, because it replaces the searcher's EventRules with
                // rules built from the current criteria.
                SetFilters();
                // Result blocks this thread until the search completes or is cancelled, and any
                // failure arrives wrapped in an AggregateException.
                var searchReport = eventSearcher.StartAsync(searchParameters, cancellationToken).Result;

                // On cancellation the partial report is only logged, so no telemetry is recorded
                // and no configuration warning is shown.
                if (cancellationToken.IsCancellationRequested)
                {
                    Log.Debug(string.Format(null, "Intermediate search report: {0}", searchReport));
                }
                else
                {
                    TrackSearch(timeRange, searchReport);
                    Log.Info(string.Format(null, "Speed search complete. {0}", searchReport));
                    // The returned task is already complete, because the check runs synchronously;
                    // Track attaches tracking under the given name.
                    CheckForConfigurationProblemsAsync(searchReport).Track(Tracker.Instance, "Check For Metadata Configuration Problems");
                }
            }
            catch (Exception ex)
            {
                // Flatten collapses nested aggregates, and InnerException then gives the first
                // underlying exception, so the user and the tracker see the real cause rather than
                // the wrapper.
                if (ex is AggregateException aggregateException)
                    ex = aggregateException.Flatten().InnerException;
                Tracker.Instance.TrackError("Zone Speed Search Error", ex);
                FireErrorOccurredEvent(sessionId, new OptimizerSearchError(ex));
            }
        }



        [Localizable(false)]
        private string GetActiveFiltersString()
        {
            var sb = new StringBuilder();
            foreach (var activeFilter in GetActiveFiltersAndValues())
            {
                sb.Append(string.Format(null, "<{0} = {1}>", activeFilter.Key, activeFilter.Value));
            }
            return sb.Length > 0 ? sb.ToString() : "<none>";
        }

        private IDictionary<SearchFilterType, string> GetActiveFiltersAndValues()
        {
            var retVal = new Dictionary<SearchFilterType, string>();

            // A filter counts as active only when the criteria hold at least one value for it. Its
            // display values are joined with " | ", so the values 10 and 20 give "10 | 20". Two
            // filters sharing a FilterType would make Add throw.
            foreach (CustomSearchFilter filter in ZoneSpeedSearchData.FilterList)
            {
                ReadOnlyCollection<FilterValueBase> filterValues = SearchCriteria.GetFilterValues(filter);
                if (filterValues.Any())
                {
                    retVal.Add(filter.FilterType, string.Join(" | ", filterValues.Select(v => filter.GetDisplayValue(v))));
                }
            }

            return retVal;
        }

        [Localizable(false)]
        private void SetFilters()
        {
            var eventRules = new List<EventRule>();
            var conditions = new List<ICondition>();
            // Skips filters without values, so an unset filter adds no condition.
            var activeFilters = ZoneSpeedSearchData.FilterList.Where(filter => SearchCriteria.GetFilterValues(filter).Any()).ToList();
            foreach (var filter in activeFilters)
            {
                // The ACAP definition maps the filter type to the metadata key that the condition
                // tests.
                var acapFilterDefinition = filterService.GetAcapFilterDefinition(ZoneSpeedSearchData.AcapDefinition, filter.FilterType);
                var metadataKey = acapFilterDefinition.MetadataKey;
                if (filter is NumericRangeFilter)
                {
                    var values = SearchCriteria.GetFilterValues(filter);
                    // Only the first range value is used. Cast throws if any value is not a
                    // DoubleRangeFilterValue.
                    var filterValue = values?.Cast<DoubleRangeFilterValue>()?.FirstOrDefault();
                    if (filterValue != null)
                    {
                        // When the filter has a unit converter, the bounds are converted from
                        // display units to the units stored in the metadata; otherwise they are
                        // passed through unchanged.
                        if (acapFilterDefinition.Converter is UnitConverter unitConverter)
                        {
                            conditions.Add(new NumericCondition(
                                metadataKey,
                                unitConverter.ConvertFromDisplayValue(filterValue.Low),
                                unitConverter.ConvertFromDisplayValue(filterValue.High)));
                        }
                        else
                        {
                            conditions.Add(new NumericCondition(
                                metadataKey,
                                filterValue.Low,
                                filterValue.High));
                        }
                    }
                }
                else
                {
                    // Text filters match on a partial, case-insensitive basis against any of the
                    // given strings.
                    var filterStringValues = filterService.GetFilterStringValues(SearchCriteria, filter, AcapType.SpeedMonitor);
                    if (filterStringValues.Any())
                        conditions.Add(new StringCondition(
                            metadataKey,
                            filterStringValues,
                            partialMatch: true,
                            ignoreCase: true));
                }
            }

            // A single rule on the ACAP event topic is always added. When no filter is active, its
            // condition list is empty.
            eventRules.Add(new EventRule(
                "SpeedFilterRule",
                ZoneSpeedSearchData.AcapDefinition.EventTopic,
                null,
                conditions));

            // Replaces the rules from any earlier search on the same searcher.
            eventSearcher.EventRules = eventRules;
        }

        [Localizable(false)]
        private Guid MakeResultId(Item item, DateTime triggerTime, string resultString)
        {
            // The ID text combines the metadata item's object ID, the trigger time in round-trip
            // "o" format and the result string, so a match that differs in any of these hashes
            // from different text.
            return HashUtil.GetGuid(string.Format(
                null,
                "TelvonexZoneSpeed:{0}:{1:o}:{2}",
                item.FQID.ObjectId,
                triggerTime,
                resultString));
        }

        private Task CheckForConfigurationProblemsAsync(SearchReport searchReport)
        {
            var message = string.Empty;

            // No device reports means none of the searched devices yielded metadata.
            if (searchReport.DeviceReports.Count == 0)
                message = Resources.DevicesHaveNoMetadata;

            var deviceReportsWithAnalytics = searchReport.DeviceReports.Where(d => d.Value.FoundAnalytics);
            // Setting this requires at least one report, so it never competes with the no-metadata
            // message above.
            if (deviceReportsWithAnalytics.Any())
                message = Resources.WarningAnalyticsOn;

            if (!string.IsNullOrEmpty(message))
            {
                notification.Show(
                    $"{Resources.SpeedSearchAgentDisplayName}: {message}",
                    SmartClientMessageDataType.Warning,
                    null);
            }
            else
            {
                // Hiding when nothing is wrong clears a warning left by an earlier search.
                notification.Hide();
            }
            // All work above is synchronous, so a completed task is returned.
            return Task.CompletedTask;
        }

        private void EventSearcher_OnMatch(object sender, MatchEventArgs e)
        {
            DateTime triggerTime = e.Timestamp;
            // Either value falls back to "N/A" when the match lacks the matching metadata key.
            var value = GetDisplayValueFromFilterType(SearchFilterType.ZoneMaxSpeed, e.SimpleItems);
            var speedZoneName = GetDisplayValueFromFilterType(SearchFilterType.SpeedZoneName, e.SimpleItems);
            // For example, a value of "50 km/h" and a zone of "North" give "50 km/h (North)".
            var resultString = $"{value} ({speedZoneName})";
            // The result spans 3 seconds either side of the trigger, a 6-second clip. The result
            // is shown on the first camera related to the metadata device.
            var searchResult = new AcapSearchResultData(MakeResultId(e.MetadataItem, triggerTime, resultString), e.SimpleItems, ZoneSpeedSearchData.AcapDefinition)
            {
                Title = resultString,
                Item = DeviceItem.GetFirstRelatedCamera(e.MetadataItem),
                RelatedItems = null,
                BeginTime = triggerTime - TimeSpan.FromSeconds(3),
                TriggerTime = triggerTime,
                EndTime = triggerTime + TimeSpan.FromSeconds(3)
            };
            // The match cookie is cast to the session Guid; a cookie of any other type throws
            // InvalidCastException.
            FireSearchResultsReadyEvent((Guid)e.Cookie, new[] { searchResult });
        }

        private string GetDisplayValueFromFilterType(SearchFilterType searchFilterType, List<SimpleItem> simpleItems)
        {
            var filterDefinitions = ZoneSpeedSearchData.AcapDefinition.FilterDefinitions.OfType<ExtendedAcapFilterDefinition>();
            var filterDefinition = filterDefinitions.FirstOrDefault(f => f.FilterType == searchFilterType);
            // If no definition exists for the type, MetadataKey is null, no name equals it, and
            // the method returns "N/A".
            var simpleItem = simpleItems.FirstOrDefault(i => i.Name.Equals(filterDefinition?.MetadataKey));
            if (simpleItem == null)
                return "N/A";
            // Converted values get a space and the display unit appended; unconverted values are
            // returned as stored.
            return filterDefinition.Converter is UnitConverter unitConverter
                ? $"{unitConverter.GetValue(simpleItem.Value)} {unitConverter.DisplayUnit}"
                : simpleItem.Value;
        }

        [Localizable(false)]
        private void TrackSearch(TimeRange timeRange, SearchReport searchReport)
        {
            try
            {
                // The JSON object is assembled by string concatenation: no active filters give
                // "{}", and two give {"A":"x","B":"y"}.
                var jsonString = "{";
                jsonString += string.Join(
                    ",",
                    GetActiveFiltersAndValues().Select(f => string.Format(null, @"""{0}"":""{1}""", f.Key, f.Value)));
                jsonString += "}";
                var customEvents = new Dictionary<string, string>()
                {
                    { "Filters",  jsonString },
                };

                // MatchCount is summed across all device reports. TimeRangeDays is fractional, so
                // a 12-hour search records 0.5.
                var customDims = new Dictionary<string, double>()
                {
                    { "MatchCount", searchReport.DeviceReports.Values.Sum(r => r.MatchCount) },
                    { "DeviceCount", searchReport.DeviceReports.Count },
                    { "TimeRangeDays", timeRange.Duration.TotalDays },
                };

                Tracker.Instance.TrackEvent(
                    "Zone Speed Search",
                    customEvents,
                    customDims);
            }
            catch (Exception ex)
            {
                // Telemetry failures are caught here, so they never surface as search errors.
                Tracker.Instance.TrackError("Zone Speed Search Tracking Error", ex);
            }
        }
    }
}
