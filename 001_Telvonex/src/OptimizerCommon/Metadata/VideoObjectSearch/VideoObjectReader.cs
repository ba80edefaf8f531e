/*
 * Turns a stream of raw metadata packets into completed video objects for one search. StartAsync
 * resets the per-search state and then awaits the metadata reader. While that runs, each packet is
 * parsed, and the parser's frame events build per-object frame lists in frameCache. An object
 * closes in three cases: its device's delete list names it (ascending reads only), it has gone
 * more than ten minutes without a frame, or the search ends and StartAsync flushes what is left. A
 * closed object is summarized by CreateVideoObject and raised through OnObjectsFound, and the
 * report then gets searched ranges, data ranges and parse error logs.
 */
using Telvonex.LoggerRegistryConfig;
using Telvonex.OptimizerCommon.Metadata.Analytics;
using Telvonex.OptimizerCommon.Metadata.Source;
using Telvonex.OptimizerCommon.Util;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using VideoOS.Platform;
using Telvonex.OptimizerCommon.Util.Data;

namespace Telvonex.OptimizerCommon.Metadata.VideoObjectSearch
{
    internal class VideoObjectReader : IVideoObjectSource
    {
        #region baseclass
        private readonly MetadataParser metadataParser;
        private readonly IMetadataReader metadataReader;
        private readonly FrameCache frameCache = new FrameCache();
        private SearchReport searchReport = new SearchReport();
        /// <summary>
        /// Per-device parse counters, rebuilt by StartAsync; a packet from a device missing from
        /// the search parameters fails the dictionary lookup in MetadataReader_OnMetadata.
        /// </summary>
        private Dictionary<DeviceId, MetadataContent> metadataContents = new Dictionary<DeviceId, MetadataContent>();
        /// <summary>
        /// Set from the search parameters; it decides the direction of data ranges, the staleness
        /// test, whether delete lists are used and which end of a frame list counts as the start.
        /// </summary>
        private bool isAscendingOrder;
        /// <summary>
        /// Per-device time windows where analytics were seen, copied into each device report when
        /// the search ends.
        /// </summary>
        private Dictionary<DeviceId, TimeRangeCollection> dataRanges = new Dictionary<DeviceId, TimeRangeCollection>();

        /// <summary>
        /// Subscriptions are made once here, so every later search runs through the same handlers,
        /// which use whatever state StartAsync last set.
        /// </summary>
        public VideoObjectReader(IMetadataReader metadataReader)
        {
            this.metadataReader = metadataReader;
            metadataReader.OnMetadata += MetadataReader_OnMetadata;

            metadataParser = new MetadataParser();
            metadataParser.OnVideoFrameObject += MetadataParser_OnVideoFrameObject;
            metadataParser.OnVideoObjectTree += MetadataParser_OnVideoObjectTree;
            metadataParser.OnSimpleEvent += MetadataParser_OnSimpleEvent;
        }

        /// <summary>
        /// Raised once per closed object, each time with a single VideoObject and the cookie of the
        /// packet or search that closed it.
        /// </summary>
        public virtual event EventHandler<VideoObjectsFoundEventArgs> OnObjectsFound;

        /// <summary>
        /// The report of the running or last search, as far as it has come.
        /// </summary>
        public SearchReport GetReport() => searchReport;

        public async Task<SearchReport> StartAsync(SearchParameters searchParameters, CancellationToken ct = default)
        {
            // All per-search state is replaced before the reader starts, because the event
            // handlers write into it during the await below.
            metadataContents = searchParameters.DeviceParameters.ToDictionary(p => p.DeviceId, d => new MetadataContent());
            dataRanges = searchParameters.DeviceParameters.ToDictionary(p => p.DeviceId, d => new TimeRangeCollection());
            searchReport = new SearchReport(searchParameters.DeviceParameters.Select(d => d.Device));
            frameCache.Clear();
            isAscendingOrder = searchParameters.AscendingOrder;

            // Packets arrive through MetadataReader_OnMetadata while this call is pending.
            SearchedRangeCollection searchedRanges = await metadataReader.StartAsync(searchParameters, ct);
            
            // Objects still open at this point had no delete and no timeout, so they are closed
            // here with the search's cookie.
            foreach (KeyValuePair<SourceObjectId, List<Metadata.Analytics.FrameObject>> o in frameCache)
                HandleCompleteObject(o.Key, searchParameters.Cookie);

            // Every device key in searchedRanges needs an entry in the report and in dataRanges,
            // or the indexers throw.
            foreach (KeyValuePair<DeviceId, TimeRangeCollection> s in searchedRanges)
            {
                searchReport.DeviceReports[s.Key].SearchedRanges = s.Value;
                searchReport.DeviceReports[s.Key].DataRanges = dataRanges[s.Key];
            }

            foreach (KeyValuePair<DeviceId, MetadataContent> m in metadataContents)
            {
                // Only devices with at least one parse error are logged, with the count and the
                // last message kept by MetadataContent.
                if (m.Value.ErrorCount > 0)
                {
                    string deviceName = searchReport.DeviceReports[m.Key].DeviceName;
                    Log.Warn($"Parse errors ({m.Value.ErrorCount}) " + $"occurred for {deviceName}: {m.Value.LastError}");
                }
            }

            return searchReport;
        }

