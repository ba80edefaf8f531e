/*
 * Provides the shared search loop for metadata readers. StartAsync starts one read per device
 * concurrently through the abstract ReadDeviceMetadataAsync, waits for all of them, and returns
 * each device's searched ranges keyed by DeviceId. Subclasses pass each metadata string to
 * subscribers through FireMetadataEvent.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using VideoOS.Platform;

namespace Telvonex.OptimizerCommon.Metadata.Source
{
    public class MetadataEventArgs : EventArgs
    {
        public DateTime VmsUtcTime { get; }
        public Item Device { get; }
        public string Data { get; }
        public object Cookie { get; }
        public MetadataEventArgs(DateTime vmsUtcTime, Item device, string data, object cookie)
        {
            VmsUtcTime = vmsUtcTime;
            Device = device;
            Data = data;
            Cookie = cookie;
        }
    }

    internal class SearchedRangeCollection : Dictionary<DeviceId, TimeRangeCollection>
    {
    }

    internal abstract class MetadataReader : IMetadataReader
    {
        public event EventHandler<MetadataEventArgs> OnMetadata;

        public virtual async Task<SearchedRangeCollection> StartAsync(SearchParameters searchParameters, CancellationToken ct = new CancellationToken())
        {
            var taskMap = new Dictionary<DeviceParameters, Task<TimeRangeCollection>>();
            foreach (var deviceParameters in searchParameters.DeviceParameters)
            {
                // Entries without a device get no read and no entry in the returned collection.
                if (deviceParameters.Device != null)
                {
                    taskMap.Add(deviceParameters, ReadDeviceMetadataAsync(deviceParameters,
                        searchParameters.AscendingOrder, searchParameters.Cookie, ct));
                }
            }

            // If any read faults, WhenAll rethrows and no collection is returned, not even for the
            // devices that finished.
            await Task.WhenAll(taskMap.Values);

            var searchedRangeCollection = new SearchedRangeCollection();
            foreach (var item in taskMap)
            {
                // Every task has completed by this point, so awaiting it only retrieves its
                // result.
                searchedRangeCollection[item.Key.DeviceId] = await item.Value;
            }

            return searchedRangeCollection;
        }

        protected abstract Task<TimeRangeCollection> ReadDeviceMetadataAsync(DeviceParameters deviceParameters,
            bool ascendingOrder, object cookie, CancellationToken ct);

        protected void FireMetadataEvent(MetadataEventArgs args)
        {
            // Subscribers run synchronously on whichever thread the subclass calls from, such as a
            // playback worker task.
            OnMetadata?.Invoke(this, args);
        }
    }
}
