/*
 * Maps one XML item element, storing its name attribute as a string.
 */
using System.Xml.Serialization;

namespace Telvonex.EventExplorer.Client {
    public class XmlDeviceItem {
        [XmlAttribute("name")]
        public string DeviceFQIDString { get; set; }
    }
}
