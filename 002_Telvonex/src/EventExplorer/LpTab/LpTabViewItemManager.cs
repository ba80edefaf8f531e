using Telvonex.EventExplorer.LpTab.Configuration;
using Telvonex.LoggerRegistryConfig;
using Telvonex.OptimizerCommon.Persistence;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using VideoOS.Platform;
using VideoOS.Platform.Client;

namespace Telvonex.EventExplorer.LpTab
{
    /// <summary>
    /// Holds the cameras picked for plate recognition, kept in memory and in a per-user options
    /// store that is written on every add or remove.
    /// </summary>
    public class LpTabViewItemManager : ViewItemManager
    {
        private readonly MilestoneUserOptionsStore<LPRConfig> configuration = new MilestoneUserOptionsStore<LPRConfig>(DorvaTecDefinition.LpTabGlobalConfigurationId, false);
        private readonly List<Item> deviceList = new List<Item>();
        private bool enableLprPlugin = true;

        [Localizable(false)]
        public LpTabViewItemManager()
          : base(nameof(LpTabViewItemManager))
        {
        }

        public List<Item> DeviceList
        {
            get
            {
                return this.deviceList;
            }
        }

        [Localizable(false)]
        public bool EnableLprPlugin
        {
            get
            {
                return this.enableLprPlugin;
            }
            set
            {
                this.enableLprPlugin = value;
                // Stored as lowercase "true"/"false" so the string comparison on load matches.
                this.SetProperty(nameof(EnableLprPlugin), this.enableLprPlugin.ToString().ToLower());
                this.SaveProperties();
            }
        }

        [Localizable(false)]
        public override void PropertiesLoaded()
        {
            try
            {                
                // With no saved store the device list stays empty.
                if (this.configuration.Exists)
                {
                    foreach (XmlDeviceItem deviceItem in this.configuration.Options.DeviceItems)
                    {
                        // Saved devices that no longer resolve to an item are skipped, so the list
                        // can be shorter than the stored entries.
                        Item device = VideoOS.Platform.Configuration.Instance.GetItem(new FQID(deviceItem.DeviceFQIDString));
                        if (device != null)
                        {
                            this.deviceList.Add(device);
                        }
                    }
                }

                // Read back under a different key from the one EnableLprPlugin writes; any value
                // other than exactly "true", including empty or missing, yields false.
                string viewModeProperty = this.GetProperty("CameraViewCheckBox");
                this.enableLprPlugin = !string.IsNullOrEmpty(viewModeProperty) && viewModeProperty.Equals("true");
            }
            catch (System.Exception err)
            {
                Tracker.Instance.TrackException(err);
            }
        }

        /// <summary>
        /// Returns null if construction throws, after reporting the exception.
        /// </summary>
        public override ViewItemWpfUserControl GenerateViewItemWpfUserControl()
        {
            try
            {
                return new LpTabViewItemWpfUserControl(this);
            }
            catch (System.Exception err)
            {
                Tracker.Instance.TrackException(err);
                return null;
            }
        }

        public void AddDevice(Item device)
        {
            // Duplicates are detected by full FQID, so adding the same camera twice neither adds
            // it again nor saves.
            if (!this.deviceList.Any(d => d.FQID.Equals(device.FQID)))
            {
                this.deviceList.Add(device);
                this.configuration.Options.DeviceItems.Add(this.CreateXmlDeviceItem(device));
                this.configuration.Save();
            }
        }

        public void RemoveDevice(Item device)
        {
            // Matches on ObjectId only, and the store is updated and saved only when at least one
            // in-memory entry was removed.
            if (this.deviceList.RemoveAll(d => d.FQID.ObjectId.Equals(device.FQID.ObjectId)) > 0)
            {
                var deviceItem = this.CreateXmlDeviceItem(device);
                // Stored entries are matched by their serialized FQID XML, so an entry whose XML
                // differs from the current item's serialization stays in the store.
                this.configuration.Options.DeviceItems.RemoveAll(d => d.DeviceFQIDString == deviceItem.DeviceFQIDString);
                this.configuration.Save();
            }
        }

        private XmlDeviceItem CreateXmlDeviceItem(Item device)
        {
            var deviceItem = new XmlDeviceItem()
            {
                DeviceFQIDString = device.FQID.ToXmlNode().OuterXml
            };
            return deviceItem;
        }
    }
}
