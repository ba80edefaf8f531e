/*
 * The platform calls Search on its own thread for each query. Search keeps only the filters that
 * hold criteria values, turns them into one event rule per suitable container ACAP, and hands
 * these to the shared EventSearcher. It then blocks until the searcher finishes. While it runs,
 * every match comes back through EventSearcher_OnMatch and becomes a clip result for the session.
 * After a search that was not cancelled, the device reports decide whether the shared notification
 * shows a warning or is hidden.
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

namespace Telvonex.SearchAgents.Container
{
    /// <summary>
    /// Search definition for container code events. It turns the active filters into event rules
    /// and reports each metadata match as a clip result.
    /// </summary>
    public class ContainerSearchDefinition : SearchDefinition, IDisposable
    {
        /// <summary>
        /// Lives as long as the definition and is reused by every search; Close and Dispose both
        /// hide it.
        /// </summary>
        private readonly SmartClientNotification notification;
        private readonly EventSearcher eventSearcher;
        private readonly IFilterService filterService = new FilterService();

        [Localizable(false)]
        private readonly string eventName = "Container";

        public ContainerSearchDefinition(SearchScope searchScope) : base(searchScope)
        {
            notification = new SmartClientNotification(this);
            eventSearcher = new EventSearcher(new MetadataPlaybackReader());
            // Subscribed once in the constructor, so every later search delivers its matches
            // through the same handler.
            eventSearcher.OnMatch += EventSearcher_OnMatch;
        }

        public override void Close()
        {
            // Hidden before the base close, so no warning stays up after the search view is gone.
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

                // A filter counts as active only if the criteria hold at least one value for it.
                var activeFilters = ContainerSearchFilterList.GetList()
                    .Where(filter => SearchCriteria.GetFilterValues(filter).Any()).ToList();

                Log.Info($"New container search: [{searchTimeRange}] Active filters: {activeFilters.Count}");

                // The rules are set on the shared searcher before it starts, replacing those of
                // the previous search.
                SetContainerFilter(activeFilters);

                // Result blocks this thread until the searcher is done. Any fault comes back
                // wrapped in an AggregateException and is handled below.
                var searchReport = eventSearcher.StartAsync(parameters, cancellationToken).Result;
                if (!cancellationToken.IsCancellationRequested)
                {
                    Log.Info($"Container search complete. {searchReport}");
                    // The warning check runs only for a full search; a cancelled one only logs its
                    // partial report.
                    CheckForConfigurationProblemsAsync(searchReport).Track(Tracker.Instance, "Check For Metadata Configuration Problems");
                }
                else
                {
                    Log.Debug($"Intermediate search report: {searchReport}");
                }
            }
            catch (Exception ex)
            {
                if (ex is AggregateException aggregateEx)
                {
                    // Flatten followed by InnerException gives the first real cause. For example,
                    // an AggregateException wrapping another one that wraps a TimeoutException
                    // reports the TimeoutException.
                    ex = aggregateEx.Flatten().InnerException;
                }
                Tracker.Instance.TrackError("Container Search Error", ex);
                FireErrorOccurredEvent(sessionId, new OptimizerSearchError(ex));
            }
        }

        /// <summary>
        /// Builds one rule per container ACAP that supports every active filter.
        /// </summary>
        private void SetContainerFilter(List<CustomSearchFilter> activeFilters)
        {
            var eventRules = new List<EventRule>();

            foreach (var acapDefinition in ContainerAcapList.GetList())
            {
                // An ACAP that cannot serve every active filter gets no rule; if none qualify,
                // EventRules becomes an empty list.
                if (filterService.IsAcapCompatible(acapDefinition, activeFilters))
                {
                    var conditions = new List<ICondition>();
                    foreach (var filter in activeFilters)
                    {
                        var metadataKey = filterService.GetAcapFilterDefinition(acapDefinition, filter.FilterType).MetadataKey;
                        var filterValues = filterService.GetFilterStringValues(SearchCriteria, filter, acapDefinition.AcapType);
                        // A filter with no string values for this ACAP type adds no condition, so
                        // a rule can have an empty condition list.
                        if (filterValues.Any())
                        {
                            conditions.Add(new StringCondition(metadataKey, filterValues, true, true));
                        }
                    }
                    eventRules.Add(new EventRule(eventName, acapDefinition.EventTopic, null, conditions));
                }
            }

            eventSearcher.EventRules = eventRules;
        }

        [Localizable(false)]
        private Guid MakeResultId(Item item, DateTime triggerTime, string resultString)
        {
            // The id comes from the device's object id, the trigger time in round-trip "o" format
            // and the code. The same match therefore gets the same Guid in every search, and a
            // null code adds empty text.
            return HashUtil.GetGuid($"TelvonexContainer:{item.FQID.ObjectId}:{triggerTime:o}:{resultString}");
        }

        private Task CheckForConfigurationProblemsAsync(SearchReport searchReport)
        {
            var warningMessage = string.Empty;

            // The checks run in order. No device reports means no metadata was found; otherwise,
            // any device that found analytics gives the analytics warning.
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
                notification.Show(string.Format(Resources.ContainerErrorNotification, warningMessage), SmartClientMessageDataType.Warning);
            }
            else
            {
                // With no warning the notification is hidden, which clears a warning left by an
                // earlier search.
                notification.Hide();
            }

            // All the work is done synchronously; the returned task is already complete.
            return Task.CompletedTask;
        }

        private void EventSearcher_OnMatch(object sender, MatchEventArgs e)
        {
            var triggerTime = e.Timestamp;
            // The container code is the title, or null if the event has none.
            var containerCode = e.SimpleItems.FirstOrDefault(i => i.Name == ContainerAcapList.KeyContainerCode)?.Value;
            var resultId = MakeResultId(e.MetadataItem, triggerTime, containerCode);
            // Null if the event topic matches no listed container ACAP.
            var acapDefinition = ContainerAcapList.GetList().FirstOrDefault(a => a.EventTopic.Equals(e.EventTopic));

            var searchResultData = new AcapSearchResultData(resultId, e.SimpleItems, acapDefinition)
            {
                Title = containerCode,
                Item = DeviceItem.GetFirstRelatedCamera(e.MetadataItem),
                RelatedItems = null,
                BeginTime = triggerTime - TimeSpan.FromSeconds(5),
                TriggerTime = triggerTime,
                EndTime = triggerTime + TimeSpan.FromSeconds(5)
            };

            // The match's Cookie is unboxed as the session Guid that the results belong to.
            FireSearchResultsReadyEvent((Guid)e.Cookie, new[] { searchResultData });
        }
    }
}
