using System;
using System.Threading.Tasks;
using VideoOS.Platform;

namespace Telvonex.OptimizerCommon.Persistence.DeviceData
{
    /// <summary>
    /// Data read from devices, kept per device with the time it was read.
    /// </summary>
    public interface IDeviceDataCacheService<T>
    {
        Task InitAsync();

        /// <summary>
        /// False when the device has no entry or its entry is older than maxAge.
        /// </summary>
        bool TryGetData(FQID device, TimeSpan maxAge, out IDeviceData<T> data);

        void SetData(FQID device, T value);

        Task FlushAsync();
    }
}