        private void MetadataReader_OnMetadata(object sender, MetadataEventArgs e)
        {
            DeviceId deviceId = new DeviceId(e.Device);
            // Stale objects are closed before this packet's frames join the cache.
            CleanUpOldObjects(deviceId, e.VmsUtcTime, e.Cookie);
            MetadataContent metadataContent = metadataParser.Parse(e.Data, e.VmsUtcTime, e.Device, e.Cookie);
            // The data range step runs only for packets that carried analytics.
            // Counters are still summed for every packet, including failed parses.
            if (metadataContent.AnalyticsCount > 0)
            {
                // Each analytics packet marks a 10 s window pointing in the reading direction: for
                // a packet at time t, an ascending read adds t to t+10 s and a descending read
                // adds t-10 s to t.
                dataRanges[deviceId].Add(isAscendingOrder ? new TimeRange(e.VmsUtcTime, e.VmsUtcTime.AddSeconds(10.0)) : new TimeRange(e.VmsUtcTime.AddSeconds(-10.0), e.VmsUtcTime));
            }
            metadataContents[deviceId] += metadataContent;
        }

        /// <summary>
        /// Frames are keyed by device, object id and source, so one id reported by two sources
        /// forms two objects. A second frame with the same time for the same key is logged and
        /// dropped.
        /// </summary>
        private void HandleNewFrameObject(Metadata.Analytics.FrameObject frameObject, Item device, string source)
        {
            SourceObjectId sourceObjectId = new SourceObjectId(new DeviceId(device), frameObject.ObjectId, source);
            if (frameCache.ContainsKey(sourceObjectId))
            {
                if (frameCache[sourceObjectId].Any(f => f.VmsUtcTime == frameObject.VmsUtcTime))
                {
                    Log.Debug($"Duplicate object frame: {sourceObjectId}:{frameObject.VmsUtcTime}");
                    return;
                }
                // Frames are appended in arrival order, which the staleness test and
                // CreateVideoObject treat as reading order.
                frameCache[sourceObjectId].Add(frameObject);
            }
            else frameCache[sourceObjectId] = new List<Metadata.Analytics.FrameObject> { frameObject };
        }

        /// <summary>
        /// Closes the objects of this device whose nearest frame is more than 10 minutes away in
        /// the reading direction. Ascending reads compare against the last cached frame. Descending
        /// reads also compare against the last one, where the difference is negative.
        /// </summary>
        private void CleanUpOldObjects(DeviceId deviceId, DateTime vmsUtcTime, object cookie)
        {
            // Objects are judged only against packets from their own device. Ascending: last frame
            // at t and a packet at t+11 min give 11 min > 10, so the object closes. Descending: a
            // packet at t-11 min gives -11 min < -10.
            IEnumerable<SourceObjectId> sourceObjectIds = isAscendingOrder ?
                frameCache.Where(f => f.Key.DeviceId == deviceId).Where(f => vmsUtcTime - f.Value.Last().VmsUtcTime > TimeSpan.FromMinutes(10.0)).Select(k => k.Key) :
                frameCache.Where(f => f.Key.DeviceId == deviceId).Where(f => vmsUtcTime - f.Value.Last().VmsUtcTime < TimeSpan.FromMinutes(-10.0)).Select(k => k.Key);
            // The query is turned into a list first because HandleCompleteObject removes entries
            // from frameCache, which the lazy query reads.
            sourceObjectIds.ToList().ForEach(delegate (SourceObjectId id)
            {
                HandleCompleteObject(id, cookie);
                return;
            });
        }

