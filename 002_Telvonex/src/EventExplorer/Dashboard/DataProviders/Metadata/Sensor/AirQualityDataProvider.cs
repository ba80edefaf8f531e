/*
 * Turns air-quality sensor metadata events into rows of metric name and value for cameras and
 * metadata devices. A fetch first maps device ids to the data sources in the scope. It then starts
 * a live search without waiting for it, if live data is requested, and awaits a historical search.
 * Both searchers share one match handler. The handler looks up the event's device in the map,
 * parses each known metric from the event's simple items and adds one row per presentation of that
 * metric. It tells live matches from historical ones by comparing the sender with the stored live
 * searcher.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Telvonex.ApplicationTracking;
using Telvonex.EventExplorer.Dashboard.Data;
using Telvonex.EventExplorer.Dashboard.DataSources;
using Telvonex.EventExplorer.Dashboard.DataSources.Camera;
using Telvonex.EventExplorer.Properties;
using Telvonex.OptimizerCommon.Metadata;
using Telvonex.OptimizerCommon.Metadata.EventSearch;
using Telvonex.OptimizerCommon.Util.Data;
using Tracker = Telvonex.OptimizerCommon.Tracking.Tracker;

namespace Telvonex.EventExplorer.Dashboard.DataProviders.Metadata.Sensor
{
    /// <summary>
    /// Handles retrieving and caching of air-quality monitoring metadata.
    /// </summary>
    internal class AirQualityDataProvider : DeviceMetadataProvider
    {
        public AirQualityDataProvider() : base(new Guid("678417BF-53FE-4713-8460-1BBC18BA5C17"), Resources.DataProviderAirQualityName, new List<ColumnDefinition> { MetricTypeColumn, MetricValueColumn })
        {
        }

        /// <summary>
        /// Gets a column definition for the type of metric.
        /// </summary>
        public static ColumnDefinition MetricTypeColumn
        {
            get
            {
                // Every presentation transform of every metric becomes a known value, so
                // Temperature contributes one entry per unit. Each get builds a new
                // ColumnDefinition.
                return new ColumnDefinition(MetricTypeKey, typeof(string), Resources.DataProviderAirQualityMetricType,
                    metadataMetricDefinitions.SelectMany(t => t.PresentationTransforms)
                        .Select(t => new KnownValueInfo(t.DisplayName, ColorHint.None, t.Id))
                        .ToList(), null);
            }
        }

        /// <summary>
        /// Gets a column definition for the value of a metric.
        /// </summary>
        public static ColumnDefinition MetricValueColumn
        {
            get
            {
                return new ColumnDefinition(MetricValueKey, typeof(double), Resources.DataProviderAirQualityMetricValue,
                    null,
                    DataProperties.FromType(typeof(double)).With(scaleType: ScaleType.Numeric));
            }
        }

        /// <inheritdoc />
        public override IList<Guid> SupportedDataSourceTypes
        {
            get
            {
                return new List<Guid> { DataSourceTypeIds.Camera, DataSourceTypeIds.MetadataDevice };
            }
        }

        /// <inheritdoc />
        public override DataProviderCapabilities Capabilities => DataProviderCapabilities.HistoricalData | DataProviderCapabilities.Live | DataProviderCapabilities.OfflineMode;

        protected override async Task HandleFetchAsync(IDataScope dataScope, DataProviderOptions options, CancellationToken ct)
        {
            // The map is rebuilt on every fetch. It must be filled before either search starts,
            // because the match handler reads it for each event.
            metadataToDataSourcesMap = new MultiMap<DeviceId, IDataSource>();
            foreach (var dataSource in dataScope.Items.Select(i => i.DataSource))
            {
                if (dataSource.Type == DataSourceTypeIds.Camera)
                {
                    // A camera is keyed by the device of its cached metadata. A camera without
                    // cached metadata is left out of the map and gets no rows.
                    var metadata = CameraDataCache.Instance.GetMetadata(dataSource);

                    if (metadata != null)
                    {
                        metadataToDataSourcesMap.Add(new DeviceId(metadata), dataSource);
                    }
                }
                else if (dataSource.Type == DataSourceTypeIds.MetadataDevice)
                {
                    // A metadata device is keyed by its own data source id.
                    metadataToDataSourcesMap.Add(new DeviceId(dataSource.Id), dataSource);
                }
            }

            if (options.HasFlag(DataProviderOptions.Live))
            {
                // This task is not awaited, so the live search keeps running while the historical
                // one is awaited. An async method runs synchronously up to its first await, so
                // liveEventSearcher is already assigned when the historical search starts.
                FetchLiveDataAsync(dataScope, ct).Track(Tracker.Instance, "Fetch live event data");
            }

            // Exceptions from the historical search propagate to the caller of HandleFetchAsync,
            // unlike live search failures.
            await FetchHistoricalDataAsync(dataScope, ct);
        }

        private async Task<SearchReport> FetchHistoricalDataAsync(IDataScope dataScope, CancellationToken ct)
        {
            // The historical searcher differs from the live one only in its reader and its isLive
            // parameters.
            var searcher = CreateEventSearcher(MetadataPlaybackReader);
            var parameters = CreateSearchParameters(dataScope, isLive: false);
            return await searcher.StartAsync(parameters, ct);
        }

        private async Task FetchLiveDataAsync(IDataScope dataScope, CancellationToken ct)
        {
            try
            {
                // Kept in a field so that EventSearcher_OnMatch can recognise this searcher's
                // matches as live.
                liveEventSearcher = CreateEventSearcher(MetadataLiveReader);
                var parameters = CreateSearchParameters(dataScope, isLive: true);
                await liveEventSearcher.StartAsync(parameters, ct);
            }
            catch (OperationCanceledException)
            {
                // Expected - fall through
            }
            catch (Exception e)
            {
                // Any failure other than cancellation is reported rather than thrown, because
                // HandleFetchAsync does not await this task.
                NotifyLiveDataError(e);
            }
        }

        private EventSearcher CreateEventSearcher(Telvonex.OptimizerCommon.Metadata.Source.IMetadataReader metadataReader)
        {
            // Each searcher gets the same single rule for the air-quality topic, so only those
            // events raise matches.
            var result = new EventSearcher(metadataReader)
            {
                EventRules = eventRules
            };

            // Both the live and the historical searcher raise this same handler; it uses the
            // sender to tell them apart.
            result.OnMatch += EventSearcher_OnMatch;

            return result;
        }

        private void EventSearcher_OnMatch(object sender, MatchEventArgs e)
        {
            // One device can be mapped to several data sources, and each of them gets its own copy
            // of the rows.
            foreach (var dataSource in metadataToDataSourcesMap.GetValues(new DeviceId(e.MetadataItem)))
            {
                foreach (var metricDefinition in metadataMetricDefinitions)
                {
                    // Only the first simple item with the metric's key is used. A metric absent
                    // from the event adds no rows.
                    var item = e.SimpleItems.FirstOrDefault(i => i.Name == metricDefinition.MetadataKey);

                    if (item != null)
                    {
                        foreach (var transform in metricDefinition.PresentationTransforms)
                        {
                            // The value is parsed with the invariant culture and NumberStyles.Any,
                            // so "21.5" reads the same under any UI culture. A value that fails to
                            // parse adds no row for that metric.
                            if (double.TryParse(
                                item.Value,
                                System.Globalization.NumberStyles.Any,
                                CultureInfo.InvariantCulture,
                                out var value))
                            {
                                // Example: Temperature "21.5" gives two rows at the event time.
                                // One is for the Celsius entry. The other is for Fahrenheit, with
                                // 21.5 × 1.8 + 32 = 70.7.
                                AddNewRow(e.Timestamp, dataSource, new List<RowCellValue>
                                {
                                    new RowCellValue(MetricTypeColumn, transform.DisplayName),
                                    new RowCellValue(MetricValueColumn, transform.TransformValue(value))
                                });
                            }
                        }
                    }
                }
            }

            // Matches from the historical searcher are reported as not live. NotifyNewData runs
            // even when the event added no rows.
            var live = ReferenceEquals(sender, liveEventSearcher);
            NotifyNewData(live);
        }

        [Localizable(false)]
        private const string MetricTypeKey = "metric-type";

        [Localizable(false)]
        private const string MetricValueKey = "metric-value";

        [Localizable(false)]
        private const string EventTopic = "tnsaxis:AirQualityMonitor/Metadata";
      
        [Localizable(false)]
        private const string MetadataKeyTemperature = "Temperature";

        [Localizable(false)]
        private const string MetadataKeyHumidity = "Humidity";

        [Localizable(false)]
        private const string MetadataKeyPM10 = "PM1.0";

        [Localizable(false)]
        private const string MetadataKeyPM25 = "PM2.5";

        [Localizable(false)]
        private const string MetadataKeyPM40 = "PM4.0";

        [Localizable(false)]
        private const string MetadataKeyPM100 = "PM10.0";

        [Localizable(false)]
        private const string MetadataKeyCO2 = "CO2";

        [Localizable(false)]
        private const string MetadataKeyVOC = "VOC";

        [Localizable(false)]
        private const string MetadataKeyNOx = "NOx";

        [Localizable(false)]
        private const string MetadataKeyAQI = "AQI";

        /// <summary>
        /// Replaced at the start of every fetch; read by the match handler for each event.
        /// </summary>
        private MultiMap<DeviceId, IDataSource> metadataToDataSourcesMap;
        /// <summary>
        /// Stays null until a live fetch runs, and is only compared with the sender of a match.
        /// </summary>
        private EventSearcher liveEventSearcher;

        private readonly List<EventRule> eventRules = new List<EventRule>
        {
            new EventRule(EventTopic, EventTopic)
        };

        /// <summary>
        /// The order of this list sets the order of the known values in MetricTypeColumn.
        /// Temperature is the only entry with explicit transforms: a Celsius one with no transform
        /// function, and a Fahrenheit one that converts the value.
        /// </summary>
        private static List<MetadataMetricDefinition> metadataMetricDefinitions = new List<MetadataMetricDefinition>
        {
            new MetadataMetricDefinition(
                metadataKey: MetadataKeyTemperature,
                transforms: new List<MetricPresentationTransform>
                {
                    new MetricPresentationTransform(
                        id: new Guid("213E3E5B-5798-42AA-91E0-471BF1D75E5B"),
                        displayName: Resources.AirQualityMetricTemperatureC
                    ),
                    new MetricPresentationTransform(
                        id: new Guid("453B98F2-5F7D-46C9-9E60-F6B6470F84BA"),
                        displayName: Resources.AirQualityMetricTemperatureF,
                        transform:i => i * 1.8 + 32
                    )
                }),
            new MetadataMetricDefinition(
                id: new Guid("80CB1A9E-5C8F-4804-8F0B-2D2066B03C10"),
                metadataKey: MetadataKeyHumidity,
                displayName: Resources.AirQualityMetricHumidity
            ),
            new MetadataMetricDefinition(
                id: new Guid("451EE632-87BD-4AE9-B5C9-35AA50BCB7E4"),
                metadataKey: MetadataKeyPM10,
                displayName: Resources.AirQualityMetricPm10
            ),
            new MetadataMetricDefinition(
                id: new Guid("5A2792B2-1623-4B4E-853F-7194BED4354F"),
                metadataKey: MetadataKeyPM25,
                displayName: Resources.AirQualityMetricPm25
            ),
            new MetadataMetricDefinition(
                id: new Guid("F7A9F211-1ADC-4200-8C94-3D2478AB1A19"),
                metadataKey: MetadataKeyPM40,
                displayName: Resources.AirQualityMetricPm40
            ),
            new MetadataMetricDefinition(
                id: new Guid("7F9AC2F2-1B74-44E8-95AE-9661A8A2C6B7"),
                metadataKey: MetadataKeyPM100,
                displayName: Resources.AirQualityMetricPm100
            ),
            new MetadataMetricDefinition(
                id: new Guid("F8A895FA-D570-4C2D-848C-3138A1DBE0DC"),
                metadataKey: MetadataKeyCO2,
                displayName: Resources.AirQualityMetricCO2
            ),
            new MetadataMetricDefinition(
                id: new Guid("88E2A6ED-8FC8-4BB2-B7D7-DB9FC54FBAA8"),
                metadataKey: MetadataKeyVOC,
                displayName: Resources.AirQualityMetricVOC
            ),
            new MetadataMetricDefinition(
                id: new Guid("40B25196-F55F-46D5-82FD-1C31D589F704"),
                metadataKey: MetadataKeyNOx,
                displayName: Resources.AirQualityMetricNOx
            ),
            new MetadataMetricDefinition(
                id: new Guid("0BF505A5-B8CC-4BBD-8073-534A7327EC95"),
                metadataKey: MetadataKeyAQI,
                displayName: Resources.AirQualityMetricAQI
            ),
        };
    }
}
