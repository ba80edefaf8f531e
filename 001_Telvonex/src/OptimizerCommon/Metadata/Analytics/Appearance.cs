/*
 * Plain data classes that XmlSerializer fills from analytics metadata describing how a detected
 * object looks. Appearance groups shape, colour, class, vehicle data and an extension that carries
 * a geographic position and radar readings.
 */
using System.Xml.Serialization;
using Telvonex.OptimizerCommon.Metadata.Analytics.RadarExtensions;

namespace Telvonex.OptimizerCommon.Metadata.Analytics
{
    public class Appearance
    {
        public Shape Shape { get; set; }

        public ColorDescriptor Color { get; set; }

        public Class Class { get; set; }
        public VehicleInfo VehicleInfo { get; set; }

        /// <summary>
        /// Read from the element named Extension, not from an element named after the property.
        /// </summary>
        [XmlElement("Extension")]
        public AppearanceExtension AppearanceExtension { get; set; }
    }

    public class AppearanceExtension
    {
        public GeoLocation GeoLocation { get; set; }

        /// <summary>
        /// Radar data sits in its own XML namespace, so a RadarObjectInfo element in the default
        /// namespace is not picked up.
        /// </summary>
        [XmlElement(Namespace = "http://www.telvonex.com/2017/radar/axrt")]
        public RadarObjectInfo RadarObjectInfo { get; set; }
    }

    public class Class
    {
        public ClassCandidate ClassCandidate { get; set; }

        public StringLikelihood<ObjectType> Type { get; set; }
    }
}
