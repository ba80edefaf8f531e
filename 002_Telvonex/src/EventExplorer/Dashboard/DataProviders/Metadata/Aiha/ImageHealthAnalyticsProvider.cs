/*
 * Turns image health events from camera metadata into rows that have a single event-type column.
 * HandleFetchAsync first narrows the scope to cameras that are enabled, online and running the
 * acap, then builds metadataToDataSourceMap, which EventSearcher_OnMatch later reads to send each
 * match back to its data source. The historical search is awaited; when live is requested, a
 * second search runs alongside it without being awaited and reports its errors through
 * NotifyLiveDataError. Both searchers share EventRules and one match handler, which tells them
 * apart by comparing the sender with liveEventSearcher.
 */
using Telvonex.OptimizerCommon.Tracking;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Threading;
using Telvonex.ApplicationTracking;
using Telvonex.EventExplorer.Dashboard.Data;
using Telvonex.EventExplorer.Dashboard.DataSources;
using Telvonex.EventExplorer.Dashboard.DataSources.Camera;
using Telvonex.EventExplorer.Dashboard.DataProviders.Device;
using Telvonex.EventExplorer.Properties;
using Telvonex.OptimizerCommon.Metadata;
using Telvonex.OptimizerCommon.Metadata.EventSearch;
using Telvonex.OptimizerCommon.Metadata.Source;
using Telvonex.OptimizerCommon.Util.Data;
using Telvonex.OptimizerCommon.Util.DeviceState;

namespace Telvonex.EventExplorer.Dashboard.DataProviders.Metadata.Aiha
{
    /// <summary>
    /// Provides ImageHealthAnalytics information for the given cameras.
    /// </summary>
    [Localizable(false)]
    internal class ImageHealthAnalyticsProvider : DeviceMetadataProvider
    {
        private const string EventTypeKey = "event-type";
        /// <summary>
        /// Prefix of every key in EventTopicMap; OnMatch looks up e.EventTopic as the whole string,
        /// so an incoming topic must equal prefix plus suffix exactly.
        /// </summary>
        private const string BaseTopic = @"tnsaxis:CameraApplicationPlatform/TELVONEXImageHealthAnalytics/";
        private const string EventPropertyNameActive = "active";
        private const string EventPropertyNameSource = "Source";
        /// <summary>
        /// Passed to AcapInfoService.InitAsync as the maximum age of cached acap values, here one
        /// day.
        /// </summary>
        private static readonly TimeSpan MaxAcapCacheValueAge = TimeSpan.FromDays(1);

        /// <summary>
        /// Maps each full topic to its display text, color hint and fixed Guid; the keys feed
        /// EventRules and the values become the allowed values of EventTypeColumn.
        /// </summary>
        [Localizable(false)]
        private static readonly Dictionary<string, KnownValueInfo> EventTopicMap = new Dictionary<string, KnownValueInfo>
        {
            {BaseTopic + "Block", new KnownValueInfo(Resources.ImageHealthBlocked, ColorHint.Red, new Guid("718F18B8-CA9E-4783-B62D-2DDA7426230F"))},
            {BaseTopic + "Redirect", new KnownValueInfo(Resources.ImageHealthRedirected, ColorHint.Purple, new Guid("7BBEB324-C4D9-4964-BEB1-7FFF84463FBF"))},
            {BaseTopic + "Blur", new KnownValueInfo(Resources.ImageHealthBlurred, ColorHint.Yellow, new Guid("A34D37C0-BC91-4558-81FE-CD85D8A79F4B"))},
            {BaseTopic + "Under-Exposure", new KnownValueInfo(Resources.ImageHealthUnderexposed, ColorHint.Blue, new Guid("4586F6CD-3FF9-4281-9503-80AC4B97C8FD"))}
        };

        /// <summary>
        /// One rule per topic key, with the topic given as both of the first two arguments and a
        /// single StringCondition on the active property with the value 1.ToString().
        /// </summary>
        private static readonly List<EventRule> EventRules = EventTopicMap
            .Keys
            .Select(t => new EventRule(t, t, null, new List<ICondition>
            {
                new StringCondition(EventPropertyNameActive, 1.ToString(), false, false)
            })).ToList();

