/*
 * Turns license-plate events found in camera metadata into dashboard rows with vehicle id,
 * application, plate text and direction. A fetch first maps each device to a camera data source in
 * the scope. It then always runs and awaits a historical search over the playback reader. When
 * live data is requested, it also starts a live search in the background that it does not await.
 * Both searchers report through one match handler, which finds the data source by device, builds
 * the cell values and flags whether the row came from the live searcher. Both searches share one
 * key generator, which a reset clears.
 */
using Telvonex.OptimizerCommon.Tracking;
using Telvonex.ApplicationTracking;
using Telvonex.EventExplorer.Dashboard.Data;
using Telvonex.EventExplorer.Dashboard.DataSources;
using Telvonex.EventExplorer.Dashboard.DataSources.Camera;
using Telvonex.EventExplorer.Client;
using Telvonex.EventExplorer.LpTab;
using SimpleAcapFilterDefinition = Telvonex.EventExplorer.LpTab.SimpleAcapFilterDefinition;
using Telvonex.EventExplorer.Properties;
using Telvonex.OptimizerCommon.Metadata;
using Telvonex.OptimizerCommon.Metadata.EventSearch;
using Telvonex.OptimizerCommon.Metadata.EventSearch.Acap;
using Telvonex.OptimizerCommon.Util.Data;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Telvonex.EventExplorer.Dashboard.DataProviders.Metadata
{
    /// <summary>
    /// Defines a data provider for querying the specific vehicle events metadata on a client computer <b>and provides methods for creating column definitons of each supported column</b>.<br/>
    /// </summary>
    class VehicleEventDataProvider : DeviceMetadataProvider
    {
        #region Constants
        [Localizable(false)]
        private const string VehicleIdKey = "vehicle-id";

        [Localizable(false)]
        private const string AcapTypeKey = "acap-type";

        [Localizable(false)]
        private const string LpTextKey = "lp-text";

        [Localizable(false)]
        private const string DirectionKey = "direction";
        #endregion

        #region Members
        /// <summary>
        /// Shared by historical and live searches: ids carried by events are recorded here, and
        /// events without an id get a generated key from it instead.
        /// </summary>
        private readonly UniqueKeyGenerator keyGenerator = new UniqueKeyGenerator();
        /// <summary>
        /// Kept so the match handler can tell live matches from historical ones by comparing the
        /// sender; each live fetch replaces it with a new searcher.
        /// </summary>
        private LpvEventSearcher liveLpvEventSearcher;
        #endregion

        #region Constructor
        /// <summary>
        /// Creates a new instance of the <code><see cref="VehicleEventDataProvider"/></code> class.
        /// </summary>
        /// <remarks>
        /// Must supply the supported data source id's and the <b>column definitions for the supported columns</b>.
        /// </remarks>
        public VehicleEventDataProvider() : base(new Guid("05CB9041-9995-4A60-9F97-9A12312FE6FE"),
            Resources.DataProviderVehicleEventName,
            new List<ColumnDefinition> { VehicleIdColumn, AcapTypeColumn, LpTextColumn, DirectionColumn })
        { }
        #endregion

        #region Properties
        #region Column-definition
        /// <summary>
        /// Gets the column definition for the 'Vehicle ID'-column in the metadata data provider.
        /// </summary>
        public static ColumnDefinition VehicleIdColumn => new ColumnDefinition(VehicleIdKey, typeof(long),
            Resources.DataProviderVehicleEventColumnVehicleId, null, DataProperties.FromType(typeof(long)).With(isPrimaryKey: true));

        /// <summary>
        /// Gets the column definition for the 'Application'-column in the metadata data provider.
        /// </summary>
        public static ColumnDefinition AcapTypeColumn => new ColumnDefinition(AcapTypeKey, typeof(string),
            Resources.DataProviderVehicleEventColumnApplication);

        /// <summary>
        /// Gets the column definition for the 'License Plate Text'-column in the metadata data provider.
        /// </summary>
        public static ColumnDefinition LpTextColumn => new ColumnDefinition(LpTextKey, typeof(string),
            Resources.DataProviderVehicleEventColumnLpText);

        /// <summary>
        /// Gets the column definition for the 'Direction'-column in the metadata data provider.
        /// </summary>
        public static ColumnDefinition DirectionColumn => new ColumnDefinition(DirectionKey, typeof(string),
            Resources.DataProviderVehicleEventColumnDirection,
            knownValues: new List<KnownValueInfo>
            {
                new KnownValueInfo(Resources.LpDirectionIn, ColorHint.Green),
                new KnownValueInfo(Resources.LpDirectionOut, ColorHint.Red),
                new KnownValueInfo(Resources.LpDirectionUnknown, ColorHint.Grey)
            });
        #endregion

        public override IList<Guid> SupportedDataSourceTypes => new List<Guid>(){
        DataSourceTypeIds.Camera };

        public override DataProviderCapabilities Capabilities =>
            DataProviderCapabilities.HistoricalData | DataProviderCapabilities.Live | DataProviderCapabilities.OfflineMode;

        /// <summary>
        /// Rebuilt at the start of every fetch; the match handler indexes it by the event's device,
        /// so every matched device is expected to be a key here.
        /// </summary>
        public Dictionary<DeviceId, IDataSource> MetadataToDataSourceMap { get; private set; }
        #endregion

        public override void ResetData()
        {
            // Forgets the recorded and generated vehicle ids along with the rows the base class
            // resets.
            keyGenerator.Clear();
            base.ResetData();
        }

        protected override async Task HandleFetchAsync(IDataScope dataScope, DataProviderOptions options, CancellationToken ct)
        {
            // Cameras without cached metadata are dropped; when several scope items resolve to the
            // same DeviceId, the data source of the first item in the group is the one used.
            MetadataToDataSourceMap = dataScope.Items.Where(d => CameraDataCache.Instance.GetMetadata(d.DataSource) != null).GroupBy(d => new DeviceId(CameraDataCache.Instance.GetMetadata(d.DataSource))).ToDictionary(g => g.Key, g => g.First().DataSource);

            if (options.HasFlag(DataProviderOptions.Live))
            {
                // Not awaited: the live search keeps running after this method returns, and its
                // errors are reported through NotifyLiveDataError rather than through this task.
                _ = FetchLiveDataAsync(dataScope, ct).Track(Tracker.Instance, "Fetch live vehicle event data");
            }

            /* Always try to get values from recording server */
            await FetchHistoricalDataAsync(dataScope, ct);
        }

        private async Task<SearchReport> FetchHistoricalDataAsync(IDataScope dataScope, CancellationToken ct)
        {
            // A fresh searcher is created on every fetch, reading recorded metadata rather than
            // live metadata.
            EventSearcher lpvEventSearcher = new LpvEventSearcher(MetadataPlaybackReader, false, LpvAcapList.GetList());
            // One rule per acap in the list, named by its acap type and matching its event topic.
            lpvEventSearcher.EventRules = LpvAcapList.GetList().Select(a => new EventRule(a.AcapType.ToString(), a.EventTopic)).ToList();
            lpvEventSearcher.OnMatch += LpvEventSearcher_OnMatch;
            var parameters = CreateSearchParameters(dataScope, false);
            return await lpvEventSearcher.StartAsync(parameters, ct);
        }

        private async Task FetchLiveDataAsync(IDataScope dataScope, CancellationToken ct)
        {
            try
            {
                // Overwrites the field before subscribing, so matches from this new searcher are
                // the ones flagged as live.
                liveLpvEventSearcher = new LpvEventSearcher(MetadataLiveReader, true, acapList: LpvAcapList.GetList());
                liveLpvEventSearcher.EventRules = LpvAcapList.GetList().Select(a => new EventRule(a.AcapType.ToString(), a.EventTopic)).ToList();
                liveLpvEventSearcher.OnMatch += LpvEventSearcher_OnMatch;
                var parameters = CreateSearchParameters(dataScope, true);
                await liveLpvEventSearcher.StartAsync(parameters, ct);
            }
            catch (OperationCanceledException)
            {
                // Ignore
            }
            catch (Exception e)
            {
                // Cancellation is treated as a normal stop and swallowed; any other failure is
                // passed to listeners as a live-data error.
                NotifyLiveDataError(e);
            }
        }

        /// <summary>
        /// Reads the direction value configured for the acap and parses it case-insensitively, so
        /// "IN" gives In; a missing, empty or unparsable value such as "sideways" gives Unknown.
        /// </summary>
        private Direction GetDirection(AcapDefinition acapDefinition, MatchEventArgs matchEventArgs)
        {
            var directionString = GetEventPropertyString(acapDefinition, matchEventArgs, AcapFilterType.Direction);
            if (!string.IsNullOrEmpty(directionString) && Enum.TryParse(directionString, true, out Direction direction))
            {
                return direction;
            }
            return Direction.Unknown;
        }

        /// <summary>
        /// Maps to the same localized labels used as known values of the direction column, so each
        /// label picks up its colour hint (In green, Out red, anything else grey).
        /// </summary>
        private string GetDirectionString(Direction direction)
        {
            switch (direction)
            {
                case Direction.In:
                    return Resources.LpDirectionIn;
                case Direction.Out:
                    return Resources.LpDirectionOut;
                default:
                    return Resources.LpDirectionUnknown;
            }
        }

        /// <summary>
        /// Finds the acap's filter of the requested type, then the event's simple item whose name
        /// equals that filter's metadata key; returns an empty string when the filter or item is
        /// missing or the item's value is null.
        /// </summary>
        private string GetEventPropertyString(AcapDefinition acapDefinition, MatchEventArgs matchEventArgs, AcapFilterType type)
        {
            var filterDefinition = acapDefinition.FilterDefinitions.Cast<SimpleAcapFilterDefinition>().FirstOrDefault(f => f.AcapFilterType == type);
            if (filterDefinition != null)
            {
                var item = matchEventArgs.SimpleItems.FirstOrDefault(s => s.Name == filterDefinition.MetadataKey);
                return item?.Value ?? string.Empty;
            }
            return string.Empty;
        }

        private void LpvEventSearcher_OnMatch(object sender, MatchEventArgs e)
        {
            // Expects the event's device to be present in the map built at the start of the fetch.
            var dataSource = MetadataToDataSourceMap[new DeviceId(e.MetadataItem)];
            AddOrUpdateRow(e.Timestamp, dataSource, GetCellValues(e));
            // Reference comparison: only matches raised by the current live searcher count as
            // live; historical matches report false.
            var isLive = sender == liveLpvEventSearcher;
            NotifyNewData(isLive);
        }

        private List<RowCellValue> GetCellValues(MatchEventArgs e)
        {
            // An event topic absent from the acap list yields a null definition; the application
            // then falls back to the enum's default value, and only the id and application cells
            // are set.
            var acapDefinition = LpvAcapList.GetList().FirstOrDefault(a => a.EventTopic.Equals(e.EventTopic));
            var acapType = acapDefinition?.AcapType ?? default(AcapType);
            var resultList = new List<RowCellValue> { new RowCellValue(AcapTypeColumn, acapType.ToString()) };

            if (e.Id != 0)
            {
                // Nonzero ids from events are recorded in the generator before use as the row key.
                keyGenerator.TryAdd(e.Id);
                resultList.Add(new RowCellValue(VehicleIdColumn, e.Id));
            }
            else
            {
                // Remote events do not contain an id, so we make one ourselves to make sure all rows gets a unique id.
                resultList.Add(new RowCellValue(VehicleIdColumn, keyGenerator.Generate()));
            }

            // Add text and direction only in case of match event
            if (acapDefinition != null)
            {
                // Empty when the acap has no plate-text filter or the event lacks that item.
                var plateText = GetEventPropertyString(acapDefinition, e, AcapFilterType.PlateText);
                resultList.Add(new RowCellValue(LpTextColumn, plateText));

                var direction = GetDirection(acapDefinition, e);
                resultList.Add(new RowCellValue(DirectionColumn, GetDirectionString(direction)));
            }

            return resultList;
        }
    }
}
