/*
 * Turns video-analytics objects read from camera metadata into dashboard rows with columns for
 * colors, object type, travel direction, speeds and duration. A fetch clears the shared cache and
 * reports, maps each metadata device to one data source, optionally starts a live reader without
 * awaiting it, then awaits a historical playback reader. Both readers raise OnObjectsFound into
 * one handler, which merges each object into the VideoObjectCache and adds a row only the first
 * time the object is seen. After the historical search, its per-device report is tracked and
 * combined with the live report into SearchReport. The live report is refreshed every minute, and
 * NewSearchReport is raised after each combination.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Telvonex.ApplicationTracking;
using Telvonex.EventExplorer.Dashboard.Data;
using Telvonex.EventExplorer.Dashboard.DataSources;
using Telvonex.EventExplorer.Dashboard.DataSources.CacheItems;
using Telvonex.EventExplorer.Dashboard.DataSources.Camera;
using Telvonex.EventExplorer.Properties;
using Telvonex.LoggerRegistryConfig;
using Telvonex.OptimizerCommon.Metadata;
using Telvonex.OptimizerCommon.Metadata.VideoObjectSearch;
using Telvonex.OptimizerCommon.Tracking;
using Telvonex.OptimizerCommon.Util.Data;

namespace Telvonex.EventExplorer.Dashboard.DataProviders.Metadata
{
    internal class VideoAnalyticsProvider : DeviceMetadataProvider
    {
        [Localizable(false)]
        private const string VehicleColorKey = "vehicle-color";
        [Localizable(false)]
        private const string UpperBodyColorKey = "upper-body-color";
        [Localizable(false)]
        private const string LowerBodyColorKey = "lower-body-color";
        [Localizable(false)]
        private const string ObjectTypeKey = "type";
        [Localizable(false)]
        private const string TravelDirectionKey = "travel-dir";
        [Localizable(false)]
        private const string RelativeSpeedKey = "rel-speed";
        [Localizable(false)]
        private const string AbsoluteSpeedKey = "abs-speed";
        [Localizable(false)]
        private const string DurationKey = "duration";

        /// <summary>
        /// Computed once, when the type is first used, for the column header;
        /// ConvertMpsToRegionalUnit reads the same IsMetric flag on every call to pick the matching
        /// factor.
        /// </summary>
        [Localizable(false)]
        private static string regionalSpeedUnit = RegionInfo.CurrentRegion.IsMetric ? "km/h" : "mph"; // RegionInfo.CurrentRegion is not affected by changes to CurrentCulture.

        /// <summary>
        /// One entry for each KnownColor value, pairing its display string with a hint; colors
        /// without a mapping in GetColorHintForKnownColor get ColorHint.None.
        /// </summary>
        private static List<KnownValueInfo> knownColorValues = Enum.GetValues(typeof(KnownColor)).Cast<KnownColor>()
                                                                   .Select(c => new KnownValueInfo(KnownColorDescription.AsDisplayString(c), GetColorHintForKnownColor(c)))
                                                                   .ToList();


        /// <summary>
        /// Built the same way as knownColorValues, one entry per ObjectClassType value with hints
        /// from GetColorHintForObjectClassType.
        /// </summary>
        private static List<KnownValueInfo> knownObjectClassTypeValues = Enum.GetValues(typeof(ObjectClassType)).Cast<ObjectClassType>()
                                                                             .Select(o => new KnownValueInfo(ObjectClassTypeDescription.AsDisplayString(o), GetColorHintForObjectClassType(o)))
                                                                             .ToList();


        private readonly TimeSpan liveReportInterval = TimeSpan.FromMinutes(1);

        /// <summary>
        /// Shared by the historical and live readers through the one OnObjectsFound handler, so an
        /// object seen by both is merged and gets a single row.
        /// </summary>
        private readonly VideoObjectCache videoObjectCache = new VideoObjectCache();

        /// <summary>
        /// The two partial reports that UpdateSearchReport combines; the playback one comes from
        /// the cache after the historical search, and the live one from the live reader each
        /// minute.
        /// </summary>
        private SearchReport playbackSearchReport  = new SearchReport();
        private SearchReport liveSearchReport  = new SearchReport();
        /// <summary>
        /// Set only for a fetch with the Live option; the handler compares the event sender against
        /// it to tell live objects from historical ones.
        /// </summary>
        private VideoObjectReader liveVideoObjectReader;

        /// <summary>
        /// Replaced by a new object on each update rather than changed in place, so a reader
        /// holding the old reference sees a complete report.
        /// </summary>
        public SearchReport SearchReport { get; private set; } = new SearchReport();

        /// <summary>
        /// The column list fixes the order in which the eight columns are offered to the base
        /// provider.
        /// </summary>
        public VideoAnalyticsProvider()
            : base(new Guid("14116339-C005-489B-A261-2270C22B058E"),
                   Resources.DataProviderVideoAnalyticsName,
                   new List<ColumnDefinition>
                   {
                       VehicleColorColumn,
                       UpperBodyColorColumn,
                       LowerBodyColorColumn,
                       TypeColumn,
                       TravelDirColumn,
                       RelativeSpeedColumn,
                       AbsoluteSpeedColumn,
                       DurationSecondsColumn,
                   })
        {
        }

        public event EventHandler NewSearchReport;

        /// <summary>
        /// Each column property builds a new ColumnDefinition on every access, keyed by one of the
        /// constant keys; CreateNewRecord uses these properties to build its row cells.
        /// </summary>
        public static ColumnDefinition VehicleColorColumn => new ColumnDefinition(VehicleColorKey,
                                                                                  typeof(string),
                                                                                  Resources.DataProviderVideoAnalyticsColumnVehicleColor,
                                                                                  knownColorValues);

        public static ColumnDefinition UpperBodyColorColumn => new ColumnDefinition(UpperBodyColorKey,
                                                                                    typeof(string),
                                                                                    Resources.DataProviderVideoAnalyticsColumnUpperBodyColor,
                                                                                    knownColorValues);

        public static ColumnDefinition LowerBodyColorColumn => new ColumnDefinition(LowerBodyColorKey,
                                                                                    typeof(string),
                                                                                    Resources.DataProviderVideoAnalyticsColumnLowerBodyColor,
                                                                                    knownColorValues);

        public static ColumnDefinition TypeColumn => new ColumnDefinition(ObjectTypeKey,
                                                                          typeof(string),
                                                                          Resources.DataProviderVideoAnalyticsColumnObjectType,
                                                                          knownObjectClassTypeValues);

        /// <summary>
        /// Numeric columns pass no known-value list and take their data properties from the double
        /// type.
        /// </summary>
        public static ColumnDefinition TravelDirColumn => new ColumnDefinition(TravelDirectionKey,
                                                                               typeof(double),
                                                                               Resources.DataProviderVideoAnalyticsColumnTravelDirection,
                                                                               null,
                                                                               DataProperties.FromType(typeof(double)));

        public static ColumnDefinition RelativeSpeedColumn => new ColumnDefinition(RelativeSpeedKey,
                                                                                   typeof(double),
                                                                                   Resources.DataProviderVideoAnalyticsColumnRelativeSpeed,
                                                                                   null,
                                                                                   DataProperties.FromType(typeof(double)));

        /// <summary>
        /// The unit in the header follows the region unit used by ConvertMpsToRegionalUnit.
        /// </summary>
        public static ColumnDefinition AbsoluteSpeedColumn => new ColumnDefinition(AbsoluteSpeedKey,
                                                                                   typeof(double),
                                                                                   string.Format(Resources.DataProviderVideoAnalyticsColumnAbsoluteSpeed, regionalSpeedUnit),
                                                                                   null,
                                                                                   DataProperties.FromType(typeof(double)));

        /// <summary>
        /// Duration is in seconds.
        /// </summary>
        public static ColumnDefinition DurationSecondsColumn => new ColumnDefinition(DurationKey,
                                                                                     typeof(double),
                                                                                     Resources.DataProviderVideoAnalyticsColumnDuration,
                                                                                     null,
                                                                                     DataProperties.FromType(typeof(double)));

        /// <summary>
        /// Only camera data sources are accepted, which matches the camera metadata lookup in
        /// HandleFetchAsync.
        /// </summary>
        public override IList<Guid> SupportedDataSourceTypes => new [] {
            DataSourceTypeIds.Camera
        }.ToList();

        public override DataProviderCapabilities Capabilities => DataProviderCapabilities.HistoricalData
                                                               | DataProviderCapabilities.Live
                                                               | DataProviderCapabilities.OfflineMode;

        /// <summary>
        /// CreateNewRecord looks up each object's device with the indexer, so the map must hold the
        /// device of every object that the readers report.
        /// </summary>
        public Dictionary<DeviceId, IDataSource> MetadataToDataSourceMap { get; private set; }
        
        protected override async Task HandleFetchAsync(IDataScope dataScope, DataProviderOptions options, CancellationToken ct)
        {
            // Clears everything from the previous fetch so merges, rows and reports start from
            // empty.
            videoObjectCache.Reset();
            SearchReport = new SearchReport();
            playbackSearchReport = new SearchReport();
            liveSearchReport = new SearchReport();
            // Cleared so the handler treats objects as historical until a new live reader is
            // created.
            liveVideoObjectReader = null;

            // It is theoretically possible to have more than one data source per device (e.g. analytics source and camera event source). That's why we are using GroupBy() here. 
            MetadataToDataSourceMap = dataScope.Items.Where(d => CameraDataCache.Instance.GetMetadata(d.DataSource) != null)
                                               .GroupBy(d => new DeviceId(CameraDataCache.Instance.GetMetadata(d.DataSource)))
                                               .ToDictionary(g => g.Key, g => g.First().DataSource);

            // FetchLiveDataAsync runs synchronously up to its first await, so
            // liveVideoObjectReader is already set when this call returns unless creating the
            // reader failed.
            if (options.HasFlag(DataProviderOptions.Live))
            {
                // The task is handed to Track instead of being awaited, so the live search runs
                // alongside the historical search below.
                FetchLiveDataAsync(dataScope, ct).Track(Tracker.Instance, "Fetch live analytics data");
            }

            var searchReport = await FetchHistoricalDataAsync(dataScope, ct);

            // On cancellation neither the historical report nor the live report loop is started.
            if (!ct.IsCancellationRequested)
            {
                DoReporting(searchReport);

                if (liveVideoObjectReader != null)
                {
                    // Started only after the historical report exists, so each live update is
                    // combined with the playback report from DoReporting.
                    UpdateLiveReportsAsync(liveVideoObjectReader, ct).Track(Tracker.Instance, "Update live reports");
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Drops cached objects and device reports when disposed through Dispose rather
                // than a finalizer.
                videoObjectCache.Reset();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Maps the seven basic colors to hints, with Gray spelled as ColorHint.Grey; every other
        /// KnownColor gets ColorHint.None.
        /// </summary>
        private static ColorHint GetColorHintForKnownColor(KnownColor knownColor)
        {
            switch (knownColor)
            {
                case KnownColor.White:  return ColorHint.White;
                case KnownColor.Black:  return ColorHint.Black;
                case KnownColor.Gray:   return ColorHint.Grey;
                case KnownColor.Red:    return ColorHint.Red;
                case KnownColor.Blue:   return ColorHint.Blue;
                case KnownColor.Green:  return ColorHint.Green;
                case KnownColor.Yellow: return ColorHint.Yellow;
                default:                return ColorHint.None;
            }
        }

        /// <summary>
        /// Gives each listed object class its own hint color; any value not listed falls back to
        /// ColorHint.None.
        /// </summary>
        private static ColorHint GetColorHintForObjectClassType(ObjectClassType objectClassType)
        {
            switch (objectClassType)
            {
                case ObjectClassType.Human:  return ColorHint.Green;
                case ObjectClassType.Face:   return ColorHint.Red;
                case ObjectClassType.Car:    return ColorHint.Blue;
                case ObjectClassType.Truck:  return ColorHint.Orange;
                case ObjectClassType.LicensePlate: return ColorHint.Purple;
                case ObjectClassType.Vehicle:return ColorHint.Pink;
                case ObjectClassType.Unknown:return ColorHint.Grey;
                default:                     return ColorHint.None;
            }
        }

        private async Task<SearchReport> FetchHistoricalDataAsync(IDataScope dataScope, CancellationToken ct)
        {
            // Reads from the base provider's playback reader, unlike FetchLiveDataAsync, which
            // uses the live reader.
            var videoObjectReader = new VideoObjectReader(MetadataPlaybackReader);
            
            // Subscribed before StartAsync so objects found during the search become rows as they
            // arrive.
            videoObjectReader.OnObjectsFound += VideoObjectReader_OnObjectsFound;

            var searchParameters = CreateSearchParameters(dataScope, isLive: false);
            // The report returned when the search ends is what HandleFetchAsync passes to
            // DoReporting.
            return await videoObjectReader.StartAsync(searchParameters, ct);
        }

        private async Task FetchLiveDataAsync(IDataScope dataScope, CancellationToken ct)
        {
            try
            {
                // Assigned before the first await, which HandleFetchAsync relies on when it checks
                // for a live reader after the historical search.
                liveVideoObjectReader = new VideoObjectReader(MetadataLiveReader);
                liveVideoObjectReader.OnObjectsFound += VideoObjectReader_OnObjectsFound;

                var searchParameters = CreateSearchParameters(dataScope, isLive: true);
                await liveVideoObjectReader.StartAsync(searchParameters, ct);
            }
            catch (OperationCanceledException)
            {
                // Ignore
            }
            catch (Exception ex)
            {
                // Other failures go to NotifyLiveDataError rather than propagating, so they do not
                // stop the historical fetch.
                NotifyLiveDataError(ex);
            }
        }

        /// <summary>
        /// Loops until the token is cancelled, at which point Task.Delay throws and ends the task;
        /// each pass replaces, rather than adds to, the live report with the reader's current
        /// totals.
        /// </summary>
        private async Task UpdateLiveReportsAsync(VideoObjectReader videoObjectReader, CancellationToken ct)
        {
            while (true)
            {
                await Task.Delay(liveReportInterval, ct);
                liveSearchReport = videoObjectReader.GetReport();
                UpdateSearchReport();
            }
        }

        /// <summary>
        /// Device reports are pushed into the cache first, and the cache's own SearchReport then
        /// becomes the playback half of the combined report.
        /// </summary>
        private void DoReporting(SearchReport searchReport)
        {
            TrackAnalyticsReport(searchReport);

            Log.Debug($"Video analytics data fetch complete. {searchReport}");
            foreach (var report in searchReport.DeviceReports)
            {
                videoObjectCache.AddDeviceReport(report.Key, report.Value);
            }

            playbackSearchReport = videoObjectCache.SearchReport;
            UpdateSearchReport();
        }

        /// <summary>
        /// Playback entries are copied first, then live entries are added to any matching device
        /// with the report's + operator. For example, a device in both reports gets playback +
        /// live, while a device only in the live report gets its live value unchanged.
        /// </summary>
        private void UpdateSearchReport()
        {
            var searchReport = new SearchReport();

            foreach (var deviceReport in playbackSearchReport.DeviceReports)
            {
                searchReport.DeviceReports[deviceReport.Key] = deviceReport.Value;
            }

            foreach (var deviceReport in liveSearchReport.DeviceReports)
            {
                searchReport.DeviceReports[deviceReport.Key] = searchReport.DeviceReports.TryGetValue(deviceReport.Key, out var existing) ? existing + deviceReport.Value : deviceReport.Value;
            }

            SearchReport = searchReport;
            NewSearchReport?.Invoke(this, new EventArgs());
        }

        private void VideoObjectReader_OnObjectsFound(object sender, VideoObjectsFoundEventArgs e)
        {
            foreach (var videoObject in e.VideoObjects)
            {
                // Every object in one event shares the same sender, so each object in the batch
                // gets the same isLive value.
                var isLive = sender == liveVideoObjectReader;
                HandleNewVideoObject(videoObject, isLive);
            }
        }

        private void HandleNewVideoObject(VideoObject videoObject, bool isLive)
        {
            var mergedVideoObject = videoObjectCache.AddOrMergeIfExists(videoObject);
            // The object counts as new only when the cache returns the very instance passed in;
            // any other result means it merged into an earlier entry, so no second row or
            // notification is produced.
            var isNewRecord = mergedVideoObject == videoObject;
            if (isNewRecord)
            {
                CreateNewRecord(videoObject);
                NotifyNewData(isLive);
            }
        }

        [Localizable(false)]
        private void TrackAnalyticsReport(SearchReport searchReport)
        {
            // The flags are the bool.ToString() text and are true when at least one device report
            // matches.
            var eventProperties = new Dictionary<string, string>()
            {
                { "IsAnalytics", searchReport.DeviceReports.Any(d => !d.Value.DataRanges.IsEmpty).ToString() },
                { "HasObjectType", searchReport.DeviceReports.Any(d => d.Value.DetectedObjectAttributes.HasFlag(ObjectAttribute.ObjectType)).ToString() },
                { "HasVehicleType", searchReport.DeviceReports.Any(d => d.Value.DetectedObjectAttributes.HasFlag(ObjectAttribute.VehicleType)).ToString() },
                { "HasColor", searchReport.DeviceReports.Any(d => d.Value.DetectedObjectAttributes.HasFlag(ObjectAttribute.Color)).ToString() }
            };

            // ObjectsPerHour averages a per-device rate, and devices with no searched time count
            // as 0 but still take part in the average. For example, 120 objects over 2 hours (60)
            // and a device with zero duration (0) average to 30; no device reports gives 0.
            var eventNumericProperties = new Dictionary<string, double>()
            {
                { "ObjectsPerHour", searchReport.DeviceReports.Count > 0 ? searchReport.DeviceReports.Average(d => {

                    if (d.Value.SearchedRanges.Duration.Ticks <= 0)
                    {
                        return 0;
                    }

                    return d.Value.ObjectCount / d.Value.SearchedRanges.Duration.TotalHours;
                }) : 0 },
                { "ConsolidatedMetadataDeviceCount", searchReport.DeviceReports.Count(d => d.Value.HasConsolidatedMetadata) },           
            };

            Tracker.Instance.TrackEvent("Dashboard Video Analytics Report", eventProperties, eventNumericProperties);
        }

        private void CreateNewRecord(VideoObject videoObject)
        {
            // The type cell is always present; color, direction, speed and duration cells below
            // are added only when the object carries the data.
            var rowCellValues = new List<RowCellValue>() { new RowCellValue(TypeColumn, ObjectClassTypeDescription.AsDisplayString(videoObject.ObjectClassType)) };

            if (videoObject.TryGetColor(ObjectColor.Vehicle, out var vehicleColor))
            {
                rowCellValues.Add(new RowCellValue(VehicleColorColumn, KnownColorDescription.AsDisplayString(vehicleColor)));
            }

            if (videoObject.TryGetColor(ObjectColor.UpperBody, out var upperBodyColor))
            {
                rowCellValues.Add(new RowCellValue(UpperBodyColorColumn, KnownColorDescription.AsDisplayString(upperBodyColor)));
            }

            if (videoObject.TryGetColor(ObjectColor.LowerBody, out var lowerBodyColor))
            {
                rowCellValues.Add(new RowCellValue(LowerBodyColorColumn, KnownColorDescription.AsDisplayString(lowerBodyColor)));
            }

            var objectTrackingInfo = videoObject.ObjectTrackingInfo;
            if (objectTrackingInfo != null)
            {
                // Direction and relative speed both need tracking info, so objects without it
                // leave these two cells empty.
                rowCellValues.Add(new RowCellValue(TravelDirColumn, CalculateTravelDirectionDegrees(objectTrackingInfo)));
                rowCellValues.Add(new RowCellValue(RelativeSpeedColumn, CalculateRelativeSpeed(videoObject, objectTrackingInfo)));
            }

            // Uses the highest recorded absolute speed, and the cell is omitted when the object
            // has no movement data or no speed values.
            var maximumSpeed = videoObject.AbsoluteMovement?.SpeedMetersPerSecond?.Max;
            if (maximumSpeed != null)
            {
                rowCellValues.Add(new RowCellValue(AbsoluteSpeedColumn, ConvertMpsToRegionalUnit(maximumSpeed.Value)));
            }

            rowCellValues.Add(new RowCellValue(DurationSecondsColumn, videoObject.Duration.TotalSeconds));

            // The row is placed at the object's start time under the data source that
            // HandleFetchAsync mapped to its device.
            AddNewRow(videoObject.StartTimeUtc, MetadataToDataSourceMap[videoObject.Id.DeviceId], rowCellValues);
        }

        /// <summary>
        /// Converts meters per second with the standard factors, so 10 m/s becomes 36 km/h or about
        /// 22.37 mph.
        /// </summary>
        private double ConvertMpsToRegionalUnit(double metersPerSeconds)
        {
            if (RegionInfo.CurrentRegion.IsMetric) // RegionInfo.CurrentRegion is not affected by changes to CurrentCulture.
            {
                return metersPerSeconds * 3.6; // km/h
            }

            return metersPerSeconds * 2.23693629; // mph
        }

        private double CalculateRelativeSpeed(VideoObject videoObject, ObjectTrackingInfo objectTrackingInfo)
        {
            // Relative speed is the tracked travel distance divided by the seconds between start
            // and end, so 0.5 over 2 seconds gives 0.25 per second.
            var time = videoObject.EndTimeUtc - videoObject.StartTimeUtc;
            // A zero or negative time span returns 0 instead of dividing by zero.
            if (time.Ticks <= 0)
            {
                return 0;
            }

            return objectTrackingInfo.TravelDistance / time.TotalSeconds;
        }

        /// <summary>
        /// Direction is the angle of the line from the first to the last bounding-box centre.
        /// Moving toward negative X gives 90° and toward positive X gives 270°. A negative dX lands
        /// in the 0–180° half and any other dX in the 180–360° half. An object that ends where it
        /// started gets 0.
        /// </summary>
        private double CalculateTravelDirectionDegrees(ObjectTrackingInfo trackingInfo)
        {
            // First() and Last() throw on an empty sequence, so the bounding-box sequence must
            // hold at least one box.
            var first = trackingInfo.BoundingBoxSequence.GetEnumerable().First().CenterOfGravity;
            var last = trackingInfo.BoundingBoxSequence.GetEnumerable().Last().CenterOfGravity;
            var dX = last.X - first.X;
            var dY = last.Y - first.Y;
            // An object that did not move returns 0 before the 0/0 division below.
            if (dX == 0 && dY == 0)
            {
                return 0;
            }

            double radiansAngle;

            if (dX < 0f)
            {
                // Atan gives a value between -π/2 and π/2, so adding π/2 keeps the result between
                // 0° and 180°; dX -1 with dY 0 gives 90°, and dX -1 with dY 1 gives 45°.
                radiansAngle = Math.Atan(dY / dX) + Math.PI / 2;
            }
            else
            {
                // The extra π moves the result into 180°–360°; dX 1 with dY 0 gives 270°. When dX
                // is 0 and the coordinates are floating point, dY/dX is an infinity, so positive
                // dY gives 360° and negative dY gives 180°.
                radiansAngle = Math.Atan(dY / dX) + Math.PI / 2 + Math.PI;
            }

            return radiansAngle * 180 / Math.PI;
        }
    }
}