        /// <summary>
        /// In descending reads delete lists are ignored, so those objects close only by the
        /// ten-minute test or the final flush. Deleted ids with no cached frames are passed on and
        /// ignored by HandleCompleteObject.
        /// </summary>
        private void HandleObjectTree(Metadata.Analytics.ObjectTree objectTree, VideoOS.Platform.Item device, string source, object cookie)
        {
            if (!isAscendingOrder)
                return;

            List<ObjectId> deleteObjects = new List<ObjectId>();

            foreach (ObjectId delete in objectTree.DeleteList)
                deleteObjects.Add(delete);

            foreach (ObjectId obj in deleteObjects)
                HandleCompleteObject(new SourceObjectId(new DeviceId(device), obj.Id, source), cookie);
        }

        /// <summary>
        /// Closes one object. It counts the object in its device report, removes its frames, merges
        /// the attributes found into the report and raises OnObjectsFound. An id not in the cache
        /// does nothing, so closing the same id twice has no further effect.
        /// </summary>
        private void HandleCompleteObject(SourceObjectId sourceObjectId, object cookie)
        {
            if (frameCache.ContainsKey(sourceObjectId))
            {
                DeviceReport deviceReport = searchReport.DeviceReports[sourceObjectId.DeviceId];
                deviceReport.ObjectCount++;

                if (frameCache.TryRemove(sourceObjectId, out List<Metadata.Analytics.FrameObject> objectFrames))
                {
                    VideoObject obj = CreateVideoObject(sourceObjectId, objectFrames, out ObjectAttribute objectAttributes);
                    deviceReport.DetectedObjectAttributes = deviceReport.DetectedObjectAttributes | objectAttributes;

                    OnObjectsFound?.Invoke(this, new VideoObjectsFoundEventArgs(obj, cookie));
                }
            }
        }

