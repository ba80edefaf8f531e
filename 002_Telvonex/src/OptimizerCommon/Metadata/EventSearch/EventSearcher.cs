/*
 * Runs a metadata search over a set of devices and raises OnMatch for each parsed event that
 * passes the rules. The reader pushes raw metadata through OnMetadata. The parser turns it into
 * content totals and raises OnSimpleEvent per event, and HandleSimpleEvent then picks the first
 * matching rule. StartAsync creates the per-device content and report entries these handlers write
 * to, so it must run before metadata arrives. After the reader finishes, it copies the searched
 * range and the counts into the report.
 */
using Telvonex.LoggerRegistryConfig;
using Telvonex.OptimizerCommon.Metadata.Source;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using VideoOS.Platform;
using Telvonex.OptimizerCommon.Util.Data;

namespace Telvonex.OptimizerCommon.Metadata.EventSearch
{
    [Localizable(false)]
    internal class EventSearcher
    {
        /// <summary>
        /// Raised once per matched event, from within the reader's metadata callback.
        /// </summary>
        public virtual event MatchEventHandler OnMatch;
        /// <summary>
        /// Checked in order and the first match wins; an empty list makes every event a match with
        /// a null rule.
        /// </summary>
        public virtual IList<EventRule> EventRules { get; set; } = new List<EventRule>();
        /// <summary>
        /// Running parse totals per device, replaced at each StartAsync.
        /// </summary>
        public Dictionary<DeviceId, MetadataContent> MetadataContents { get; private set; } = new Dictionary<DeviceId, MetadataContent>();


        private readonly MetadataParser metadataParser;
        private readonly IMetadataReader metadataReader;
        private SearchReport searchReport;

        /// <summary>
        /// Subscribes to both events here, but the device entries the handlers need only exist once
        /// StartAsync has run.
        /// </summary>
        public EventSearcher(IMetadataReader metadataReader)
        {
            metadataParser = new MetadataParser();
            metadataParser.OnSimpleEvent += MetadataParser_OnSimpleEvent;
            this.metadataReader = metadataReader;
            metadataReader.OnMetadata += MetadataReader_OnMetadata;
        }

        public virtual async Task<SearchReport> StartAsync(SearchParameters searchParameters, CancellationToken ct = default(CancellationToken))
        {
            // Both tables are keyed by the devices in the parameters; metadata or matches for any
            // other device fail on lookup.
            MetadataContents = searchParameters.DeviceParameters.ToDictionary(p => p.DeviceId, d => new MetadataContent());
            searchReport = new SearchReport(searchParameters.DeviceParameters.Select(d => d.Device));

            // The reader returns, per device, the time ranges it actually searched.
            foreach (var dr in await metadataReader.StartAsync(searchParameters, ct))
            {
                DeviceId deviceId = dr.Key;
                TimeRangeCollection timeRanges = dr.Value;
                // A device with no searched range is reported with TimeRange.Empty.
                if (timeRanges.IsEmpty)
                {
                    searchReport.DeviceReports[deviceId].SearchedRange = TimeRange.Empty;
                }
                else
                {
                    // Only one contiguous range per device is supported; more than one throws and
                    // aborts the search.
                    if (timeRanges.Items.Count > 1)
                        throw new NotSupportedException("EventSearcher doesn't support multiple search ranges");
                    searchReport.DeviceReports[deviceId].SearchedRange = timeRanges.Items.First();
                }
            }

            // Copies the totals gathered during parsing into each device report; FoundAnalytics is
            // true when any analytics content was parsed, and parse errors are logged as a warning
            // with the last error.
            foreach (var mc in MetadataContents)
            {
                searchReport.DeviceReports[mc.Key].EventCount = mc.Value.EventCount;
                searchReport.DeviceReports[mc.Key].FoundAnalytics = mc.Value.AnalyticsCount > 0;
                if (mc.Value.ErrorCount > 0)
                {
                    string name = searchReport.DeviceReports[mc.Key].DeviceName;
                    Log.Warn($"Parse errors ({mc.Value.ErrorCount}) " + $"occurred for {name}" + ": " + mc.Value.LastError);
                }
            }

            return searchReport;
        }

        /// <summary>
        /// Default matching sends the event with the first rule that matches it and its device, or
        /// with a null rule when no rules are set; LpvEventSearcher overrides this to queue events
        /// first.
        /// </summary>
        protected virtual void HandleSimpleEvent(SimpleEvent simpleEvent, Item source, object cookie)
        {
            if (!EventRules.Any())
                SendMatch(simpleEvent, source, null, cookie);
            else
            {
                foreach (var rule in EventRules)
                {
                    if (rule.Match(simpleEvent, source))
                    {
                        SendMatch(simpleEvent, source, rule, cookie);
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Counts the match on the device's report, then raises OnMatch; missing data or source
        /// item lists are passed as empty lists, and the id stays 0 unless a subclass supplies one.
        /// </summary>
        protected void SendMatch(SimpleEvent simpleEvent, Item source, EventRule matchedRule, object cookie, long id = 0)
        {
            searchReport.DeviceReports[new DeviceId(source)].MatchCount++;
            OnMatch?.Invoke(this, new MatchEventArgs(id, simpleEvent.DeviceUtcTime, source, simpleEvent.Topic,
                                                      simpleEvent.Data?.Items ?? new List<SimpleItem>(), matchedRule, cookie,
                                                      simpleEvent.Source?.Items ?? new List<SimpleItem>()));
        }


        [Localizable(false)]
        private void MetadataReader_OnMetadata(object sender, MetadataEventArgs e)
        {
            MetadataContent content =
                metadataParser.Parse(e.Data, e.VmsUtcTime, e.Device, e.Cookie);
            // Adds each chunk's counts to the device's running totals through MetadataContent's +
            // operator.
            MetadataContents[new DeviceId(e.Device)] += content;
        }

        private void MetadataParser_OnSimpleEvent(object sender, SimpleEventDataEventArgs e)
        {
            // Forwards to the virtual handler so a subclass can change how events are matched.
            HandleSimpleEvent(e.SimpleEvent, e.Device, e.Cookie);
        }
    }
}
