/*
 * Maps an XML document to objects. It has type and version attributes and an items element whose
 * item children fill the device list.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Telvonex.EventExplorer.Client {
    public class LPRConfig {

        public LPRConfig() {

            // Starts the list empty so that it is not null before deserialization fills it.
            DeviceItems = new List<XmlDeviceItem>();
        }

        [XmlAttribute("type")]
        public string Type { get; set; }

        [XmlAttribute("version")]
        public string Version { get; set; }

        [XmlArray("items")]
        [XmlArrayItem("item")]
        public List<XmlDeviceItem> DeviceItems { get; set; }


    }
}
