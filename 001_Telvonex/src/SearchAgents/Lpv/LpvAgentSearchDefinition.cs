/*
 * Runs a license-plate vehicle search over metadata devices and turns matching metadata events
 * into search results. Search collects the filters that have values, has SetLprFilter build one
 * event rule per compatible ACAP definition, gives those rules to the LpvEventSearcher and blocks
 * until it finishes. Matches arrive through EventSearcher_OnMatch, which builds a result with an
 * id derived from camera, time and plate, and fires it under the Guid carried in the event's
 * cookie. After a search that was not cancelled, it records telemetry and shows or hides a
 * configuration warning based on the device reports.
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
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using VideoOS.Platform;
using VideoOS.Platform.Messaging;
using VideoOS.Platform.Search;

namespace Telvonex.SearchAgents.Lpv
{
    public class LpvAgentSearchDefinition : SearchDefinition, IDisposable
    {
        /// <summary>
        /// Shown or hidden by CheckForConfigurationProblemsAsync, hidden again on Close and
        /// disposed in Dispose.
        /// </summary>
        private readonly SmartClientNotification notification;
        /// <summary>
        /// One searcher serves every search of this definition; SetLprFilter replaces its
        /// EventRules each time and OnMatch is subscribed once, in the constructor.
        /// </summary>
        private readonly LpvEventSearcher eventSearcher;
        private readonly IFilterService filterService = new FilterService();

        /// <summary>
        /// Used as the name of every EventRule built in SetLprFilter.
        /// </summary>
        [Localizable(false)] 
        private readonly string eventName = "LPR";

        public LpvAgentSearchDefinition(SearchScope searchScope) : base(searchScope)
        {
            notification = new SmartClientNotification(this);
            // The searcher gets the same ACAP list that SetLprFilter and the match handlers read
            // again.
            eventSearcher = new LpvEventSearcher(new MetadataPlaybackReader(), LpvAcapList.GetList());
            eventSearcher.OnMatch += EventSearcher_OnMatch;
        }

        public override void Close()
        {
            // Hides any warning from the last search before the base class closes the definition.
            notification.Hide();

            base.Close();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                notification.Dispose();
            }
        }

        protected override void Search(Guid sessionId, DateTime from, DateTime to, IEnumerable<Item> items, CancellationToken cancellationToken)
        {
            try
            {
                var searchTimeRange = new TimeRange(from, to);
                var parameters = new SearchParameters(DeviceItem.GetMetadataDevices(items), searchTimeRange, false, sessionId);

                // A filter counts as active only when SearchCriteria holds at least one value for
                // it, which GetActiveFilterInfo depends on when it calls First().
                var activeFilters = CustomLpvSearchFilterList.GetList()
                    .Where(filter => SearchCriteria.GetFilterValues(filter).Any()).ToList();

                var logInfo = GetLogInfo(activeFilters);
                Log.Info($"New vehicle search: [{searchTimeRange}] Active filters: {logInfo}");

                // SetLprFilter replaces the searcher's rules, so it runs before StartAsync for
                // this search to use the current criteria.
                SetLprFilter(activeFilters);

                // Result blocks this thread until the search task ends; a fault in the task
                // surfaces here as an AggregateException.
                var searchReport = eventSearcher.StartAsync(parameters, cancellationToken).Result;
                // A cancelled search skips telemetry and the configuration check; its partial
                // report is only logged at debug level.
                if (!cancellationToken.IsCancellationRequested)
                {
                    TrackSearch(searchTimeRange, searchReport, activeFilters);
                    Log.Info($"Vehicle search complete (centralized). {searchReport}");
                    CheckForConfigurationProblemsAsync(searchReport).Track(Tracker.Instance, "Check For Metadata Configuration Problems");
                }
                else
                {
                    Log.Debug($"Intermediate search report: {searchReport}");
                }
            }
            catch (Exception ex)
            {
                if (ex is AggregateException aggregateEx) // Search based on async/await are often produce AggregateExceptions
                {
                    // Flatten then InnerException gives the first underlying exception, so
                    // tracking and the error event carry the real cause rather than the wrapper.
                    ex = aggregateEx.Flatten().InnerException;
                }
                Tracker.Instance.TrackError("LPV Search Error", ex);
                FireErrorOccurredEvent(sessionId, new OptimizerSearchError(ex));
            }
        }

        /// <summary>
        /// ACAPs not compatible with the active filters get no rule; if none is compatible the
        /// searcher receives an empty rule list. Each rule holds a plate condition when a plate was
        /// entered, plus one condition per active filter that yields values for that ACAP type.
        /// </summary>
        private void SetLprFilter(List<CustomSearchFilter> activeFilters)
        {
            var eventRules = new List<EventRule>();
            var lpValue = GetLpValue();

            foreach (var acapDefinition in LpvAcapList.GetList())
            {
                if (filterService.IsAcapCompatible(acapDefinition, activeFilters))
                {
                    var conditions = new List<ICondition>();
                    if (!string.IsNullOrEmpty(lpValue))
                    {
                        // The plate condition uses the metadata key this ACAP defines for its
                        // license-plate filter.
                        var lpKey = filterService.GetAcapFilterDefinition(acapDefinition, SearchFilterType.LicensePlate).MetadataKey;
                        conditions.Add(new StringCondition(lpKey, lpValue, true, true));
                    }
                    foreach (var filter in activeFilters)
                    {
                        var metadataKey = filterService.GetAcapFilterDefinition(acapDefinition, filter.FilterType).MetadataKey;
                        var filterValues = filterService.GetFilterStringValues(SearchCriteria, filter, acapDefinition.AcapType);
                        // Filters that give no values for this ACAP type add no condition, which
                        // leaves that trait unrestricted. A direction matches whole, so that "1"
                        // does not also match "-1".
                        if (filterValues.Any())
                        {
                            conditions.Add(new StringCondition(metadataKey, filterValues, filter.FilterType != SearchFilterType.Direction, true));
                        }
                    }
                    // The rule's topic is the ACAP's event topic, which EventSearcher_OnMatch
                    // later uses to find the ACAP again.
                    eventRules.Add(new EventRule(eventName, acapDefinition.EventTopic, null, conditions));
                }
            }

            eventSearcher.EventRules = eventRules;
        }

        private string GetLpValue()
        {
            // Only the first plate value is used; with no plate value the result is an empty
            // string, which SetLprFilter and GetActiveFilterInfo treat as no plate.
            return VehicleSearchFilterCategory.GetLicensePlateFilterValue(SearchCriteria)?.FirstOrDefault()?.LicensePlate ?? string.Empty;
        }

        [Localizable(false)]
        private Dictionary<string, string> GetActiveFilterInfo(List<CustomSearchFilter> activeFilters)
        {
            var lpValue = GetLpValue();
            // Keys are filter names, so two active filters with the same name would make
            // ToDictionary throw; each entry shows only the filter's first value.
            var info = activeFilters.ToDictionary(filter => filter.Name,
                                                  filter => filter.GetDisplayValue(SearchCriteria.GetFilterValues(filter).First()));
            if (!string.IsNullOrEmpty(lpValue))
            {
                // The indexer overwrites rather than throws if a filter is already named "License
                // plate".
                info["License plate"] = lpValue;
            }
            return info;
        }

        [Localizable(false)]
        private string GetLogInfo(List<CustomSearchFilter> activeFilters)
        {
            var activeFilterInfo = GetActiveFilterInfo(activeFilters);
            return activeFilterInfo.Any() 
                ? string.Join(" ", activeFilterInfo.Select(f => $"<{f.Key} = {f.Value}>")) : "<none>";
        }

        [Localizable(false)]
        private Guid MakeResultId(Item item, DateTime triggerTime, string resultString) {
            // The key joins the metadata item's object id, the trigger time in round-trip format
            // and the plate, so matches agreeing in all three build the same key string and so the
            // same Guid input.
            return HashUtil.GetGuid($"TelvonexLPV:{item.FQID.ObjectId}:{triggerTime:o}:{resultString}");
        }

        private Task CheckForConfigurationProblemsAsync(SearchReport searchReport)
        {
            var warningMessage = string.Empty;

            // A report with no devices wins over the analytics check; otherwise any device with
            // FoundAnalytics set raises the analytics warning, and with neither the notification
            // is hidden.
            if (searchReport.DeviceReports.Count == 0)
            {
                warningMessage = Resources.DevicesHaveNoMetadata;
            }
            else if (searchReport.DeviceReports.Any(d => d.Value.FoundAnalytics))
            {
                warningMessage = Resources.WarningAnalyticsOn;
            }

            if (!string.IsNullOrEmpty(warningMessage))
            {
                notification.Show(string.Format(Resources.LpvErrorNotification, warningMessage), SmartClientMessageDataType.Warning);
            }
            else
            {
                notification.Hide();
            }

            // All work above is synchronous, so an already completed task is returned.
            return Task.CompletedTask;
        }

        private void EventSearcher_OnMatch(object sender, MatchEventArgs e)
        {
            var triggerTime = e.Timestamp;
            // The plate can be null when no simple item carries a plate key; then the title is
            // null and the id key has an empty plate part.
            var licensePlate = GetLicensePlateValue(e);
            var resultId = MakeResultId(e.MetadataItem, triggerTime, licensePlate);
            // Null when no ACAP in the list has the event's topic.
            var acapDefinition = LpvAcapList.GetList().FirstOrDefault(a => a.EventTopic.Equals(e.EventTopic));

            // The result spans five seconds either side of the trigger, e.g. a trigger at 12:00:10
            // gives 12:00:05 to 12:00:15.
            var searchResultData = new AcapSearchResultData(resultId, e.SimpleItems, acapDefinition)
            {
                Title = licensePlate,
                Item = DeviceItem.GetFirstRelatedCamera(e.MetadataItem),
                RelatedItems = null,
                BeginTime = triggerTime - TimeSpan.FromSeconds(5),
                TriggerTime = triggerTime,
                EndTime = triggerTime + TimeSpan.FromSeconds(5)
            };

            FireSearchResultsReadyEvent((Guid)e.Cookie, new[] { searchResultData });
        }

        private string GetLicensePlateValue(MatchEventArgs e)
        {
            // Collects the plate metadata keys of every ACAP; filter definitions that are not
            // ExtendedAcapFilterDefinition drop out because the cast yields null.
            var lpKeys = LpvAcapList
                .GetList().SelectMany(a => a.FilterDefinitions)
                ?.Where(f => (f as ExtendedAcapFilterDefinition)?.FilterType == SearchFilterType.LicensePlate)
                ?.Select(lp => lp.MetadataKey);

            // The first simple item whose name is any plate key supplies the value.
            return e.SimpleItems
                .FirstOrDefault(i => lpKeys.Contains(i.Name))
                ?.Value;
        }

        [Localizable(false)]
        private void TrackSearch(TimeRange timeRange, SearchReport searchReport, List<CustomSearchFilter> activeFilters)
        {
            #pragma warning disable CA1031 // Do not catch general exception types. Using non-critical telemetry
            try
            {
                var activeFilterInfo = GetActiveFilterInfo(activeFilters);
                // Builds a JSON-like object by concatenation, e.g. {"Color":"Red","License
                // plate":"ABC123"}.
                var trackedData = "{" + string.Join(",", activeFilterInfo.Select(f => "\"" + f.Key + "\":\"" + f.Value + "\"")) + "}";
                var trackedAcaps = "[" + string.Join(",", eventSearcher.AcapsFound.Select(a => "\"" + a.ToString() + "\"")) + "]";

                Tracker.Instance.TrackEvent("Vehicle Search (centralized)",
                    new Dictionary<string, string>
                    {
                        { "Filters", trackedData },
                        { "Acaps", trackedAcaps }
                    },
                    new Dictionary<string, double>
                    {
                        { "MatchCount", searchReport.DeviceReports.Values.Sum(r => r.MatchCount) },
                        { "DeviceCount", searchReport.DeviceReports.Count },
                        { "TimeRangeDays", timeRange.Duration.TotalDays }
                    });
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackError("Vehicle Search Tracking Error", ex);
            }
            #pragma warning restore
        }
    }
}
