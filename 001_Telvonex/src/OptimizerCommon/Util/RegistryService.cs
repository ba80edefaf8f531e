/*
 * Reads and writes named string and boolean values under one key path, fixed at construction, in
 * either the current-user or the local-machine hive. Reads open the chosen hive in the process's
 * default view. Writes and deletes in the machine hive go to the 32-bit view and, on a 64-bit OS,
 * also to the 64-bit view. Every method catches and logs its own exceptions: reads then return the
 * caller's default, and failed writes are only logged.
 */
using System;
using System.Windows.Forms;
using Telvonex.LoggerRegistryConfig;
using Microsoft.Win32;

namespace Telvonex.OptimizerCommon.Util
{
    internal class RegistryService : IRegistryService
    {
        /// <summary>
        /// Subkey path relative to the hive root. It is used to open keys for reading and to create
        /// them for writing.
        /// </summary>
        private string baseKeyPath;

        public RegistryService(string path)
        {
            baseKeyPath = path;
        }

        public string ReadString(string name, string defaultValue, bool isUserSpecific = false)
        {
            string value = defaultValue;

            try
            {
                // Opens the key read-only. A missing key gives null, and the default is returned
                // without creating the key.
                var registryKey = isUserSpecific ? Registry.CurrentUser.OpenSubKey(baseKeyPath) : Registry.LocalMachine.OpenSubKey(baseKeyPath);
                if (registryKey != null)
                {
                    // GetValue returns defaultValue when the name is absent. A non-string value
                    // makes the cast throw, which is logged, and the default is kept.
                    value = (string)registryKey.GetValue(name, defaultValue);
                }
            }
            catch (Exception ex)
            {
                Log.Error(string.Format("Failed to read {0} value (using default: {1})", name, value.ToString()), ex);
            }

            return value;
        }

        public void WriteString(string name, string value, bool isUserSpecific = false)
        {
            try
            {
                if (isUserSpecific)
                {
                    var registryHive = RegistryHive.CurrentUser;
                    var registryView = RegistryView.Default;
                    // The user hive is written only in the default view.
                    GetAppKey(registryHive, registryView).SetValue(name, value, RegistryValueKind.String);
                }
                else
                {
                    var registryHive = RegistryHive.LocalMachine;
                    // Writes the 32-bit view first and then, on a 64-bit OS, the 64-bit view, so a
                    // process of either bitness can find the value. If the first write throws, the
                    // second is skipped.
                    var registryView = RegistryView.Registry32;
                    GetAppKey(registryHive, registryView).SetValue(name, value, RegistryValueKind.String);

                    if (Environment.Is64BitOperatingSystem)
                    {
                        registryView = RegistryView.Registry64;
                        GetAppKey(registryHive, registryView).SetValue(name, value, RegistryValueKind.String);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error(string.Format("Failed to write {0} value", name), ex);
            }
        }

        public bool ReadBool(string name, bool defaultValue, bool isUserSpecific = false)
        {
            bool value = defaultValue;

            try
            {
                var registryKey = isUserSpecific ? Registry.CurrentUser.OpenSubKey(baseKeyPath) : Registry.LocalMachine.OpenSubKey(baseKeyPath);
                if (registryKey != null)
                {
                    // Expects a DWORD; a missing value reads as defaultValue. A
                    // value of another type throws and falls back to defaultValue.
                    var registryValue = (int)registryKey.GetValue(name, defaultValue ? 1 : 0);
                    // Any nonzero DWORD reads as true.
                    value = registryValue != 0;
                }
            }
            catch (Exception ex)
            {
                Log.Error(string.Format("Failed to read {0} value (using default: {1})", name, value.ToString()), ex);
            }

            return value;
        }

        public void WriteBool(string name, bool boolean, bool isUserSpecific = false)
        {
            try
            {
                // Booleans are stored as DWORD 1 or 0, which ReadBool turns back into true or
                // false.
                var value = boolean ? 1 : 0;
                if (isUserSpecific)
                {
                    var registryHive = RegistryHive.CurrentUser;
                    var registryView = RegistryView.Default;
                    GetAppKey(registryHive, registryView).SetValue(name, value, RegistryValueKind.DWord);
                }
                else
                {
                    var registryHive = RegistryHive.LocalMachine;
                    var registryView = RegistryView.Registry32;
                    GetAppKey(registryHive, registryView).SetValue(name, value, RegistryValueKind.DWord);

                    if (Environment.Is64BitOperatingSystem)
                    {
                        registryView = RegistryView.Registry64;
                        GetAppKey(registryHive, registryView).SetValue(name, value, RegistryValueKind.DWord);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error(string.Format("Failed to write {0} value", name), ex);
            }
        }

        public void DeleteValue(string name, bool isUserSpecific = false)
        {
            try
            {
                if (isUserSpecific)
                {
                    var registryHive = RegistryHive.CurrentUser;
                    var registryView = RegistryView.Default;
                    // DeleteValue throws when the name is absent; the exception is caught and
                    // logged. In the machine branch, a missing 32-bit value also skips the 64-bit
                    // delete.
                    GetAppKey(registryHive, registryView).DeleteValue(name);
                }
                else
                {
                    var registryHive = RegistryHive.LocalMachine;
                    var registryView = RegistryView.Registry32;
                    GetAppKey(registryHive, registryView).DeleteValue(name);
                    if (Environment.Is64BitOperatingSystem)
                    {
                        registryView = RegistryView.Registry64;
                        GetAppKey(registryHive, registryView).DeleteValue(name);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error(string.Format("Failed to delete value: \"{0}\"", name), ex);
            }
        }

        public RegistryKey GetAppKey(RegistryHive registryHive, RegistryView registryView)
        {
            // CreateSubKey opens the key or creates it along with any missing parents. Writes and
            // deletes therefore never fail on a missing key, but they can leave an empty key
            // behind.
            return RegistryKey.OpenBaseKey(registryHive, registryView).CreateSubKey(baseKeyPath, writable: true);
        }
    }
}
