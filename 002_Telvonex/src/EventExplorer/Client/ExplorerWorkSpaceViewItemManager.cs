/*
 * Keeps the explorer's per-user device selection and the EnableLprPlugin switch for a view item,
 * and creates the screen selector that renders it. PropertiesLoaded rebuilds DeviceList from the
 * XML options stored under the plugin's id and reads the switch from the manager's own properties.
 * AddDevice and RemoveDevice change the list and then rewrite the selection, built from the whole
 * current list, as a serialized LPRConfig into that same options entry. The switch is stored
 * separately, through SetProperty and SaveProperties.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using Telvonex.LoggerRegistryConfig;
using Telvonex.OptimizerCommon.Tracking;
using VideoOS.Platform;
using VideoOS.Platform.Client;

namespace Telvonex.EventExplorer.Client
{
    public class ExplorerWorkSpaceViewItemManager : ViewItemManager
    {
        /// <summary>
        /// Holds the item from the most recent AddDevice or RemoveDevice call, and the comparisons
        /// in those methods read it.
        /// </summary>
        private Item device;
        private List<Item> deviceList = new List<Item>();
        /// <summary>
        /// Starts true, but PropertiesLoaded sets it false unless the stored property is exactly
        /// "true".
        /// </summary>
        private bool enableLprPlugin = true;

        [Localizable(false)]
        public ExplorerWorkSpaceViewItemManager() : base("ExplorerWorkSpaceViewItemManager")
        {
        }

        protected ExplorerWorkSpaceViewItemManager(string type) : base(type)
        {
        }

        /// <summary>
        /// Returns the live list rather than a copy, so callers see later additions and removals.
        /// </summary>
        public virtual List<Item> DeviceList
        {
            get { return deviceList; }
        }

        [Localizable(false)]
        public bool EnableLprPlugin
        {
            get { return enableLprPlugin; }
            // Each assignment writes "true" or "false" and saves the properties at once, even when
            // the value is unchanged.
            set
            {
                enableLprPlugin = value;
                if (enableLprPlugin)
                {
                    SetProperty("EnableLprPlugin", "true");
                }
                else
                {
                    SetProperty("EnableLprPlugin", "false");
                }
                SaveProperties();
            }
        }

        [Localizable(false)]
        public override void PropertiesLoaded()
        {
            //Configuration on Plugin level should still be stored using SaveOption, as before

            XmlNode xmlnode = Configuration.Instance.GetOptionsConfiguration(TelvonexEventExplorerDefinition.MyTelvonexEventExplorerId, false);
            // A missing or empty options node leaves DeviceList as it was.
            if (xmlnode != null && xmlnode.OuterXml != string.Empty)
            {
                XmlSerializer xs = new XmlSerializer(typeof(LPRConfig));
                StringReader sr = new StringReader(xmlnode.OuterXml);

                try
                {
                    // Each stored entry holds an FQID as XML. It is turned back into an FQID and
                    // looked up, and devices the configuration no longer returns are dropped
                    // without notice.
                    LPRConfig lpr = (LPRConfig)xs.Deserialize(sr);
                    foreach (var device in lpr.DeviceItems)
                    {
                        Item deviceItem = Configuration.Instance.GetItem(new FQID(device.DeviceFQIDString));
                        if (deviceItem != null)
                        {
                            deviceList.Add(deviceItem);
                        }
                    }
                }
                catch (System.InvalidOperationException ex)
                {
                    // Only InvalidOperationException, which XmlSerializer raises for malformed
                    // content, is caught here. Devices added before the failure stay in the list.
                    Tracker.Instance.TrackError("Exception at PropertiesLoaded", ex);
                }
            }

            //Per user configuration should be stored as properties of the view item manager, not as a property of the plugin
            var propertyFound = GetProperty("EnableLprPlugin");
            // A missing or empty property counts as disabled, and so does any value other than
            // exactly "true", for example "True".
            if (!string.IsNullOrEmpty(propertyFound))
            {
                if(propertyFound.Equals("true"))
                    enableLprPlugin = true;
                else 
                    enableLprPlugin = false;
            }
            else
            {
                enableLprPlugin = false;
            }
       }


        public override ViewItemUserControl GenerateViewItemUserControl()
        {
            return new ExplorerWorkSpaceScreenSelector(this);
        }
        [Localizable(false)]
        public virtual void AddDevice(Item device)
        {
            this.device = device;
            // Duplicates are found by ObjectId alone. Adding an item that is already present
            // leaves both the list and the stored options untouched.
            bool exists = false;

            if (deviceList != null)
            {
                foreach (var lpv in deviceList)
                {
                    try
                    {
                        if (lpv.FQID.ObjectId == this.device.FQID.ObjectId)
                        {
                            exists = true;
                        }
                    }
                    catch (System.Exception ex)
                    {
                        Tracker.Instance.TrackError("Exception at AddDevice", ex);
                    }
                }
            }
            if (!exists)
            {
                deviceList.Add(this.device);
                LPRConfig lprConfig = new LPRConfig();
                lprConfig.Version = "1";
                lprConfig.Type = "TESTTYPE";

                // The whole list is serialized, not just the new device, because the options entry
                // is replaced rather than appended to.
                foreach (var lpvp in deviceList)
                {
                    try
                    {
                        XmlDeviceItem xmldevice = new XmlDeviceItem();
                        xmldevice.DeviceFQIDString = lpvp.FQID.ToXmlNode().OuterXml;
                        lprConfig.DeviceItems.Add(xmldevice);
                    }
                    catch (System.Exception ex)
                    {
                        Tracker.Instance.TrackError("Exception at AddDevice", ex);
                    }
                }

                StringWriter sw = new StringWriter();
                XmlSerializer xs = new XmlSerializer(typeof(LPRConfig));
                xs.Serialize(sw, lprConfig);
                Log.Debug(sw.ToString());
                XmlDocument myXmlDocument = new XmlDocument();
                // The serialized text is parsed again into an XmlDocument because
                // SaveOptionsConfiguration takes XML rather than a string.
                myXmlDocument.LoadXml(sw.ToString());
                // Use false to make a per login configuration
                Configuration.Instance.SaveOptionsConfiguration(TelvonexEventExplorerDefinition.MyTelvonexEventExplorerId, false, myXmlDocument);
            }
        }

        [Localizable(false)]
        public virtual void RemoveDevice(Item device)
        {
            this.device = device;
            // Every entry with the same ObjectId is removed, and the options are rewritten even
            // when nothing matched.
            this.deviceList.RemoveAll(r => r.FQID.ObjectId == this.device.FQID.ObjectId);

            LPRConfig lprConfig = new LPRConfig();
            lprConfig.Version = "1";
            lprConfig.Type = "TESTTYPE";

            foreach (var lpvp in deviceList)
            {
                XmlDeviceItem xmldevice = new XmlDeviceItem();
                xmldevice.DeviceFQIDString = lpvp.FQID.ToXmlNode().OuterXml;
                lprConfig.DeviceItems.Add(xmldevice);
            }

            StringWriter sw = new StringWriter();
            XmlSerializer xs = new XmlSerializer(typeof(LPRConfig));
            xs.Serialize(sw, lprConfig);

            XmlDocument myXmlDocument = new XmlDocument();
            myXmlDocument.LoadXml(sw.ToString());
            Configuration.Instance.SaveOptionsConfiguration(TelvonexEventExplorerDefinition.MyTelvonexEventExplorerId, false, myXmlDocument);
        }
    }
}
