/*
 * A human body description holding only clothing, read from the ONVIF human body analytics
 * namespace.
 */
using System.Xml.Serialization;

namespace Telvonex.OptimizerCommon.Metadata.Analytics
{
    public class HumanBody
    {
        [XmlElement(Namespace = "http://www.onvif.org/ver20/analytics/humanbody")]
        public Clothing Clothing { get; set; }
    }
}