        /// <summary>
        /// Rebuilt on every fetch and keyed by DeviceId; OnMatch indexes it directly, so every
        /// device that produces a mapped topic must be present in it.
        /// </summary>
        private Dictionary<DeviceId, IDataSource> metadataToDataSourceMap;
        /// <summary>
        /// Set only by a live fetch, and used solely to mark matches from that searcher as live.
        /// </summary>
        private EventSearcher liveEventSearcher;

        /// <summary>
        /// Fixed provider Guid plus one column, the event type.
        /// </summary>
        public ImageHealthAnalyticsProvider() : base(new Guid("E3D44AA9-45A8-4111-B82C-4A1EA01E6CC6"),
            Resources.DataProviderImageHealthName, new List<ColumnDefinition> { EventTypeColumn })
        {
        }

        [Localizable(false)]
        public static string AcapNumber => "414427";

        /// <summary>
        /// Builds a new ColumnDefinition on every access.
        /// </summary>
        public static ColumnDefinition EventTypeColumn => new ColumnDefinition(
            EventTypeKey,
            typeof(string),
            Resources.DataProviderImageHealthEventType,
            EventTopicMap.Values.ToList());

        /// <summary>
        /// Returns a new list on each call, holding only the camera data source type.
        /// </summary>
        public override IList<Guid> SupportedDataSourceTypes => new List<Guid> { DataSourceTypeIds.Camera };

        public override DataProviderCapabilities Capabilities =>
            DataProviderCapabilities.HistoricalData | DataProviderCapabilities.Live |
            DataProviderCapabilities.OfflineMode;

        protected override async System.Threading.Tasks.Task HandleFetchAsync(IDataScope dataScope, DataProviderOptions options, CancellationToken ct)
        {
            // Must run before the map is built, so that only cameras that passed the filter are
            // mapped and searched.
            dataScope = await FilterOnAihaRunningAsync(dataScope, ct);

            // Items without metadata are dropped, and items that resolve to the same DeviceId
            // collapse to one key whose value is the first item's data source; for example, two
            // scope items for one device give a single entry.
            metadataToDataSourceMap = dataScope.Items
                .Where(d => CameraDataCache.Instance.GetMetadata(d.DataSource) != null)
                .GroupBy(d => new DeviceId(CameraDataCache.Instance.GetMetadata(d.DataSource)))
                .ToDictionary(g => g.Key, g => g.First().DataSource);

            // We need to await all task part of our "promise" of finishing, but we fetch in parallel to speed things up
            if (options.HasFlag(DataProviderOptions.Live))
            {
                // Not awaited, so the live and historical searches run in parallel;
                // FetchLiveDataAsync catches its own exceptions because nothing awaits this task.
                FetchLiveDataAsync(dataScope, ct).Track(Tracker.Instance, "Fetch live event data");
            }

            // The returned SearchReport is discarded; the fetch completes when the historical
            // search ends, even while the live search goes on.
            await FetchHistoricalDataAsync(dataScope, ct);
        }

        /// <summary>
        /// Returns a new scope with only the items whose camera is enabled, reports status Online and
        /// runs the app numbered by AcapNumber.
        /// </summary>
        private async System.Threading.Tasks.Task<IDataScope> FilterOnAihaRunningAsync(IDataScope dataScope, CancellationToken ct)
        {
            // GetCamera is called twice for each item; ToDictionary throws ArgumentException if
            // two items yield equal camera keys.
            var cameraToDataScopeItemMap = dataScope.Items
                .Where(i => CameraDataCache.Instance.GetCamera(i.DataSource) != null)
                .ToDictionary(i => CameraDataCache.Instance.GetCamera(i.DataSource), i => i);

            // One batched state query for all mapped cameras, by FQID.
            var deviceStates = await GetDeviceStatesAsync(cameraToDataScopeItemMap.Keys, ct);

            // Throws only when every state is unknown; an empty list or a mix of states
            // goes on, and the failing devices are skipped.
            if (deviceStates.Any() && deviceStates.All(d => d.DeviceStatus == DeviceStatus.Unknown))
            {
                throw new DataProviderException("Device status cannot be determined");
            }

            var filteredDataScopeItems = new List<IDataScopeItem>();

            // The acap service is disposed as soon as the loop ends, whether it finishes or
            // throws.
            using (var acapInfoService = await AcapInfoService.InitAsync(MaxAcapCacheValueAge))
            {
                foreach (var deviceState in deviceStates)
                {
                    // Checked once per device, before its remote acap check.
                    ct.ThrowIfCancellationRequested();

                    // In a mixed list, devices whose state is Unknown are skipped here along with
                    // offline and disabled ones.
                    if (deviceState.IsDisabled || deviceState.DeviceStatus != DeviceStatus.Online)
                    {
                        continue;
                    }

                    // Assumes each returned state's Fqid belongs to one of the requested cameras;
                    // otherwise First throws InvalidOperationException.
                    var cameraItem = cameraToDataScopeItemMap.Keys.First(c => c.FQID.Equals(deviceState.Fqid));

                    // The acap checks are awaited one camera at a time.
                    if (!await acapInfoService.IsAcapRunningAsync(cameraItem, AcapNumber, ct))
                    {
                        continue;
                    }

                    filteredDataScopeItems.Add(cameraToDataScopeItemMap[cameraItem]);
                }
            }

            // The surviving items keep their own time info; the scope is empty when no camera
            // qualifies.
            return new DataScope(filteredDataScopeItems);
        }

