/*
 * Base class for providers that read per-scenario object analytics events from camera metadata.
 * HandleFetchAsync reloads the scenario descriptions and builds one EventRule per known scenario,
 * storing it in eventRuleMap with the scenario's data source as UserData. It then merges the scope
 * into one item per camera, starts a live search if requested, and awaits a historical search.
 * Both searchers report to EventSearcher_OnMatch, which maps the rule back to its description,
 * calls the derived AddRowsFromEvent and then NotifyNewData. The map and ScenarioDescriptions must
 * be set before the searchers start.
 */
using Telvonex.OptimizerCommon.Tracking;
using Telvonex.EventExplorer.Dashboard.Data;
using Telvonex.EventExplorer.Dashboard.DataSources;
using Telvonex.EventExplorer.Dashboard.DataSources.Aoa;
using Telvonex.EventExplorer.Properties;
using Telvonex.OptimizerCommon.Metadata;
using Telvonex.OptimizerCommon.Metadata.EventSearch;
using Telvonex.OptimizerCommon.Metadata.VideoObjectSearch;
using SearchReport = Telvonex.OptimizerCommon.Metadata.EventSearch.SearchReport;
using Telvonex.OptimizerCommon.Util.Data;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Telvonex.ApplicationTracking;
using Telvonex.EventExplorer.Dashboard.DataSources.Camera;
using Telvonex.LoggerRegistryConfig;
using VideoOS.Platform;

namespace Telvonex.EventExplorer.Dashboard.DataProviders.Metadata.Aoa
{
    internal abstract class AoaScenarioBaseDataProvider : DeviceMetadataProvider
    {
        [Localizable(false)]
        private const string ObjectCountKey = "object-count";

        [Localizable(false)]
        private const string ObjectCountRelativeKey = "object-count-relative";

        [Localizable(false)]
        private const string ObjectTypeKey = "object-type";

        /// <summary>
        /// {0} is the device id and {1} is the scenario id. Device 1, scenario 2 gives a topic
        /// ending in "Device1Scenario2".
        /// </summary>
        [Localizable(false)]
        private const string AoaEventTopicTemplate = "tnsaxis:CameraApplicationPlatform/ObjectAnalytics/Device{0}Scenario{1}";
        /// <summary>
        /// Rebuilt on every fetch. Its keys are the rules handed to the searchers, and OnMatch uses
        /// it to recover the scenario description.
        /// </summary>
        private Dictionary<EventRule, AoaScenarioDescription> eventRuleMap;
        /// <summary>
        /// Kept so OnMatch can tell a live match from a historical one by comparing the sender.
        /// </summary>
        private EventSearcher liveEventSearcher;

        protected AoaScenarioDescriptionCollection ScenarioDescriptions { get; private set; }

        /// <summary>
        /// A new instance is built on every access.
        /// </summary>
        public static ColumnDefinition ObjectCountColumn => new ColumnDefinition(
            ObjectCountKey,
            typeof(double),
            Resources.DataProviderAoaColumnObjectCount,
            null,
            DataProperties.FromType(typeof(double)).With(null, null, true, null, null, null, null));

        /// <summary>
        /// Same shape as ObjectCountColumn, under its own key and caption.
        /// </summary>
        public static ColumnDefinition ObjectCountRelativeColumn => new ColumnDefinition(
            ObjectCountRelativeKey,
            typeof(double),
            Resources.DataProviderAoaColumnObjectCountRelative,
            null,
            DataProperties.FromType(typeof(double)).With(null, null, true, null, null, null, null));

        /// <summary>
        /// The known values let the type column list every object class's display string together
        /// with its color hint.
        /// </summary>
        public static ColumnDefinition ObjectTypeColumn => new ColumnDefinition(
            ObjectTypeKey,
            typeof(string),
            Resources.DataProviderAoaColumnObjectType,
            KnownObjectClassTypeValues);

        protected AoaScenarioBaseDataProvider(
            Guid id,
            string name,
            IList<ColumnDefinition> columnDefinitions)
            : base(id, name, columnDefinitions)
        {
        }

        public override IList<Guid> SupportedDataSourceTypes => new[]
        {
            DataSourceTypeIds.AoaScenario
        }.ToList();

        public override DataProviderCapabilities Capabilities =>
            DataProviderCapabilities.HistoricalData
            | DataProviderCapabilities.Live
            | DataProviderCapabilities.OfflineMode;

        /// <summary>
        /// Rebuilt on every access, with one entry per enum value, including Unknown.
        /// </summary>
        protected static List<KnownValueInfo> KnownObjectClassTypeValues =>
            Enum.GetValues(typeof(ObjectClassType))
                .Cast<ObjectClassType>()
                .Select(o =>
                {
                    return new KnownValueInfo(
                        value: ObjectClassTypeDescription.AsDisplayString(o),
                        colorHint: GetColorHintForObjectClassType(o));
                })
                .ToList();

