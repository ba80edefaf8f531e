/*
 * Keeps the tab's device list and a plugin-enabled flag, and mirrors device changes into a
 * persisted configuration store. PropertiesLoaded rebuilds the list from stored FQID XML strings
 * and reads the flag from view item properties. AddDevice and RemoveDevice update the list and the
 * store together and save at once. The view is produced as the WPF control, which in turn hosts
 * the WinForms tab built around this manager.
 */
using Telvonex.EventExplorer.Client;
using Telvonex.LoggerRegistryConfig;
using Telvonex.OptimizerCommon.Persistence;
using Telvonex.OptimizerCommon.Tracking;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using VideoOS.Platform;
using VideoOS.Platform.Client;

namespace Telvonex.EventExplorer.LpTab
{
    public class LpTabViewItemManager : ExplorerWorkSpaceViewItemManager
    {
        /// <summary>
        /// Persisted device configuration, read in PropertiesLoaded and saved after every add or
        /// remove.
        /// </summary>
        private readonly MilestoneUserOptionsStore<LPRConfig> configuration = new MilestoneUserOptionsStore<LPRConfig>(TelvonexEventExplorerDefinition.LpTabGlobalConfigurationId, false);
        private readonly List<Item> deviceList = new List<Item>();
        /// <summary>
        /// True until PropertiesLoaded parses the stored property.
        /// </summary>
        private bool enableLprPlugin = true;

        [Localizable(false)]
        public LpTabViewItemManager()
          : base(nameof(LpTabViewItemManager))
        {
        }

        public override List<Item> DeviceList
        {
            get
            {
                return this.deviceList;
            }
        }

        [Localizable(false)]
        public new bool EnableLprPlugin
        {
            get
            {
                return this.enableLprPlugin;
            }
            set
            {
                this.enableLprPlugin = value;
                this.SetProperty(nameof(EnableLprPlugin), this.enableLprPlugin.ToString().ToLower());
                this.SaveProperties();
            }
        }

        [Localizable(false)]
        public override void PropertiesLoaded()
        {
            try
            {                
                if (this.configuration.Exists)
                {
                    // Each stored entry holds FQID XML written by CreateXmlDeviceItem. Entries
                    // that no longer resolve to an item are skipped here but stay in the store.
                    foreach (XmlDeviceItem deviceItem in this.configuration.Options.DeviceItems)
                    {
                        Item device = VideoOS.Platform.Configuration.Instance.GetItem(new FQID(deviceItem.DeviceFQIDString));
                        if (device != null)
                        {
                            this.deviceList.Add(device);
                        }
                    }
                }

                // Any value other than exactly "true", including empty or missing, yields false.
                string enableLprPluginProperty = this.GetProperty(nameof(EnableLprPlugin));
                this.enableLprPlugin = !string.IsNullOrEmpty(enableLprPluginProperty) && enableLprPluginProperty.Equals("true");
            }
            catch (System.Exception err)
            {
                // On failure, devices resolved so far stay in the list and the flag keeps its
                // current value.
                Tracker.Instance.TrackException(err);
            }
        }

        /// <summary>
        /// The tab's view is the WPF control below, not the Client's WinForms screen selector.
        /// </summary>
        public override ViewItemUserControl GenerateViewItemUserControl()
        {
            return null;
        }

        public override ViewItemWpfUserControl GenerateViewItemWpfUserControl()
        {
            try
            {
                return new LpTabViewItemWpfUserControl(this);
            }
            catch (System.Exception err)
            {
                Tracker.Instance.TrackException(err);
                // A failed build yields no view item control.
                return null;
            }
        }

        public override void AddDevice(Item device)
        {
            // Duplicates are detected by full FQID equality, so adding the same device twice
            // writes one store entry.
            if (!this.deviceList.Any(d => d.FQID.Equals(device.FQID)))
            {
                this.deviceList.Add(device);
                this.configuration.Options.DeviceItems.Add(this.CreateXmlDeviceItem(device));
                this.configuration.Save();
            }
        }

        public override void RemoveDevice(Item device)
        {
            // The list match uses ObjectId only, while store entries are removed by exact XML
            // string match against XML rebuilt from the passed item.
            if (this.deviceList.RemoveAll(d => d.FQID.ObjectId.Equals(device.FQID.ObjectId)) > 0)
            {
                var deviceItem = this.CreateXmlDeviceItem(device);
                this.configuration.Options.DeviceItems.RemoveAll(d => d.DeviceFQIDString == deviceItem.DeviceFQIDString);
                this.configuration.Save();
            }
        }

        private XmlDeviceItem CreateXmlDeviceItem(Item device)
        {
            // The FQID's OuterXml is the persisted key that PropertiesLoaded turns back into an
            // FQID.
            return new XmlDeviceItem()
            {
                DeviceFQIDString = device.FQID.ToXmlNode().OuterXml
            };
        }
    }
}
