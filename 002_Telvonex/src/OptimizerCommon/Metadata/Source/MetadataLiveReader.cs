using Telvonex.LoggerRegistryConfig;
using Telvonex.OptimizerCommon.Tracking;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using VideoOS.Platform;
using VideoOS.Platform.Live;
using Telvonex.OptimizerCommon.Util.Data;

namespace Telvonex.OptimizerCommon.Metadata.Source
{
    /// <summary>
    /// Implementation of the <see cref="IMetadataReader"/> interface for metadata examined in live mode
    /// </summary>
    internal class MetadataLiveReader : MetadataReader
    {

        /// <summary>
        /// Per-stream state for one live source: the caller's cookie, the device, the span of
        /// content times received so far, and how many handler errors have occurred.
        /// </summary>
        internal class LiveStreamContext
        {
            public LiveStreamContext(object cookie, DeviceParameters deviceParameters)
            {
                Cookie = cookie;
                DeviceParameters = deviceParameters;
                TimeRange = TimeRange.Empty;
                ErrorCount = 0;
            }

            public object Cookie { get; }
            public DeviceParameters DeviceParameters { get; }
            public TimeRange TimeRange { get; set; }
            public int ErrorCount { get; set; }
        }

        /// <summary>
        /// Keyed by source. It is read and written from both ReadDeviceMetadataAsync and the
        /// content event handlers of all devices at once.
        /// </summary>
        private readonly ConcurrentDictionary<MetadataLiveSource, LiveStreamContext> streamMap = new ConcurrentDictionary<MetadataLiveSource, LiveStreamContext>();

        /// <summary>
        /// Holds the search ranges per device while the metadata stream is examined.
        /// </summary>
        public override SearchedRangeCollection SearchedRanges =>
            new SearchedRangeCollection(streamMap.Values.ToList().ToDictionary(s => s.DeviceParameters.DeviceId, s => new TimeRangeCollection(s.TimeRange)));


        public override Task<SearchedRangeCollection> StartAsync(SearchParameters searchParameters, CancellationToken ct = default)
        {
            // Clears state left from an earlier run before the base class starts the per-device
            // reads.
            streamMap.Clear();
            return base.StartAsync(searchParameters, ct);
        }


        /// <summary>
        /// Starts the metadata searcher and examines metadata in live mode.
        /// This method blocks until the operation is complete. The <paramref name="ct"/> can be used to
        /// cancel the task
        /// </summary>
        protected override async Task<TimeRangeCollection> ReadDeviceMetadataAsync(DeviceParameters deviceParameters, bool ascendingOrder, object cookie, CancellationToken ct)
        {
            MetadataLiveSource source = null;

            if (!ascendingOrder)
            {
                throw new ArgumentException("Only ascending order is supported for live streams");
            }

            // A live stream reads from now on, so any requested time range is rejected.
            if (!deviceParameters.TimeRanges.IsEmpty)
            {
                throw new ArgumentException("Time range is not supported for live streams");
            }

            try
            {
                source = new MetadataLiveSource(deviceParameters.Device);
                streamMap.TryAdd(source, new LiveStreamContext(cookie, deviceParameters));

                // The entry is added and the handler attached before Init, so content arriving at
                // start-up finds its stream context.
                source.LiveModeStart = true;
                source.LiveContentEvent += MetadataLiveSource_LiveContentEvent;
                source.Init();
                while (!ct.IsCancellationRequested)
                {
                    try
                    {
                        // Waits until ct is cancelled; the cancel exception is swallowed, and the
                        // loop then exits on IsCancellationRequested.
                        await Task.Delay(int.MaxValue, ct);
                    }
                    catch (TaskCanceledException)
                    {
                    }
                }
                // Reports the span covered by received content, which is empty if nothing arrived.
                return new TimeRangeCollection(streamMap[source].TimeRange);
            }
            catch (MIPException ex)
            {
                Log.Error("Failed to retrieve live metadata from " + deviceParameters.Device.Name, ex);
                return new TimeRangeCollection();
            }
            finally
            {
                if (source != null)
                {
                    // Uses the same lock as the content handler, so a handler already running
                    // finishes before the entry is removed.
                    lock (source)
                    {
                        source.LiveContentEvent -= MetadataLiveSource_LiveContentEvent;
                        source.Close();
                        streamMap.TryRemove(source, out _);
                    }
                }
            }
        }




        /// <summary>
        /// Handles live metadata content: fires the metadata event and extends
        /// the examined time range of the stream.
        /// </summary>
        private void MetadataLiveSource_LiveContentEvent(MetadataLiveSource sender, MetadataLiveContent e)
        {
            lock (sender)
            {
                // A handler that waited for the lock while the stream was closed finds no entry.
                if (!streamMap.ContainsKey(sender))
                {
                    return;
                }
                try
                {
                    if (e.Content != null)
                    {
                        var metadata = e.Content.GetMetadataString();
                        FireMetadataEvent(new MetadataEventArgs(e.BeginTime.ToUniversalTime(), streamMap[sender].DeviceParameters.Device, metadata, streamMap[sender].Cookie));
                        // Extends the range to include this content's BeginTime. The time is kept
                        // in its original Kind, whereas the event gets the UTC time.
                        streamMap[sender].TimeRange += e.BeginTime;
                    }
                }
                catch (Exception x)
                {
                    // The post-increment means only the first failure for each stream is tracked;
                    // later ones are only counted.
                    if (streamMap[sender].ErrorCount++ == 0)
                    {
                        // (only log error once per object to avoid log flooding)
                        Tracker.Instance.TrackError("Live Metadata Content Error", x);
                    }
                }
            }
        }
    }
}
