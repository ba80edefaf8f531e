/*
 * Reads live metadata streams, one per device, and turns each received content block into a
 * metadata event until the search is cancelled. Each device read creates a live source and
 * registers it in a shared map together with its cookie, parameters, received time range and error
 * count. The content callback looks up its context in that map by sender. On cancellation the read
 * returns the span of timestamps received, and the source is unsubscribed, closed and removed from
 * the map.
 */
using Telvonex.OptimizerCommon.Tracking;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Telvonex.LoggerRegistryConfig;
using VideoOS.Platform;
using VideoOS.Platform.Live;

namespace Telvonex.OptimizerCommon.Metadata.Source
{
    internal class MetadataLiveReader : MetadataReader
    {
        private readonly ConcurrentDictionary<MetadataLiveSource, LiveStreamContext> streamMap = new ConcurrentDictionary<MetadataLiveSource, LiveStreamContext>();

        public override Task<SearchedRangeCollection> StartAsync(SearchParameters searchParameters, CancellationToken ct = new CancellationToken())
        {
            // Clears any contexts left over from an earlier search before new live sources are
            // added.
            streamMap.Clear();
            return base.StartAsync(searchParameters, ct);
        }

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

        protected override async Task<TimeRangeCollection> ReadDeviceMetadataAsync(
            DeviceParameters deviceParameters, bool ascendingOrder, object cookie, CancellationToken ct)
        {
            MetadataLiveSource metadataLiveSource = null;
            if (!ascendingOrder)
            {
                throw new ArgumentException("Only ascending order is supported for live streams");
            }

            // A live read has no fixed span, so callers must pass ascending order and no time
            // ranges. The searched range is built only from the timestamps that actually arrive.
            if (!deviceParameters.TimeRanges.IsEmpty)
            {
                throw new ArgumentException("Time range is not supported for live streams");
            }

            try
            {
                metadataLiveSource = new MetadataLiveSource(deviceParameters.Device);
                // The context must be in the map before Init starts the stream, because the
                // content callback indexes the map by sender and would otherwise fail on the first
                // block.
                streamMap.TryAdd(metadataLiveSource, new LiveStreamContext(cookie , deviceParameters));
                metadataLiveSource.LiveModeStart = true;
                metadataLiveSource.LiveContentEvent += MetadataLiveSource_LiveContentEvent;
                metadataLiveSource.Init();

                while (!ct.IsCancellationRequested)
                {
                    try
                    {
                        // Waits until the token is cancelled. A wait of int.MaxValue milliseconds,
                        // about 24.8 days, that ends without cancellation simply loops back and
                        // waits again.
                        await Task.Delay(int.MaxValue, ct);
                    }
                    catch (TaskCanceledException)
                    {
                    }
                }

                return new TimeRangeCollection(streamMap[metadataLiveSource].TimeRange);
            }
            catch (MIPException ex)
            {
                Log.Error("Failed to retrieve live metadata from " + deviceParameters.Device.Name, ex);
                // A platform failure while opening or reading the stream yields an empty range
                // collection instead of failing the whole search.
                return new TimeRangeCollection();
            }
            finally
            {
                if (metadataLiveSource != null)
                {
                    metadataLiveSource.LiveContentEvent -= MetadataLiveSource_LiveContentEvent;
                    metadataLiveSource.Close();
                    streamMap.TryRemove(metadataLiveSource, out _);
                }
            }
        }

        private void MetadataLiveSource_LiveContentEvent(MetadataLiveSource sender, MetadataLiveContent e)
        {
            try
            {
                if (e.Content != null)
                {
                    var metadataString = e.Content.GetMetadataString();
                    FireMetadataEvent(new MetadataEventArgs(
                        e.BeginTime.ToUniversalTime(),
                        streamMap[sender].DeviceParameters.Device,
                        metadataString, streamMap[sender].Cookie));
                    // Extends the device's received range to include this block's begin time,
                    // using TimeRange's + operator with a DateTime.
                    streamMap[sender].TimeRange += e.BeginTime;
                }
            }
#pragma warning disable CA1031 // Do not catch general exception types
            catch (Exception ex)
#pragma warning restore CA1031 // Do not catch general exception types
            {
                // Because of the post-increment, only the first error on each stream is tracked;
                // later errors are just counted.
                if (streamMap[sender].ErrorCount++ == 0)
                {
                    Tracker.Instance.TrackError("Live Metadata Content Error", ex);
                }
            }
        }
    }
}
