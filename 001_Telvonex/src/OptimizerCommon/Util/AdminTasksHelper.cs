using System.ComponentModel;

namespace Telvonex.OptimizerCommon.Util
{
    [Localizable(false)]
    internal static class AdminTasksHelper
    {
        private static readonly IRegistryService registryService = new RegistryService(@"SOFTWARE\Telvonex Communications\TELVONEX Optimizer for Milestone XProtect");

        /// <summary>
        /// Stores the consent for usage data ("general") or device data ("device") collection in
        /// the values that Settings reads.
        /// </summary>
        public static void UpdateUsageDataSetting(string kind, bool enabled)
        {
            registryService.WriteBool(kind == "device" ? "DeviceDataCollection" : "UsageDataCollection", enabled);
        }
    }
}
