/*
 * A point as longitude, latitude and elevation, each read from a lower-case XML attribute; an
 * absent attribute leaves its value at zero.
 */
using System.Xml.Serialization;

namespace Telvonex.OptimizerCommon.Metadata.Analytics
{
    public class GeoLocation
    {
        [XmlAttribute(AttributeName = "lon")]
        public double Longitude { get; set; }

        [XmlAttribute(AttributeName = "lat")]
        public double Latitude { get; set; }

        [XmlAttribute(AttributeName = "elevation")]
        public double Elevation { get; set; }
    }
}