        private async System.Threading.Tasks.Task<SearchReport> FetchHistoricalDataAsync(IDataScope dataScope, CancellationToken ct)
        {
            // Uses the playback reader and passes false where the live path uses the live reader
            // and passes true.
            var eventSearcher = CreateEventSearcher(MetadataPlaybackReader);
            var searchParameters = CreateSearchParameters(dataScope, false);

            return await eventSearcher.StartAsync(searchParameters, ct);
        }

        private async System.Threading.Tasks.Task FetchLiveDataAsync(IDataScope dataScope, CancellationToken ct)
        {
            try
            {
                // Assigned before StartAsync, so matches from this searcher already compare equal
                // to it in OnMatch.
                liveEventSearcher = CreateEventSearcher(MetadataLiveReader);

                var searchParameters = CreateSearchParameters(dataScope, true);

                await liveEventSearcher.StartAsync(searchParameters, ct);
            }
            catch (OperationCanceledException)
            {
                // No need to cancel if live fetch is cancelled
            }
            catch (Exception ex)
            {
                // Other failures are reported as live data errors instead of being thrown, since
                // the caller does not await this task.
                NotifyLiveDataError(ex);
            }
        }

        private EventSearcher CreateEventSearcher(IMetadataReader metadataReader)
        {
            var result = new EventSearcher(metadataReader)
            {
                EventRules = EventRules
            };

            result.OnMatch += EventSearcher_OnMatch;

            return result;
        }

        private async System.Threading.Tasks.Task<IList<FqidState>> GetDeviceStatesAsync(IEnumerable<VideoOS.Platform.Item> cameraItems, CancellationToken ct)
        {
            // Reduces the camera items to their FQIDs and hands the list to the DeviceStateService
            // singleton.
            return await DeviceStateService.Instance.GetStatesForFqidsAsync(
                cameraItems.Select(c => c.FQID).ToList(), ct);
        }

        private void EventSearcher_OnMatch(object sender, MatchEventArgs e)
        {
            // Only use results where the video encoder id is equal to the channel, this is needed to avoid emdedded encoders from outputting the same metadata
            var sourceItem = e.SourceItems.FirstOrDefault(i => i.Name == EventPropertyNameSource);
            // Example: Source "2" with Channel "1" is kept, because 2 equals 1 + 1; Source "1"
            // with Channel "1" is dropped. If either value is missing or is not an integer, the
            // match is kept.
            if (sourceItem != null && int.TryParse(sourceItem.Value, out var sourceValue) && e.MetadataItem.Properties.TryGetValue("Channel", out var channelValue) &&
                int.TryParse(channelValue, out var channel) && sourceValue != channel + 1)
            {
                return;
            }
            // Topics outside the map add no row, yet still reach NotifyNewData below.
            if (EventTopicMap.TryGetValue(e.EventTopic, out var eventKnownValue))
            {
                // Throws KeyNotFoundException if the match comes from a device that is not in the
                // map built by this fetch.
                var dataSource = metadataToDataSourceMap[new DeviceId(e.MetadataItem)];
                AddNewRow(e.Timestamp, dataSource, new List<RowCellValue>
                {
                    new RowCellValue(EventTypeColumn, eventKnownValue.Value)
                });
            }

            // Historical matches report false and live matches true.
            var isLiveFetch = sender == liveEventSearcher;
            NotifyNewData(isLiveFetch);
        }
    }
}