        protected abstract void AddRowsFromEvent(IDataSource dataSource, AoaScenarioDescription description,
            MatchEventArgs e, bool isLive);

        /// <summary>
        /// Enum values not listed here fall to the default case and get ColorHint.None.
        /// </summary>
        protected static ColorHint GetColorHintForObjectClassType(ObjectClassType objectClassType)
        {
            switch (objectClassType)
            {
                case ObjectClassType.Human:
                    return ColorHint.Green;
                case ObjectClassType.Vehicle:
                    return ColorHint.Red;
                case ObjectClassType.Bike:
                    return ColorHint.Blue;
                case ObjectClassType.Bus:
                    return ColorHint.Orange;
                case ObjectClassType.Car:
                    return ColorHint.Purple;
                case ObjectClassType.Truck:
                    return ColorHint.Pink;
                case ObjectClassType.Unknown:
                    return ColorHint.Grey;
                default:
                    return ColorHint.None;
            }
        }

        /// <summary>
        /// Takes the first simple item whose name equals propKey. A missing item, a null value or
        /// non-integer text returns false with count 0; "12" gives true and 12, while "12.5" gives
        /// false.
        /// </summary>
        protected bool TryGetObjectCountFromEvent(MatchEventArgs e, string propKey, out int count)
        {
            var countString = e.SimpleItems.FirstOrDefault(s => s.Name == propKey)?.Value;
            if (countString != null && int.TryParse(countString, out count))
            {
                return true;
            }

            count = 0;
            return false;
        }

        protected override async Task HandleFetchAsync(IDataScope dataScope, DataProviderOptions options, CancellationToken ct)
        {
            // This is a deferred query, so the filter runs again when the items are passed to
            // CreateUniqueCameraScopeItems.
            var aoaScenarioScopeItems = dataScope.Items.Where(i => i.DataSource.Type == DataSourceTypeIds.AoaScenario);

            // Reloaded on every fetch, so rules reflect the store's current scenarios.
            this.ScenarioDescriptions = AoaScenarioDataSourceStore.Instance.Load();

            // Due to that the AOA scenarios from the same device has the same event topic, we need to create one camera scope item for each unique device.
            // By doing this, the events of all scenarios from the same device could be fetched only once.
            this.eventRuleMap = new Dictionary<EventRule, AoaScenarioDescription>();
            foreach (var aoaScenarioDataScopeItem in aoaScenarioScopeItems)
            {
                // A scenario missing from the store is logged and gets no rule, so none of its
                // events are matched.
                if (ScenarioDescriptions.TryGetDescription(aoaScenarioDataScopeItem.DataSource, out var description))
                {
                    // The metadata device id is resolved from the scenario's camera, and the rule
                    // limits the search to that device.
                    var metadataDeviceId = CameraDataCache.Instance.GetMetadata(GetCameraDataSource(description));
                    var eventMatchingRule = CreateEventMatchingRule(new DeviceId(metadataDeviceId), description.DeviceId, description.ScenarioId, aoaScenarioDataScopeItem.DataSource);
                    // The indexer replaces an equal key instead of throwing as Add would.
                    eventRuleMap[eventMatchingRule] = description;
                }
                else
                {
                    Log.Warn("AOA Scenario with ID " + aoaScenarioDataScopeItem.DataSource.Id + " not found");
                }
            }

            var cameraScopeItems = CreateUniqueCameraScopeItems(aoaScenarioScopeItems);
            var cameraDataScope = new DataScope(cameraScopeItems);

            // The live search is not awaited. It runs alongside the historical search, and its
            // failures surface through NotifyLiveDataError inside FetchLiveDataAsync.
            if (options.HasFlag(DataProviderOptions.Live))
            {
                FetchLiveDataAsync(cameraDataScope, eventRuleMap.Keys.ToList(), ct).Track(Tracker.Instance, "Fetch live AOA event data");
            }

            // This method finishes when the historical search ends. The returned SearchReport is
            // not used here.
            await FetchHistoricalDataAsync(cameraDataScope, eventRuleMap.Keys.ToList(), ct);
        }

