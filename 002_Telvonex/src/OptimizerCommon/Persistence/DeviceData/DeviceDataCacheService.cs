/*
 * Keeps the latest value for each device, with its UTC write time, in a concurrent dictionary. A
 * read succeeds only while the entry is no older than the caller's maxAge.
 */
using System;
using System.Collections.Concurrent;
using System.Threading.Tasks;
using VideoOS.Platform;

namespace Telvonex.OptimizerCommon.Persistence.DeviceData
{
    /// <summary>
    /// Keeps the entries in memory for the life of the process; there is nothing to load or
    /// flush.
    /// </summary>
    internal class DeviceDataCacheService<T> : IDeviceDataCacheService<T>
    {
        private readonly ConcurrentDictionary<FQID, DeviceData> entries = new ConcurrentDictionary<FQID, DeviceData>();

        public Task InitAsync() => Task.CompletedTask;

        public bool TryGetData(FQID device, TimeSpan maxAge, out IDeviceData<T> data)
        {
            // Age is measured from the write time to now. With a maxAge of 5 minutes, an entry
            // written exactly 5 minutes ago still counts, but one written 6 minutes ago does not.
            data = entries.TryGetValue(device, out var entry) && DateTime.UtcNow - entry.TimestampUtc <= maxAge ? entry : null;
            return data != null;
        }

        public void SetData(FQID device, T value)
        {
            // A new write replaces the old entry and resets its age.
            entries[device] = new DeviceData(value, DateTime.UtcNow);
        }

        public Task FlushAsync() => Task.CompletedTask;

        private class DeviceData : IDeviceData<T>
        {
            public DeviceData(T value, DateTime timestampUtc)
            {
                Value = value;
                TimestampUtc = timestampUtc;
            }

            public T Value { get; }

            public DateTime TimestampUtc { get; }
        }
    }
}