        /// <summary>
        /// Summarizes a frame list into the object's time span, timed boxes, path length and extent
        /// of the center path, best view time, class and color. The out flags tell which kinds of
        /// evidence were present.
        /// </summary>
        private VideoObject CreateVideoObject(SourceObjectId id, List<Metadata.Analytics.FrameObject> objectFrames, out ObjectAttribute objectAttributes)
        {
            TypeCollection<ClassType> classTypeCollection = new TypeCollection<ClassType>();
            TypeCollection<ObjectType> objecTypeCollection = new TypeCollection<ObjectType>();
            TypeCollection<VehicleType> vehicleTypeCollection = new TypeCollection<VehicleType>();
            TypeCollection<KnownColor> colorCollection = new TypeCollection<KnownColor>();

            // With frames in reading order, a descending read has its earliest frame last, so
            // fromTime takes the earlier end and toTime the later one.
            DateTime fromTime = isAscendingOrder ? objectFrames.First().VmsUtcTime : objectFrames.Last().VmsUtcTime;
            DateTime toTime = isAscendingOrder ? objectFrames.Last().VmsUtcTime : objectFrames.First().VmsUtcTime;

            // set first rectangle
            Sequence<Rectangle> rectangles = new Sequence<Rectangle>(fromTime);
            double distance = 0.0;
            double maxSize = 0;
            DateTime bestViewTime = new DateTime();

            // The first frame's transformation is applied to the boxes of every frame.
            Metadata.Analytics.Transformation transforms = objectFrames.First().Transformation;
            Rectangle firstFrameBbox = CreateRectangleFromBoundingBox(objectFrames.First().Appearance.Shape.BoundingBox, transforms);
            // traces is the box around all centers of gravity. It is seeded with the first frame's
            // center so the min and max updates start from a real point.
            Rectangle traces = new Rectangle();
            traces.Left = traces.Right = firstFrameBbox.CenterOfGravity.X;
            traces.Top = traces.Bottom = firstFrameBbox.CenterOfGravity.Y;

            Point lastCog = null;

            foreach (Metadata.Analytics.FrameObject objectFrame in objectFrames)
            {
                // Bounding Box
                Rectangle bBox = CreateRectangleFromBoundingBox(objectFrame.Appearance.Shape.BoundingBox, transforms);

                // object type
                Metadata.Analytics.Class c = objectFrame.Appearance?.Class;
                if (c != null)
                {
                    // A named object type takes precedence over the class candidate in the same
                    // frame; a candidate without a likelihood counts with weight 1.0.
                    if (c.Type != null)
                        objecTypeCollection.Add(c.Type.Name, c.Type.Likelihood);
                    else if (c.ClassCandidate?.ClassType != null)
                        classTypeCollection.Add(c.ClassCandidate.ClassType, c.ClassCandidate?.Likelihood ?? 1.0);
                }

                // vehicle type
                Metadata.Analytics.VehicleInfo vi = objectFrame.Appearance?.VehicleInfo;
                if (vi?.Type?.Name != null)
                    vehicleTypeCollection.Add(vi.Type.Name, vi.Type?.Likelihood ?? 1.0);

                // color
                Metadata.Analytics.Color c1 = objectFrame.Appearance?.Color?.ColorClusters?.FirstOrDefault()?.Color;
                if (c1 != null)
                    colorCollection.Add(GetKnownColor(c1), 1.0);

                //bounding box and prevalence center of gravity
                if (lastCog != null)
                    distance += CalculateDistance(lastCog, bBox.CenterOfGravity);

                lastCog = bBox.CenterOfGravity;

                rectangles.Add(objectFrame.VmsUtcTime, bBox);

                if (bBox.CenterOfGravity.X < traces.Left)
                    traces.Left = bBox.CenterOfGravity.X;

                if (bBox.CenterOfGravity.Y < traces.Top)
                    traces.Top = bBox.CenterOfGravity.Y;

                if (bBox.CenterOfGravity.X > traces.Right)
                    traces.Right = bBox.CenterOfGravity.X;

                if (bBox.CenterOfGravity.Y > traces.Bottom)
                    traces.Bottom = bBox.CenterOfGravity.Y;

                // The best view is the largest box area among frames more than 1 s before toTime.
                // Frames at 0 s, 1 s and 2 s with areas 0.1, 0.3 and 0.5 give toTime 2 s; only 0 s
                // is below 1 s, so it wins.
                if (objectFrame.VmsUtcTime < toTime.AddSeconds(-1.0))
                {
                    double size = bBox.Width * bBox.Height;
                    if (size > maxSize)
                    {
                        maxSize = size;
                        bestViewTime = objectFrame.VmsUtcTime;
                    }
                }
            }

            // Ticks stays zero when no frame qualified or every qualifying area was zero. A
            // single-frame object is one such case, since its only frame equals toTime.
            if (bestViewTime.Ticks == 0)
                bestViewTime = fromTime; // no significant movement, just use first frame as view time

            ObjectTrackingInfo trackingInfo = new ObjectTrackingInfo(traces, distance, rectangles);
            ObjectClassType objectClass = ObjectClassType.Unknown;
            objectAttributes = ObjectAttribute.None;

            // A known vehicle type sets the class first. Object type, or class type only when no
            // object type was seen, fills the class if it is still Unknown. Both of these set the
            // same ObjectType flag.
            if (vehicleTypeCollection.Any(t => t != VehicleType.Unknown))
            {
                objectAttributes |= ObjectAttribute.VehicleType;
                objectClass = GetObjectClassTypeFromVehicleTypeCollection(vehicleTypeCollection);
            }
            if (objecTypeCollection.Any(t => t != ObjectType.None))
            {
                objectAttributes |= ObjectAttribute.ObjectType;
                if (objectClass == ObjectClassType.Unknown)
                    objectClass = GetObjectClassTypeFromObjectTypeCollection(objecTypeCollection);
            }
            else if (classTypeCollection.Any(t => t != ClassType.None))
            {
                objectAttributes |= ObjectAttribute.ObjectType;
                if (objectClass == ObjectClassType.Unknown)
                    objectClass = GetObjectClassTypeFromClassTypeCollection(classTypeCollection);
            }

            List<ColorDescriptor> colorDescriptors = null;
            // Color is reported only if some vote was a known color; the list then holds one
            // descriptor with the collection's best guess.
            if (colorCollection.Any(t => t != KnownColor.Unknown))
            {
                objectAttributes |= ObjectAttribute.Color;
                colorDescriptors = new List<ColorDescriptor> { new ColorDescriptor(new SafeEnum<KnownColor>(colorCollection.GetBestGuess())) };
            }

            return new VideoObject(id, fromTime, toTime, bestViewTime, new SafeEnum<ObjectClassType>(objectClass), trackingInfo, colorDescriptors);
        }

