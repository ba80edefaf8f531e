using Telvonex.OptimizerCommon.Persistence.DeviceData.Data;

namespace Telvonex.OptimizerCommon.Persistence.DeviceData
{
    /// <summary>
    /// The device data caches shared by the whole process.
    /// </summary>
    internal static class DeviceDataCacheManager
    {
        public static IDeviceDataCacheService<AcapInfo[]> AcapInfo { get; } = new DeviceDataCacheService<AcapInfo[]>();

        public static IDeviceDataCacheService<SdCardInfo> SdCardInfo { get; } = new DeviceDataCacheService<SdCardInfo>();
    }
}
