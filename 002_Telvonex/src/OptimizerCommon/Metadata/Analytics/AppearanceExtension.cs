/*
 * Binds an appearance's Extension element: an optional geolocation plus radar object data read
 * from a separate vendor namespace.
 */
using System.Xml.Serialization;

namespace Telvonex.OptimizerCommon.Metadata.Analytics
{
    public class AppearanceExtension
    {
        public GeoLocation GeoLocation { get; set; }

        [XmlElement(Namespace = "http://www.telvonex.com/2017/radar/axrt")]
        public RadarExtensions.RadarObjectInfo RadarObjectInfo { get; set; }
    }
}
