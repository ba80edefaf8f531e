/*
 * A radar position as an angle and a range, read from the attributes angle and range.
 */
using System.Xml.Serialization;

namespace Telvonex.OptimizerCommon.Metadata.Analytics.RadarExtensions
{
    public class PolarCoordinate
    {
        [XmlAttribute(AttributeName = "angle")]
        public double Angle { get; set; }

        [XmlAttribute(AttributeName = "range")]
        public double Range { get; set; }
    }
}
