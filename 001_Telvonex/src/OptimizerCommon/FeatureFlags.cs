/*
 * Exposes on/off switches for optional plug-in features, each read from one value under a Features
 * subkey of the product's registry key. Every property calls ReadBool on each access and this
 * class stores nothing, so a flag reflects the registry at the moment it is read. A missing value
 * reads as false, which leaves every feature off by default.
 */
using Telvonex.OptimizerCommon.Tracking;
using Telvonex.OptimizerCommon.Util;

using System.ComponentModel;

namespace Telvonex.OptimizerCommon
{
    [Localizable(false)]
    internal class FeatureFlags
    {
        /// <summary>
        /// This is the same root key Settings uses, with Features appended. For every flag except
        /// TelvonexWebViewPlugin, the registry value name equals the property name, so renaming a
        /// property does not rename its value.
        /// </summary>
        private static IRegistryService registryService = new RegistryService(@"SOFTWARE\Telvonex Communications\TELVONEX Optimizer for Milestone XProtect\" + "Features");

        public static bool PasswordManager => registryService.ReadBool("PasswordManager", false);

        public static bool PtzAutotracking => registryService.ReadBool("PtzAutotracking", false);

        public static bool SpeakerManager => registryService.ReadBool("SpeakerManager", false);

        public static bool LpvSearch => registryService.ReadBool("LpvSearch", false);

        public static bool SiteController => registryService.ReadBool("SiteController", false);

        public static bool OscManager => registryService.ReadBool("OscManager", false);

        public static bool EventPluginManager => registryService.ReadBool("EventPluginManager", false);

        public static bool DirectDeviceConnection => registryService.ReadBool("DirectDeviceConnection", false);

        public static bool RoleSettings => registryService.ReadBool("RoleSettings", false);

        /// <summary>
        /// The registry value name is "TelvonexWebView", which differs from the property name;
        /// renaming one does not rename the other.
        /// </summary>
        public static bool TelvonexWebViewPlugin => registryService.ReadBool("TelvonexWebView", false);

        public static bool SystemOverview => registryService.ReadBool("SystemOverview", false);

        public static bool ForensicSearch => registryService.ReadBool("ForensicSearch", false);

        public static bool LicensePlateListManager => registryService.ReadBool("LicensePlateListManager", false);

        public static bool MicrophoneView => registryService.ReadBool("MicrophoneView", false);

        public static bool AudioManagerEdge => registryService.ReadBool("AudioManagerEdge", false);

        public static bool VehicleColor => registryService.ReadBool("VehicleColor", false);

        public static bool SdCardHealth => registryService.ReadBool("SdCardHealth", false);

        public static bool DwellTimeChart => registryService.ReadBool("DwellTimeChart", false);

    }
}
