/*
 * Reads recorded metadata for several devices in parallel and reports, per device, the time span
 * actually covered. StartAsync replaces the shared last-timestamp dictionary and starts one
 * background task per device. It waits for all tasks and then hands off to CalculateDataRanges.
 * Each task walks the device's records forward or backward, passes every record to the subclass
 * through HandleMetadata, and stores its timestamp under a lock. Reading stops at the range end,
 * on cancellation, or when the source returns no more data. CalculateDataRanges then turns each
 * stored timestamp into a range.
 */
using Telvonex.LoggerRegistryConfig;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using VideoOS.Platform;
using VideoOS.Platform.Data;
namespace Telvonex.OptimizerCommon.Metadata
{
    internal abstract class MetadataReader
    {
        /// <summary>
        /// UTC timestamp of the latest record handled per device; it is written by the concurrent
        /// reading tasks and read only after they all finish.
        /// </summary>
        private Dictionary<Item, DateTime> lastTimestampList;
        public virtual async Task<DataRangeCollection> StartAsync(SearchParameters searchParameters, CancellationToken ct = default(CancellationToken))
        {
            lastTimestampList = new Dictionary<Item, DateTime>();
            List<Task> taskList = new List<Task>();
            // Devices with an empty range or no device start no task, yet CalculateDataRanges
            // still gives each listed non-null device an entry.
            foreach (DeviceParameters dp in searchParameters.DeviceParameters.Where(d => !d.TimeRange.IsEmpty))
            {
                if (dp.Device != null)
                {
                    taskList.Add(ReadMetadataAsync(dp, searchParameters.AscendingOrder, searchParameters.Cookie, ct));
                }
            }
            await Task.WhenAll(taskList);
            return CalculateDataRanges(searchParameters);
        }
        private Task ReadMetadataAsync(DeviceParameters deviceParameters, bool ascendingOrder, object cookie, CancellationToken ct)
        {
            // A MIPException is logged and swallowed, so that device keeps what it read so far;
            // any other exception faults the task, and the await in StartAsync rethrows it.
            return Task.Run(delegate
            {
                Item device = deviceParameters.Device;
                MetadataPlaybackSource metadataPlaybackSource = null;
                try
                {
                    metadataPlaybackSource = new MetadataPlaybackSource(device);
                    metadataPlaybackSource.Init();
                    if (ascendingOrder)
                    {
                        // Ascending: starts at the first record from TimeRange.From and steps
                        // forward, stopping once a record is later than To, both compared in UTC.
                        for (MetadataPlaybackData metadataPlaybackData = metadataPlaybackSource.GetNext(deviceParameters.TimeRange.From); (!ct.IsCancellationRequested) && metadataPlaybackData != null; metadataPlaybackData = metadataPlaybackSource.GetNext())
                        {
                            DateTime dateTime = metadataPlaybackData.DateTime.ToUniversalTime();
                            if (dateTime > deviceParameters.TimeRange.To.ToUniversalTime())
                            {
                                break;
                            }
                            string metadataString = metadataPlaybackData.Content.GetMetadataString();
                            HandleMetadata(metadataString, dateTime, device, cookie);
                            // Tasks for different devices run at once and Dictionary is not
                            // thread-safe, so writes are serialized.
                            lock (lastTimestampList)
                            {
                                lastTimestampList[device] = dateTime;
                            }
                        }
                    }
                    else
                    {
                        // Descending: starts at the record at or before To and steps back until a
                        // record is earlier than From.
                        for (MetadataPlaybackData metadataPlaybackData = metadataPlaybackSource.GetAtOrBefore(deviceParameters.TimeRange.To); (!ct.IsCancellationRequested) && metadataPlaybackData != null; metadataPlaybackData = metadataPlaybackSource.GetPrevious())
                        {
                            DateTime dateTime2 = metadataPlaybackData.DateTime.ToUniversalTime();
                            if (dateTime2 < deviceParameters.TimeRange.From.ToUniversalTime())
                            {
                                break;
                            }
                            string metadataString2 = metadataPlaybackData.Content.GetMetadataString();
                            HandleMetadata(metadataString2, dateTime2, device, cookie);
                            lock (lastTimestampList)
                            {
                                lastTimestampList[device] = dateTime2;
                            }
                        }
                    }
                }
                catch (MIPException exception)
                {
                    Log.Error("Failed to retrieve metadata from " + device.Name, exception);
                }
                finally
                {
                    // Runs even when construction, Init or reading threw; a null source means
                    // construction failed.
                    metadataPlaybackSource?.Close();
                }
            });
        }
        private DataRangeCollection CalculateDataRanges(SearchParameters searchParameters)
        {
            DataRangeCollection dataRangeCollection = new DataRangeCollection();
            foreach (DeviceParameters deviceParameter in searchParameters.DeviceParameters)
            {
                TimeRange value;
                if (deviceParameter.Device == null)
                {
                    continue;
                }
                // With no entry (nothing read, empty range, or failure before the first record)
                // the device gets TimeRange.Empty. For a range of 10:00–12:00 whose last handled
                // record is at 11:30, ascending gives 10:00–11:30 and descending gives
                // 11:30–12:00.
                if (lastTimestampList.ContainsKey(deviceParameter.Device))
                {
                    DateTime dateTime = lastTimestampList[deviceParameter.Device];
                    if (searchParameters.AscendingOrder)
                    {
                        value = new TimeRange(deviceParameter.TimeRange.From, dateTime);
                    }
                    else
                    {
                        value = new TimeRange(dateTime, deviceParameter.TimeRange.To);
                    }
                }
                else
                {
                    value = TimeRange.Empty;
                }
                // A device listed twice gets one entry, and the last listing wins.
                dataRangeCollection[deviceParameter.Device] = value;
            }
            return dataRangeCollection;
        }
        /// <summary>
        /// Called on thread-pool threads, in read order for each device, but possibly at the same
        /// time for different devices.
        /// </summary>
        protected abstract void HandleMetadata(string metadata, DateTime timestamp, Item device, object cookie);
    }
}