        /// <summary>
        /// ClassType.Vehicle and ClassType.Vehical both map to Vehicle; any other value, including
        /// None, gives Unknown.
        /// </summary>
        private ObjectClassType GetObjectClassTypeFromClassTypeCollection(TypeCollection<ClassType> classTypeCollection)
        {
            switch (classTypeCollection.GetBestGuess())
            {
                case ClassType.Animal:
                    return ObjectClassType.Animal;
                case ClassType.Face:
                    return ObjectClassType.Face;
                case ClassType.Human:
                    return ObjectClassType.Human;
                case ClassType.Vehicle:
                case ClassType.Vehical:
                    return ObjectClassType.Vehicle;
                case ClassType.Other:
                    return ObjectClassType.Other;
                default:
                    return ObjectClassType.Unknown;
            }
        }
        /// <summary>
        /// HumanFace maps to Face and both bike types map to Bike; unlisted types give Unknown.
        /// </summary>
        private ObjectClassType GetObjectClassTypeFromObjectTypeCollection(TypeCollection<ObjectType> objecTypeCollection)
        {
            switch (objecTypeCollection.GetBestGuess())
            {
                case ObjectType.Animal:
                    return ObjectClassType.Animal;
                case ObjectType.HumanFace:
                    return ObjectClassType.Face;
                case ObjectType.Human:
                    return ObjectClassType.Human;
                case ObjectType.Vehicle:
                    return ObjectClassType.Vehicle;
                case ObjectType.LicensePlate:
                    return ObjectClassType.LicensePlate;
                case ObjectType.Bike:
                case ObjectType.Bicycle:
                    return ObjectClassType.Bike;
            }
            return ObjectClassType.Unknown;
        }
        /// <summary>
        /// Bikes, bicycles and motorcycles all map to Bike. Any other vehicle type gives Unknown,
        /// which leaves the class open for the object type step.
        /// </summary>
        private ObjectClassType GetObjectClassTypeFromVehicleTypeCollection(TypeCollection<VehicleType> vehicleTypeCollection)
        {
            switch (vehicleTypeCollection.GetBestGuess())
            {
                case VehicleType.Bus:
                    return ObjectClassType.Bus;
                case VehicleType.Car:
                    return ObjectClassType.Car;
                case VehicleType.Truck:
                    return ObjectClassType.Truck;
                case VehicleType.Bike:
                case VehicleType.Bicycle:
                case VehicleType.Motorcycle:
                    return ObjectClassType.Bike;
            }
            return ObjectClassType.Unknown;
        }

        private KnownColor GetKnownColor(Metadata.Analytics.Color color)
        {
            // Only exact RGB matches name a basic color, so a value one step off pure black falls
            // through to the default branch.
            switch (color.ToRgbHexValue())
            {
                // test most common basic colors first...
                case 0x000000:
                    return KnownColor.Black;
                case 0xFFFFFF:
                    return KnownColor.White;
                case 0xFF0000:
                    return KnownColor.Red;
                case 0x0000FF:
                    return KnownColor.Blue;
                case 0x008000:
                    return KnownColor.Green;
                case 0xFFFF00:
                    return KnownColor.Yellow;

                //...otherwise, return a general color if it has no saturation
                default:
                    // Equal X, Y and Z give Gray; any other unmatched value gives Unknown.
                    return color.X == color.Y && color.X == color.Z ? KnownColor.Gray : KnownColor.Unknown;
            }
        }

        /// <summary>
        /// Applies the optional transformation per axis as (value + translate) * scale. It then
        /// maps -1..1 to 0..1 with y flipped: x becomes (x+1)/2 and y becomes (y-1)/-2, so x=-1
        /// gives 0, x=1 gives 1, y=1 gives 0 and y=-1 gives 1.
        /// </summary>
        private Rectangle CreateRectangleFromBoundingBox(Metadata.Analytics.Rectangle boundingBox, Metadata.Analytics.Transformation transformation = null)
        {
            if (transformation != null)
            {
                boundingBox = new Metadata.Analytics.Rectangle
                {
                    Left = (boundingBox.Left + transformation.Translate.X) * transformation.Scale.X,
                    Top = (boundingBox.Top + transformation.Translate.Y) * transformation.Scale.Y,
                    Right = (boundingBox.Right + transformation.Translate.X) * transformation.Scale.X,
                    Bottom = (boundingBox.Bottom + transformation.Translate.Y) * transformation.Scale.Y
                };

            }
            return new Rectangle((boundingBox.Left + 1) / 2, (boundingBox.Top - 1) / -2, (boundingBox.Right + 1) / 2, (boundingBox.Bottom - 1) / -2);
        }

        private double CalculateDistance(Point p1, Point p2)
        {
            Metadata.Analytics.Vector vector = new Metadata.Analytics.Vector(p2.X - p1.X, p2.Y - p1.Y);
            return Math.Sqrt(vector.X * vector.X + vector.Y * vector.Y);
        }

        private void MetadataParser_OnVideoFrameObject(object sender, VideoFrameObjectEventArgs e)
        {
            HandleNewFrameObject(e.FrameObject, e.Device, e.Source);
        }
        private void MetadataParser_OnVideoObjectTree(object sender, VideoObjectTreeEventArgs e)
        {
            HandleObjectTree(e.ObjectTree, e.Device, e.Source, e.Cookie);
        }
        private void MetadataParser_OnSimpleEvent(object sender, SimpleEventDataEventArgs e)
        {
            // not used
        }
        #endregion
    }
}
