/*
 * Runs one metadata search over a set of devices and reports which parsed events match a list of
 * rules. StartAsync resets the per-device content and report, then awaits the reader. While the
 * reader runs, each metadata string goes through the reader's event into the parser. The parser's
 * simple-event callback fires synchronously inside Parse, tests the event against the rules and
 * raises OnMatch for the first hit. After reading ends, the searched ranges, event counts and
 * parse errors gathered for each device are copied into the returned report.
 */
using Telvonex.OptimizerCommon.Metadata.Source;
using Telvonex.LoggerRegistryConfig;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using VideoOS.Platform;

namespace Telvonex.OptimizerCommon.Metadata.EventSearch
{
    internal class EventSearcher
    {
        private readonly MetadataParser metadataParser;
        private readonly IMetadataReader metadataReader;
        private SearchReport searchReport;

        public Dictionary<DeviceId, MetadataContent> MetadataContents { get; private set; } = new Dictionary<DeviceId, MetadataContent>();

        public EventSearcher(IMetadataReader metadataReader)
        {
            metadataParser = new MetadataParser();
            metadataParser.OnSimpleEvent += new System.EventHandler<SimpleEventDataEventArgs>(MetadataParser_OnSimpleEvent);
            this.metadataReader = metadataReader;
            metadataReader.OnMetadata += new System.EventHandler<MetadataEventArgs>(MetadataReader_OnMetadata);
        }

        public virtual event MatchEventHandler OnMatch;

        public virtual IList<EventRule> EventRules { get; set; }

        public virtual async Task<SearchReport> StartAsync(SearchParameters searchParameters,
            CancellationToken ct = new CancellationToken())
        {
            // Every requested device gets a fresh, empty content entry here. The metadata handler
            // adds to these entries by key, so a device missing from this map would make that
            // handler throw.
            MetadataContents = searchParameters.DeviceParameters.ToDictionary(
                p => p.DeviceId, d => new MetadataContent());
            searchReport = new SearchReport(searchParameters.DeviceParameters.Select(d => d.Device));
            var searchedRangeCollection = await metadataReader.StartAsync(searchParameters, ct);
            foreach (var item in searchedRangeCollection)
            {
                var deviceId = item.Key;
                var timeRangeCollection = item.Value;

                if (timeRangeCollection.IsEmpty)
                {
                    searchReport.DeviceReports[deviceId].SearchedRange = TimeRange.Empty;
                }
                else
                {
                    // A DeviceReport holds only one searched range, so a device read over two time
                    // ranges makes the whole search fail after all reading has finished.
                    if (timeRangeCollection.Items.Count > 1)
                    {
                        throw new NotSupportedException("EventSearcher doesn't support multiple search ranges");
                    }

                    searchReport.DeviceReports[deviceId].SearchedRange = timeRangeCollection.Items.First();
                }
            }

            // metadataContents must be empty at start of each search
            foreach (var metadataContent in MetadataContents)
            {
                searchReport.DeviceReports[metadataContent.Key].EventCount = metadataContent.Value.EventCount;
                // Analytics count as found when at least one VideoAnalytics element was counted
                // across all of this device's parsed metadata.
                searchReport.DeviceReports[metadataContent.Key].FoundAnalytics = metadataContent.Value.AnalyticsCount > 0;

                if (metadataContent.Value.ErrorCount > 0)
                {
                    var deviceName = searchReport.DeviceReports[metadataContent.Key].DeviceName;
                    Log.Warn($"Parse errors ({metadataContent.Value.ErrorCount}) " +
                        $"occurred for {deviceName}: {metadataContent.Value.LastError}");
                }
            }

            return searchReport;
        }

        /// <summary>
        /// Rules are tried in list order, so when two rules fit one event the earlier one wins and
        /// the later one is never reported for that event.
        /// </summary>
        protected virtual void HandleSimpleEvent(SimpleEvent simpleEvent, Item source, object cookie)
        {
            // Send match for first matching event rule
            foreach (var eventRule in EventRules)
            {
                if (eventRule.Match(simpleEvent))
                {
                    SendMatch(simpleEvent, source, eventRule, cookie);
                    return;
                }
            }
        }

        protected void SendMatch(SimpleEvent simpleEvent, Item source, EventRule matchedRule, object cookie)
        {
            // The count is raised before subscribers are notified, so a handler that reads the
            // report already sees this match included.
            searchReport.DeviceReports[new DeviceId(source)].MatchCount++;
            OnMatch?.Invoke(this, new MatchEventArgs(
                simpleEvent.DeviceUtcTime, source, simpleEvent.Topic, simpleEvent.Data.Items, matchedRule, cookie));
        }

        [System.ComponentModel.Localizable(false)]
        private void MetadataReader_OnMetadata(object sender, MetadataEventArgs e)
        {
            // Rules must be set before any metadata arrives. This exception is thrown inside the
            // reader's event raise, so it propagates back out through the reader's
            // FireMetadataEvent call.
            if (EventRules == null)
            {
                throw new Exception("No event rules set");
            }

            var newMetadataContent = metadataParser.Parse(e.Data, e.VmsUtcTime, e.Device, e.Cookie);
            // Parse has already raised any matches by this point. Its returned counts are then
            // merged into the device's running total with MetadataContent's + operator.
            MetadataContents[new DeviceId(e.Device)] += newMetadataContent;
        }

        private void MetadataParser_OnSimpleEvent(object sender, SimpleEventDataEventArgs e)
        {
            HandleSimpleEvent(e.SimpleEvent, e.Device, e.Cookie);
        }
    }

    internal class MatchEventArgs : EventArgs
    {
        public MatchEventArgs(DateTime timestamp, Item metadataItem, string eventTopic, List<SimpleItem> simpleItems, EventRule matchedRule, object cookie)
        {
            Timestamp = timestamp;
            MetadataItem = metadataItem;
            EventTopic = eventTopic;
            SimpleItems = simpleItems;
            MatchedRule = matchedRule;
            Cookie = cookie;
        }

        public DateTime Timestamp { get; }
        public Item MetadataItem { get; }
        public string EventTopic { get; }
        public List<SimpleItem> SimpleItems { get; }
        public EventRule MatchedRule { get; }
        public object Cookie { get; }
    }
}
