/*
 * Holds the appearance part of an analytics object as XmlSerializer binds it: shape, color, class,
 * vehicle info, human body and extension data. A human body element can arrive under either of two
 * schema namespaces, and the HumanBody property merges them.
 */
using System.Xml.Serialization;

namespace Telvonex.OptimizerCommon.Metadata.Analytics
{
    public class Appearance
    {
        public Shape Shape { get; set; }
        public ColorDescriptor Color { get; set; }
        public Class Class { get; set; }
        public VehicleInfo VehicleInfo { get; set; }

        [XmlElement("HumanBody", Namespace = "http://www.onvif.org/ver10/schema")]
        public HumanBody HumanBodyNew { get; set; }

        [XmlElement("HumanBody", Namespace = "http://www.onvif.org/ver20/analytics/humanbody")]
        public HumanBody HumanBodyLegacy { get; set; }
        [XmlIgnore]
        public HumanBody HumanBody
        {
            get
            {
                // The element from the ONVIF ver10 schema namespace wins; the ver20 human body one
                // is the fallback, and the result is null when neither was read.
                return HumanBodyNew ?? HumanBodyLegacy;
            }
        }

        [XmlElement("Extension")]
        public AppearanceExtension AppearanceExtension { get; set; }
    }
}
