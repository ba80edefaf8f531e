/*
 * Reads recorded metadata for one device over each requested time range on a thread-pool task,
 * raising an OnMetadata event per packet and returning the spans actually covered. Ranges are
 * walked forward with GetNext or backward with GetAtOrBefore and GetPrevious, with a fresh
 * playback source for each range. A walk stops at the range edge, on cancellation, at the end of
 * data, or when timestamps jump backward by more than one minute. All times are converted to UTC,
 * so the returned collection holds a single DateTimeKind.
 */
using Telvonex.LoggerRegistryConfig;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using VideoOS.Platform;
using VideoOS.Platform.Data;
using Telvonex.OptimizerCommon.Util.Data;

namespace Telvonex.OptimizerCommon.Metadata.Source
{
    /// <summary>
    /// Implementation of the <see cref="IMetadataReader"/> interface for metadata examined in playback mode
    /// </summary>
    internal class MetadataPlaybackReader : MetadataReader
    {


        /// <summary>
        /// Starts the metadata searcher and examines the metadata recordings.
        /// Trying to examine metadata later than the latest recorded timestamp,
        /// causes this metadata searcher to stop execution.
        /// This method blocks until the operation is complete. The <paramref name="ct"/> can be used to
        /// cancel the task
        /// </summary>
        protected override Task<TimeRangeCollection> ReadDeviceMetadataAsync(DeviceParameters deviceParameters, bool ascendingOrder, object cookie, CancellationToken ct)
        {

            // No ranges means nothing to read, so a completed task is returned without starting a
            // thread.
            if (deviceParameters.TimeRanges.IsEmpty)
            {
                return Task.FromResult(new TimeRangeCollection());
            }

            return Task.Run(() =>
            {
                var actualTimeRanges = new TimeRangeCollection();
                var device = deviceParameters.Device;

                MetadataPlaybackSource source = null;
                try
                {
                    IEnumerable<TimeRange> timeRanges = ascendingOrder ? deviceParameters.TimeRanges.Items : deviceParameters.TimeRanges.Items.Reverse();

                    foreach (var timeRange in timeRanges)
                    {
                        // The walk starts at the range edge facing the read direction, so the
                        // first jump is measured from there.
                        DateTime lastKnownTimestamp = ascendingOrder ? timeRange.From.ToUniversalTime() : timeRange.To.ToUniversalTime();

                        // Closes the previous range's source before opening the next; the finally
                        // block closes the last one.
                        source?.Close();
                        source = new MetadataPlaybackSource(device);
                        source.Init();

                        DateTime from = timeRange.From.ToUniversalTime();
                        DateTime to = timeRange.To.ToUniversalTime();

                        TimeSpan maxAllowedTimeJump = TimeSpan.FromMinutes(1);
                        if (ascendingOrder)
                        {
                            // ct is checked only between packets and not by the outer loop, so
                            // each remaining range still opens a source and records a range that
                            // starts and ends at its edge.
                            var e = source.GetNext(from);
                            while (!ct.IsCancellationRequested && e != null)
                            {
                                var currentTime = e.DateTime.ToUniversalTime();
                                // The first jump is measured from timeRange.From in UTC, like
                                // currentTime.
                                var currentTimeJump = currentTime - lastKnownTimestamp;
                                if (currentTime > to)
                                {
                                    break;
                                }
                                // Rejects a step back of more than one minute: with
                                // lastKnownTimestamp 10:05:00, a packet at 10:03:30 jumps -1:30
                                // and aborts, while 10:04:30 jumps -0:30 and continues.
                                if (currentTimeJump < -maxAllowedTimeJump)
                                {
                                    Log.Error("Non sequential timestamps detected on " + device.Name + " " +
                                              $"(jump size: {currentTimeJump}). Aborting to avoid looping.");
                                    break;
                                }
                                // Packets before from are skipped without being raised or moving
                                // lastKnownTimestamp.
                                if (currentTime >= from)
                                {
                                    // Send metadata to whoever is interested
                                    string data = e.Content.GetMetadataString();
                                    FireMetadataEvent(new MetadataEventArgs(currentTime, device, data, cookie));
                                    lastKnownTimestamp = currentTime;
                                }
                                e = source.GetNext();
                            }
                            // Records from the range start to the last raised packet, even after
                            // cancellation or an abort.
                            actualTimeRanges.Add(new TimeRange(from, lastKnownTimestamp));
                        }
                        else // Descending order
                        {
                            var e = source.GetAtOrBefore(to);
                            while (!ct.IsCancellationRequested && e != null)
                            {
                                var currentTime = e.DateTime.ToUniversalTime();
                                // Reversed so that moving back in time gives a positive jump, and
                                // a packet more than a minute later than the last one aborts.
                                var currentTimeJump = lastKnownTimestamp - currentTime;
                                if (currentTime < from)
                                {
                                    break;
                                }
                                if (currentTimeJump < -maxAllowedTimeJump)
                                {
                                    Log.Error("Non sequential timestamps detected on " + device.Name + " " +
                                              $"(jump size: {currentTimeJump}). Aborting to avoid looping.");
                                    break;
                                }
                                if (currentTime <= to)
                                {
                                    // Send metadata to whoever is interested
                                    string data = e.Content.GetMetadataString();
                                    FireMetadataEvent(new MetadataEventArgs(currentTime, device, data, cookie));
                                    lastKnownTimestamp = currentTime;
                                }
                                e = source.GetPrevious();
                            }
                            // Records from the last raised packet to the range end.
                            actualTimeRanges.Add(new TimeRange(lastKnownTimestamp, to));
                        }

                    }

                }
                catch (MIPException ex)
                {
                    // A platform failure ends reading for this device but keeps the ranges already
                    // collected; other exceptions fault the task.
                    Log.Error("Failed to retrieve metadata from " + device.Name, ex);
                }
                finally
                {
                    source?.Close();
                }
                return actualTimeRanges;
            });
        }

    }
}
