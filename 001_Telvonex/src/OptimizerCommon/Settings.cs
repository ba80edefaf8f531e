/*
 * Reads and writes product settings stored under one registry key. Getters go through the shared
 * RegistryService on each access and fall back to defaults when a value is absent. The two data
 * collection switches are written through AdminTasksHelper rather than directly. The updating and
 * selection flags are written here, and false is stored by deleting the value. InstallationId
 * creates and persists its own identifier on first read.
 */
using Telvonex.OptimizerCommon.Tracking;
using Telvonex.OptimizerCommon.Util;

using System;
using System.ComponentModel;

namespace Telvonex.OptimizerCommon
{
    [Localizable(false)]
    internal class Settings
    {
        private static IRegistryService registryService = new RegistryService(@"SOFTWARE\Telvonex Communications\TELVONEX Optimizer for Milestone XProtect");

        /// <summary>
        /// The setter does not write the value the getter reads. It hands the choice to
        /// AdminTasksHelper under the name "general", so a read right after a write shows only what
        /// that helper has stored.
        /// </summary>
        public static bool UsageDataCollectionEnabled
        {
            get
            {
                return registryService.ReadBool("UsageDataCollection", false);
            }
            set
            {
                AdminTasksHelper.UpdateUsageDataSetting("general", value);
            }
        }

        /// <summary>
        /// Same split between getter and setter as UsageDataCollectionEnabled, using the name
        /// "device".
        /// </summary>
        public static bool DeviceDataCollectionEnabled
        {
            get
            {
                return registryService.ReadBool("DeviceDataCollection", false);
            }
            set
            {
                AdminTasksHelper.UpdateUsageDataSetting("device", value);
            }
        }

        public static string InstallationId
        {
            get
            {
                const string registryKey = "InstallationId";

                var id = registryService.ReadString(registryKey, null);

                // Generates a GUID on first read, then re-reads it, so the returned string is what
                // the registry holds rather than the local value.
                if (string.IsNullOrEmpty(id))
                {
                    try
                    {
                        registryService.WriteString(registryKey, Guid.NewGuid().ToString());

                        id = registryService.ReadString(registryKey, null);
                    }
                    catch
                    {
                        // If writing or re-reading throws, the Guid.Empty string is returned
                        // instead of the exception.
                        return Guid.Empty.ToString();
                    }
                }

                return id;
            }
        }

        public static Version CurrentVersion
        {
            get
            {
                const string registryKey = "CurrentVersion";

                var ver = registryService.ReadString(registryKey, null);

                if (!string.IsNullOrEmpty(ver))
                {
                    // The Version constructor throws on text it cannot parse. For example, "1.2"
                    // parses but "abc" throws.
                    return new Version(ver);
                }

                return null;
            }
        }

        public static string ReleaseType
        {
            get
            {
                const string registryKey = "ReleaseType";

                return registryService.ReadString(registryKey, string.Empty);
            }
        }

        public static Version LastestVersion
        {
            get
            {
                return new Version(registryService.ReadString("LastestVersion", "0.0.0.0", true));
            }
            set
            {
                registryService.WriteString("LastestVersion", value.ToString(), true);
            }
        }

        public static bool IsUpdating
        {
            get
            {
                return registryService.ReadBool("Updating", false, true);
            }
            set
            {
                if (value)
                {
                    registryService.WriteBool("Updating", value, true);
                }
                else
                {
                    // Clearing deletes the value rather than writing false. Because a missing
                    // value reads as false, both states read back the same.
                    registryService.DeleteValue("Updating", true);
                }
            }
        }

        public static bool IsDataCollectionSelectionMade
        {
            get
            {
                return registryService.ReadBool("IsDataCollectionSelectionMade", false, true);
            }
            set
            {
                if (value)
                {
                    registryService.WriteBool("IsDataCollectionSelectionMade", value, true);
                }
                else
                {
                    registryService.DeleteValue("IsDataCollectionSelectionMade", true);
                }
            }
        }

        public static NotificationSetting DefaultNotificationSetting
        {
            get
            {
                var result = registryService.ReadString("DefaultNotificationSetting", string.Empty);

                // Matching is exact and case sensitive, so "Enable" or a missing value both give
                // NotSet.
                switch (result)
                {
                    case "disable":
                        return NotificationSetting.Disable;
                    case "enable":
                        return NotificationSetting.Enable;
                    default:
                        return NotificationSetting.NotSet;
                }
            }
        }
    }
}