        /// <summary>
        /// Fetch all events matching the given rules from metadata storage. Find the corresponding descriptions for all matching events and forward them as events.
        /// </summary>
        private async Task<SearchReport> FetchHistoricalDataAsync(
            IDataScope cameraDataScope, IList<EventRule> eventRules, CancellationToken ct)
        {
            // A fresh searcher is made per call, and its matches go to the same handler as live
            // matches.
            var searcher = new EventSearcher(this.MetadataPlaybackReader);
            searcher.EventRules = eventRules;
            searcher.OnMatch += EventSearcher_OnMatch;
            var searchParameters = CreateSearchParameters(cameraDataScope, isLive: false);

            return await searcher.StartAsync(searchParameters, ct);
        }

        /// <summary>
        /// Fetch all live events matching the given rules from metadata storage. Find the corresponding descriptions for all matching events and forward them as events.
        /// </summary>
        private async Task FetchLiveDataAsync(
            IDataScope cameraDataScope, List<EventRule> eventRules, CancellationToken ct)
        {
            try
            {
                // Assigned to the field before starting so that OnMatch can identify its matches
                // by sender.
                liveEventSearcher = new EventSearcher(this.MetadataLiveReader);
                liveEventSearcher.EventRules = eventRules;
                liveEventSearcher.OnMatch += EventSearcher_OnMatch;
                var searchParameters = CreateSearchParameters(cameraDataScope, isLive: true);

                await liveEventSearcher.StartAsync(searchParameters, ct);
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception e)
            {
                // Cancellation ends the live search silently. Any other exception is passed to
                // NotifyLiveDataError instead of escaping the untracked task.
                NotifyLiveDataError(e);
            }
        }

        /// <summary>
        /// Create a camera data scope from given AOA scenario scope items. If there are more than one scenario configured on the same device, then use one common camera scope item with the union of time ranges.
        /// </summary>
        private List<IDataScopeItem> CreateUniqueCameraScopeItems(IEnumerable<IDataScopeItem> aoaScenarioDataScopeItems)
        {
            var cameraScopeItems = new List<IDataScopeItem>();
            foreach (var aoaScenarioDataScopeItem in aoaScenarioDataScopeItems)
            {
                if (ScenarioDescriptions.TryGetDescription(aoaScenarioDataScopeItem.DataSource, out var description))
                {
                    cameraScopeItems.Add(new DataScopeItem(GetCameraDataSource(description), aoaScenarioDataScopeItem.TimeInfo));
                }
                else
                {
                    Log.Error("AOA Scenario with ID " + aoaScenarioDataScopeItem.DataSource.Id + " not found");
                }
            }

            // Groups by camera id, adds the time ranges together and ORs IncludesNow. Two
            // scenarios on one camera with ranges R1 (IncludesNow false) and R2 (IncludesNow true)
            // become one item with R1+R2 and IncludesNow true, using the first item's data source.
            return cameraScopeItems.GroupBy(c => c.DataSource.Id).Select(g => (IDataScopeItem)new DataScopeItem(g.First().DataSource,
                new TimeInfo(
                    g.Select(t => t.TimeInfo.TimeRanges).Aggregate((t1, t2) => t1 + t2),
                    g.Select(t => t.TimeInfo.IncludesNow).Aggregate((n1, n2) => n1 || n2)))).ToList();
        }

        private IDataSource GetCameraDataSource(AoaScenarioDescription description)
        {
            // Built from the description's camera id, so scenarios on the same camera share a data
            // source Id and are merged by the grouping.
            return new DataSource(DataSourceTypeIds.Camera, description.CameraId, description.CameraName);
        }

        [Localizable(false)]
        private EventRule CreateEventMatchingRule(DeviceId metadataDeviceId, int deviceId, int scenarioId, object userData)
        {
            // Scenarios on one device share the device id, so their topics differ only by scenario
            // id.
            string eventTopic = string.Format(AoaEventTopicTemplate, deviceId, scenarioId);

            return new EventRule(
                name: "Rule: " + eventTopic,
                eventTopic: eventTopic,
                sourceConditions: null,
                dataConditions: null,
                devicesToSearch: new List<DeviceId>() { metadataDeviceId })
            {
                // Carries the scenario's data source, which OnMatch casts back as the target for
                // new rows.
                UserData = userData
            };
        }

        private void EventSearcher_OnMatch(object sender, MatchEventArgs e)
        {
            // A match for a rule not in the map throws, which stops that event from being
            // processed.
            if (!eventRuleMap.TryGetValue(e.MatchedRule, out var description))
            {
                throw new InvalidOperationException(string.Format("No scenario defined for rule: {0}", e.MatchedRule));
            }

            var dataSource = (IDataSource)e.MatchedRule.UserData;
            // Reference comparison: only matches from the current live searcher count as live.
            var isLive = sender == liveEventSearcher;

            AddRowsFromEvent(dataSource, description, e, isLive);
            // Called once per matched event, after the derived class has added its rows.
            NotifyNewData(isLive);
        }
    }
}
