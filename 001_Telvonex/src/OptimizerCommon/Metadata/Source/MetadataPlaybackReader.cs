/*
 * Reads recorded metadata for one device over its requested time ranges on a thread-pool task and
 * raises a metadata event for each record found. Each range gets a fresh playback source, which is
 * walked forward or backward. The span actually covered is added to the returned collection, so
 * callers learn how far a cancelled or failed read got.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Telvonex.LoggerRegistryConfig;
using VideoOS.Platform;
using VideoOS.Platform.Data;

namespace Telvonex.OptimizerCommon.Metadata.Source
{
    internal class MetadataPlaybackReader : MetadataReader
    {
        protected override Task<TimeRangeCollection> ReadDeviceMetadataAsync(DeviceParameters deviceParameters, bool ascendingOrder, object cookie, CancellationToken ct)
        {
            if (deviceParameters.TimeRanges.IsEmpty)
            {
                // With no ranges there is nothing to read, so a completed task with an empty
                // collection is returned without starting a worker.
                return Task.FromResult(new TimeRangeCollection());
            }
            var task = Task.Run(() =>
            {
                var searchedRangeCollection = new TimeRangeCollection();
                var device = deviceParameters.Device;
                MetadataPlaybackSource metadataPlaybackSource = null;
                try
                {
                    foreach (var timeRange in deviceParameters.TimeRanges.Items)
                    {
                        // Starts at the range edge the walk begins from, so a range with no
                        // records reports a zero-length span. For example, an ascending read over
                        // 10:00–11:00 with nothing stored gives 10:00–10:00.
                        var latestPosition = ascendingOrder ? timeRange.From.ToUniversalTime() : timeRange.To.ToUniversalTime();
                        // Each range gets its own source, and the previous source is closed before
                        // the next one is opened.
                        metadataPlaybackSource?.Close();
                        metadataPlaybackSource = new MetadataPlaybackSource(device);
                        metadataPlaybackSource.Init();

                        if (ascendingOrder)
                        {
                            var metadata = metadataPlaybackSource.GetNext(timeRange.From);
                            while (!ct.IsCancellationRequested && metadata != null)
                            {
                                var metadataTime = metadata.DateTime.ToUniversalTime();
                                // A record past the range end stops the walk without being sent,
                                // so the reported span ends at the last record sent rather than at
                                // the range end.
                                if (metadataTime > timeRange.To.ToUniversalTime())
                                {
                                    break;
                                }
                                var metadataString = metadata.Content.GetMetadataString();
                                FireMetadataEvent(new MetadataEventArgs(metadataTime, device, metadataString, cookie));
                                latestPosition = metadataTime;
                                metadata = metadataPlaybackSource.GetNext();
                            }
                            searchedRangeCollection.Add(new TimeRange(timeRange.From.ToUniversalTime(), latestPosition));
                        }
                        else
                        {
                            var metadata = metadataPlaybackSource.GetAtOrBefore(timeRange.To);
                            while (!ct.IsCancellationRequested && metadata != null)
                            {
                                var metadataTime = metadata.DateTime.ToUniversalTime();
                                // The backward walk mirrors the forward one: it stops at the first
                                // record older than the range start and reports the span from the
                                // last record sent up to the range end.
                                if (metadataTime < timeRange.From.ToUniversalTime())
                                {
                                    break;
                                }
                                var metadataString = metadata.Content.GetMetadataString();
                                FireMetadataEvent(new MetadataEventArgs(metadataTime, device, metadataString, cookie));
                                latestPosition = metadataTime;
                                metadata = metadataPlaybackSource.GetPrevious();
                            }
                            searchedRangeCollection.Add(new TimeRange(latestPosition, timeRange.To.ToUniversalTime()));
                        }
                    }
                }
                catch (MIPException ex)
                {
                    // A platform failure ends the whole device read but keeps the ranges finished
                    // so far, and the task still completes normally.
                    Log.Error("Failed to retrieve metadata from " + device.Name, ex);
                }
                finally
                {
                    metadataPlaybackSource?.Close();
                }

                return searchedRangeCollection;
            });
            return task;
        }
    }
}
