/*
 * Upper-body clothing of a human body, whose color may be written under either of two schema
 * namespaces.
 */
using System.Xml.Serialization;

namespace Telvonex.OptimizerCommon.Metadata.Analytics
{
    public class Tops
    {
        [XmlElement("Color", Namespace = "http://www.onvif.org/ver20/analytics/humanbody")]
        public ColorDescriptor ColorNew { get; set; }

        [XmlElement("Color", Namespace = "http://www.onvif.org/ver10/schema")]
        public ColorDescriptor ColorLegacy { get; set; }

        [XmlIgnore]
        public ColorDescriptor Color
        {
            get
            {
                // The human body analytics namespace element wins when both were read; the result
                // is null when neither was.
                return ColorNew ?? ColorLegacy;
            }
        }
    }
}
