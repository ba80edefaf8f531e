/*
 * Runs a forensic search for tracked video objects on metadata devices, filters each object
 * against the user's criteria and raises OnMatch with the ones that pass. StartAsync first replays
 * matching objects from a cache kept between calls. It then subtracts the time ranges already
 * searched for each device and reads only the rest through DoHybridSearchAsync, which splits
 * devices between a database reader and a playback reader that run at the same time. Both readers
 * report through VideoObjectReader_OnObjectsFound, which drops objects already cached, records
 * which source each device uses and hands new objects to HandleNewObjects. IsMatch relies on
 * fields that StartAsync sets before any reader starts.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Telvonex.OptimizerCommon.Metadata;
using Telvonex.OptimizerCommon.Metadata.VideoObjectSearch;
using Telvonex.OptimizerCommon.Metadata.Source;
using Telvonex.OptimizerCommon.Util;
using Telvonex.OptimizerCommon.Util.Data;
using Telvonex.SearchAgents.Filters;
using VideoOS.Platform.Search;
using VideoOS.Platform.Search.FilterValues;

namespace Telvonex.SearchAgents.ForensicSearch
{
    /// <summary>
    /// Keeps state across calls to StartAsync. A search that shares at least one device with the
    /// previous one reuses the cache and its searched ranges, so only uncovered time ranges are
    /// read again.
    /// </summary>
    class VideoObjectSearcher
    {
        /// <summary>
        /// Compared with the change of each centre coordinate in GetObjectDirectionIds. For
        /// example, a shift of 0.15 in X counts as right, and a shift of -0.2 in Y counts as up.
        /// </summary>
        const double TravelDirectionTreshold = 0.1;

        /// <summary>
        /// Holds every unique object seen and, for each device, the ranges already searched. It is
        /// reset only when IsNewSearch says the device set changed completely.
        /// </summary>
        readonly VideoObjectCache videoObjectCache = new VideoObjectCache();
        /// <summary>
        /// Its OnObjectsFound is wired to the same handler as each playback reader, so both sources
        /// go through one deduplication path.
        /// </summary>
        readonly VideoObjectDatabaseReader videoObjectDatabaseReader;

        SearchParameters searchParameters;
        SearchCriteria searchCriteria;
        /// <summary>
        /// Maps each device to the source whose objects IsMatch accepts. The handler writes an
        /// entry before the first object of that device reaches HandleNewObjects, and the map is
        /// cleared together with the cache.
        /// </summary>
        Dictionary<DeviceId, string> selectedSearchSourceMap = new Dictionary<DeviceId, string>();
        /// <summary>
        /// Rebuilt on every StartAsync. A value is null when the device has no related camera,
        /// because of the ?. operator. It is used to pick the region selections that belong to an
        /// object's camera.
        /// </summary>
        Dictionary<DeviceId, VideoOS.Platform.FQID> metadataToCameraMap = new Dictionary<DeviceId, VideoOS.Platform.FQID>();

        public VideoObjectSearcher()
        {
            videoObjectDatabaseReader = new VideoObjectDatabaseReader();
            videoObjectDatabaseReader.OnObjectsFound += VideoObjectReader_OnObjectsFound;
        }

        /// <summary>
        /// Raised from HandleNewObjects. That can run on the thread pool through SearchCacheAsync,
        /// or on whatever thread a reader raises OnObjectsFound from.
        /// </summary>
        public event EventHandler<VideoObjectsFoundEventArgs> OnMatch;
        /// <summary>
        /// Reset to zero on each StartAsync. It counts every object passed to OnMatch in that run,
        /// cached ones included.
        /// </summary>
        public int MatchCount { get; private set; }

        public async Task<SearchReport> StartAsync(SearchParameters searchParameters,
            SearchCriteria searchCriteria,
            CancellationToken ct)
        {
            // Must run before the fields are overwritten below, since IsNewSearch compares against
            // the previous parameters.
            if (IsNewSearch(searchParameters))
            {
                videoObjectCache.Reset();
                selectedSearchSourceMap.Clear();
            }

            this.searchParameters = searchParameters;
            this.searchCriteria = searchCriteria;

            // ToDictionary throws ArgumentException if the same DeviceId appears twice in the
            // parameters.
            this.metadataToCameraMap = searchParameters.DeviceParameters.ToDictionary(d => d.DeviceId, d => DeviceItem.GetFirstRelatedCamera(d.Device)?.FQID);

            MatchCount = 0;
            // Awaited before any new reading starts, so cached matches are reported first and
            // never interleave with fresh results.
            await SearchCacheAsync(searchParameters, ct);

            var deviceParameters = new List<DeviceParameters>();
            foreach (DeviceParameters devParam in searchParameters.DeviceParameters)
            {
                DeviceReport deviceReport = videoObjectCache.GetDeviceReport(devParam.DeviceId);
                // Only the part not yet covered is searched. For example, a request for
                // 10:00–12:00 with 10:00–11:00 already searched leaves 11:00–12:00.
                TimeRangeCollection searchTimeRanges = devParam.TimeRanges - deviceReport.SearchedRanges;
                if (!searchTimeRanges.IsEmpty)
                {
                    deviceParameters.Add(new DeviceParameters(devParam.Device, searchTimeRanges));
                }
            }

            // When every range is already covered, no reader runs and the report comes from the
            // cache alone.
            if (deviceParameters.Count > 0)
            {
                await DoHybridSearchAsync(deviceParameters, ct);
            }

            return videoObjectCache.SearchReport;
        }

        /// <summary>
        /// For each entry of list1, the first list2 entry with the same device has its ranges
        /// subtracted, and empty results are dropped. Devices absent from list2 are kept unchanged,
        /// and entries found only in list2 are ignored.
        /// </summary>
        static List<DeviceParameters> SubtractDeviceParametersLists(
            List<DeviceParameters> list1,
            List<DeviceParameters> list2)
        {
            List<DeviceParameters> list3 = new List<DeviceParameters>();
            foreach (var dp1 in list1)
            {
                var dp2 = list2.FirstOrDefault(p => dp1.DeviceId == p.DeviceId);
                if(dp2 != null)
                {
                    var timeRanges = dp1.TimeRanges - dp2.TimeRanges;
                    if(!timeRanges.IsEmpty)
                        list3.Add(new DeviceParameters(dp1.Device, timeRanges));
                }
                else
                {
                    list3.Add(dp1);
                }
            }

            return list3;
        }

        //Handles searches where all the video and analytics may not present at the time of the search
        async Task DoHybridSearchAsync(List<DeviceParameters> deviceParameters, CancellationToken ct)
        {
            IList<Task<SearchReport>> searchTasks = new List<Task<SearchReport>>();

            // The database reader reports which devices and ranges it can serve. Everything else
            // goes to the playback reader.
            List<DeviceParameters> availableLiveObjectsDevs = videoObjectDatabaseReader.GetAvailableDeviceParameters(deviceParameters);
            List<DeviceParameters> notAvailableObjectsDevs = SubtractDeviceParametersLists(deviceParameters, availableLiveObjectsDevs);

            // Both tasks are started before awaiting, so the two sources read concurrently with
            // the same order and cookie, even when one list is empty.
            searchTasks.Add(videoObjectDatabaseReader.StartAsync(new SearchParameters(availableLiveObjectsDevs, searchParameters.AscendingOrder, searchParameters.Cookie), ct));

            // A new playback reader is created on each call. It subscribes to the synchronized
            // handler, so its objects share the cache with the database reader's.
            IVideoObjectSource videoObjectReader = new VideoObjectReader(new MetadataPlaybackReader());
            videoObjectReader.OnObjectsFound += VideoObjectReader_OnObjectsFound;
            searchTasks.Add(videoObjectReader.StartAsync(new SearchParameters(notAvailableObjectsDevs, searchParameters.AscendingOrder, searchParameters.Cookie), ct));

            // If either task faults or is cancelled, the await throws and none of the device
            // reports below are recorded.
            IEnumerable<SearchReport> searchReports = await Task.WhenAll(searchTasks);
            foreach (var deviceReport in searchReports.SelectMany(s => s.DeviceReports))
            {
                // Recording reports only after both finish marks those ranges as searched, so the
                // next overlapping StartAsync skips them.
                videoObjectCache.AddDeviceReport(deviceReport.Key, deviceReport.Value);
            }
        }

        //Used for fetching already cached video objects, accesses cache directly 
        Task SearchCacheAsync(SearchParameters searchParameters, CancellationToken ct)
        {
            // An empty cache has nothing to replay, so no thread-pool work is queued.
            if (videoObjectCache.VideoObjectCount == 0)
            {
                return Task.CompletedTask;
            }

            // Because ct is passed to Task.Run, a token already cancelled cancels the task, and
            // the await in StartAsync then throws.
            return Task.Run(() =>
            {
                IEnumerable<VideoObject> videoObjects = videoObjectCache.GetObjects(searchParameters);

                // Checked after fetching and before matching, so a cancelled search raises no
                // OnMatch for cached objects.
                if (ct.IsCancellationRequested)
                {
                    return;
                }
                HandleNewObjects(videoObjects, searchParameters.Cookie);
            }, ct);
        }

        void HandleNewObjects(IEnumerable<VideoObject> videoObjects, object cookie)
        {
            // Materialized once, so the count added to MatchCount equals the list given to
            // OnMatch.
            var newMatches = videoObjects.Where(v => IsMatch(v)).ToList();

            if (newMatches.Count > 0)
            {
                MatchCount += newMatches.Count;
                OnMatch?.Invoke(this, new VideoObjectsFoundEventArgs(newMatches, cookie));
            }
        }

        [Localizable(false)]
        bool IsMatch(VideoObject videoObject)
        {
            // An object is rejected unless its source equals the one chosen for its device.
            if (selectedSearchSourceMap[videoObject.Id.DeviceId] != videoObject.Id.Source)
            {
                return false;
            }

            //Detection of these objectTypes does not exist. Sort them out for now
            if ((ObjectClassType)videoObject.ObjectClassType == ObjectClassType.LicensePlate ||
               (ObjectClassType)videoObject.ObjectClassType == ObjectClassType.Face)
            {
                return false;
            }

            var trackingInfo = videoObject.ObjectTrackingInfo;

            // Filters are applied in turn, and the first one that fails rejects the object. An
            // object therefore has to pass all of them.
            foreach (var searchFilter in ForensicSearchFilterList.GetList())
            {
                var filterValues = searchCriteria.GetFilterValues(searchFilter);

                if (!filterValues.Any())
                {
                    // With no value in the criteria, the filter's default value is applied, so
                    // defaults still constrain the match.
                    filterValues = new ReadOnlyCollection<FilterValueBase>(new List<FilterValueBase> { searchFilter.CreateValue() });
                }

                switch (searchFilter.FilterType)
                {
                    case SearchFilterType.TimeOfDay:
                        {
                            var doubleRangeFilterValue = (DoubleRangeFilterValue)filterValues.First();
                            // Passes if either the local start hour or the local end hour falls in
                            // the range.
                            if (!MatchTimeOfDayFilter(doubleRangeFilterValue, videoObject.StartTimeUtc.ToLocalTime()) &&
                                !MatchTimeOfDayFilter(doubleRangeFilterValue, videoObject.EndTimeUtc.ToLocalTime()))
                            {
                                return false;
                            }
                            break;
                        }
                    case SearchFilterType.MinTimeInScene:
                        {
                            var doubleFilterValue = (DoubleFilterValue)filterValues.First();
                            // For example, an object seen for 3.5 seconds is rejected by a minimum
                            // of 5.
                            if (videoObject.Duration.TotalSeconds < doubleFilterValue.Value)
                            {
                                return false;
                            }
                            break;
                        }
                    case SearchFilterType.ObjectType:
                        {
                            var selectedIds = ((SelectionFilterValue)filterValues.First()).SelectedIds;
                            // An empty selection places no restriction.
                            if (selectedIds.Any())
                            {
                                var objectTypeIds = GetObjectClassIds(videoObject);
                                // One shared ID is enough. Selecting Vehicle matches a car,
                                // because GetObjectClassIds adds both the Vehicle and Car IDs.
                                if (!selectedIds.Any(s => objectTypeIds.Contains(s)))
                                {
                                    return false;
                                }
                            }
                            break;
                        }
                    case SearchFilterType.VehicleColor:
                        {
                            var selectedIds = ((SelectionFilterValue)filterValues.First()).SelectedIds;
                            if (selectedIds.Any())
                            {
                                var colorIds = GetObjectColorIds(videoObject);
                                // Passes if any of the object's colours is selected.
                                if (!selectedIds.Any(s => colorIds.Contains(s)))
                                {
                                    return false;
                                }
                            }
                            break;
                        }
                }

                // Objects without tracking info skip the sway, region and direction filters and
                // pass them.
                if (trackingInfo != null)
                {
                    switch (searchFilter.FilterType)
                    {
                        case SearchFilterType.SwayingObjects:
                            {
                                var doubleRangeFilterValue = (DoubleRangeFilterValue)filterValues.First();
                                // Habitat size is scaled by 100. For example, with Low 5 and High
                                // 50, width 0.03 gives 3 and height 0.2 gives 20, so the object
                                // passes because one dimension is inside the range.
                                var trackingWidth = 100 * trackingInfo.Habitat.Width;
                                var trackingHeight = 100 * trackingInfo.Habitat.Height;
                                if ((trackingWidth < doubleRangeFilterValue.Low && trackingHeight < doubleRangeFilterValue.Low) ||
                                    (trackingWidth > doubleRangeFilterValue.High && trackingHeight > doubleRangeFilterValue.High))
                                {
                                    return false;
                                }
                                break;
                            }
                        case SearchFilterType.Region:
                            {
                                var regionSelectionFilterValue = (RegionSelectionFilterValue)filterValues.First();

                                // Only selections made on this object's camera apply. With none,
                                // the region filter passes.
                                var regionSelections = regionSelectionFilterValue.Selections.Where(r => r.Item.FQID.Equals(metadataToCameraMap[videoObject.Id.DeviceId]));
                                foreach (var selection in regionSelections)
                                {
                                    // A mask made entirely of '1' covers the whole frame and is
                                    // not tested. Every other selection for the camera must match
                                    // the motion mask.
                                    var selectedAll = selection.Mask.All(c => c == '1');
                                    if (!selectedAll && !trackingInfo.MotionMask.IsMatchingRegionSelection(selection))
                                    {
                                        return false;
                                    }
                                }
                                break;
                            }
                        case SearchFilterType.Direction:
                            {
                                var selectedIds = ((SelectionFilterValue)filterValues.First()).SelectedIds;

                                if (selectedIds.Any())
                                {
                                    var objectDirectionIds = GetObjectDirectionIds(trackingInfo);
                                    // Every selected direction must be present. Selecting Right
                                    // and Up rejects an object that moved right only.
                                    if (!selectedIds.All(s => objectDirectionIds.Contains(s)))
                                    {
                                        return false;
                                    }
                                }
                                break;
                            }
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Compares whole hours only, with the end excluded. A range whose end is below its start
        /// wraps past midnight: with Low 22 and High 6, the end becomes 30 and hour 2 becomes 26,
        /// which matches, while hour 21 does not. Equal bounds match nothing.
        /// </summary>
        bool MatchTimeOfDayFilter(DoubleRangeFilterValue doubleRangeFilterValue, DateTime time)
        {
            double startTimeOfDay = doubleRangeFilterValue.Low;
            double endTimeOfDay = doubleRangeFilterValue.High;
            double timeToCheck = time.TimeOfDay.Hours;

            if (endTimeOfDay < startTimeOfDay)
            {
                endTimeOfDay += 24;
                if (timeToCheck < startTimeOfDay)
                {
                    timeToCheck += 24;
                }
            }

            return timeToCheck >= startTimeOfDay && timeToCheck < endTimeOfDay;
        }

        List<Guid> GetObjectDirectionIds(ObjectTrackingInfo trackingInfo)
        {
            var directionIds = new List<Guid>();

            // Needs at least one box, because First throws InvalidOperationException on an empty
            // sequence. Only the first and last boxes are used.
            var firstRect = trackingInfo.BoundingBoxSequence.GetEnumerable().First();
            Point startPoint = firstRect.CenterOfGravity;

            var lastRect = trackingInfo.BoundingBoxSequence.GetEnumerable().Last();
            Point endPoint = lastRect.CenterOfGravity;

            // Travel is measured between the centres of the first and last boxes only. A movement
            // of at most TravelDirectionTreshold on an axis yields no direction on that
            // axis, so a still object matches no selected direction.
            double travelX = endPoint.X - startPoint.X;
            double travelY = endPoint.Y - startPoint.Y;

            if (travelX > TravelDirectionTreshold)
            {
                directionIds.Add(ForensicSearchFilterList.DirectionRightId);
            }
            else if (travelX < -TravelDirectionTreshold)
            {
                directionIds.Add(ForensicSearchFilterList.DirectionLeftId);
            }

            if (travelY > TravelDirectionTreshold)
            {
                // A positive Y change maps to down, as with image coordinates where Y grows
                // downwards.
                directionIds.Add(ForensicSearchFilterList.DirectionDownId);
            }
            else if (travelY < -TravelDirectionTreshold)
            {
                directionIds.Add(ForensicSearchFilterList.DirectionUpId);
            }

            return directionIds;
        }

        /// <summary>
        /// Specific vehicle classes also yield the generic Vehicle ID, so a Vehicle selection
        /// covers buses, cars, trucks and bikes.
        /// </summary>
        List<Guid> GetObjectClassIds(VideoObject videoObject)
        {
            var classIds = new List<Guid>();

            switch ((ObjectClassType)videoObject.ObjectClassType)
            {
                case ObjectClassType.Human:
                    classIds.Add(ForensicSearchFilterList.ObjectTypeHumanId);
                    break;
                case ObjectClassType.Vehicle:
                    classIds.Add(ForensicSearchFilterList.ObjectTypeVehicleId);
                    break;
                case ObjectClassType.Bus:
                    classIds.Add(ForensicSearchFilterList.ObjectTypeVehicleId);
                    classIds.Add(ForensicSearchFilterList.ObjectTypeBusId);
                    break;
                case ObjectClassType.Car:
                    classIds.Add(ForensicSearchFilterList.ObjectTypeVehicleId);
                    classIds.Add(ForensicSearchFilterList.ObjectTypeCarId);
                    break;
                case ObjectClassType.Truck:
                    classIds.Add(ForensicSearchFilterList.ObjectTypeVehicleId);
                    classIds.Add(ForensicSearchFilterList.ObjectTypeTruckId);
                    break;
                case ObjectClassType.Bike:
                    classIds.Add(ForensicSearchFilterList.ObjectTypeVehicleId);
                    classIds.Add(ForensicSearchFilterList.ObjectTypeBikeId);
                    break;
                // These produce no IDs, so any non-empty object type selection rejects them.
                case ObjectClassType.Unknown:
                case ObjectClassType.Other:
                default:
                    break;
            }

            return classIds;
        }

        /// <summary>
        /// Null descriptors give an empty list. A colour that appears twice adds its ID twice,
        /// which does not affect the Contains checks in IsMatch.
        /// </summary>
        List<Guid> GetObjectColorIds(VideoObject videoObject)
        {
            var colorIds = new List<Guid>();

            if (videoObject.ColorDescriptors != null)
            {
                var colors = videoObject.ColorDescriptors.
                    Select(c => c.KnownColor);

                foreach (Telvonex.OptimizerCommon.Util.SafeEnum<Telvonex.OptimizerCommon.Metadata.VideoObjectSearch.KnownColor> knownColor in colors)
                {
                    switch ((KnownColor)knownColor)
                    {
                        case KnownColor.White:
                            colorIds.Add(ForensicSearchFilterList.ColorWhiteId);
                            break;
                        case KnownColor.Black:
                            colorIds.Add(ForensicSearchFilterList.ColorBlackId);
                            break;
                        case KnownColor.Gray:
                            colorIds.Add(ForensicSearchFilterList.ColorGrayId);
                            break;
                        case KnownColor.Red:
                            colorIds.Add(ForensicSearchFilterList.ColorRedId);
                            break;
                        case KnownColor.Blue:
                            colorIds.Add(ForensicSearchFilterList.ColorBlueId);
                            break;
                        case KnownColor.Green:
                            colorIds.Add(ForensicSearchFilterList.ColorGreenId);
                            break;
                        case KnownColor.Yellow:
                            colorIds.Add(ForensicSearchFilterList.ColorYellowId);
                            break;
                        default:
                            break;
                    }
                }
            }

            return colorIds;
        }

        /// <summary>
        /// A search is new when there is no previous one or it shares no device with the previous
        /// one. A single shared device keeps the cache.
        /// </summary>
        bool IsNewSearch(SearchParameters newSearchParameters)
        {
            if (searchParameters == null)
            {
                return true;
            }

            var sharesAnyDevice = searchParameters.DeviceParameters.Any(p1 => newSearchParameters.DeviceParameters.Any(p2 => p1.DeviceId == p2.DeviceId));
            return !sharesAnyDevice;
        }

        /// <summary>
        /// Locks on the instance, so callbacks from the two concurrent readers do not interleave
        /// their cache, map and event updates.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        private void VideoObjectReader_OnObjectsFound(object sender, VideoObjectsFoundEventArgs e)
        {
            var uniqueVideoObjects = new List<VideoObject>();
            foreach (var obj in e.VideoObjects)
            {
                // Only objects the cache did not already hold go on, so repeats from either reader
                // or from earlier searches are not reported twice.
                if (videoObjectCache.AddIfNotExist(obj))
                {
                    DeviceId deviceId = obj.Id.DeviceId;
                    // These two sources override any earlier choice for the device. Any other
                    // source only fills a missing or empty entry, so once one of these arrives,
                    // later objects from other sources fail IsMatch.
                    if (obj.Id.Source == "AnalyticsSceneDescription" ||
                        obj.Id.Source == "objectanalytics")
                    {
                        selectedSearchSourceMap[deviceId] = obj.Id.Source;
                    }
                    else if (!selectedSearchSourceMap.TryGetValue(deviceId, out string sourceType) || 
                        string.IsNullOrEmpty(sourceType))
                    {
                        selectedSearchSourceMap[deviceId] = obj.Id.Source;
                    }
                    uniqueVideoObjects.Add(obj);
                }
            }
            // Called even with an empty list. HandleNewObjects then raises nothing.
            HandleNewObjects(uniqueVideoObjects, e.Cookie);
        }
    }
}
