/*
 * A radar speed and heading, read from the attributes m-s and angle.
 */
using System.Xml.Serialization;

namespace Telvonex.OptimizerCommon.Metadata.Analytics.RadarExtensions
{
    public class Velocity
    {
        [XmlAttribute(AttributeName = "m-s")]
        public double Speed { get; set; }

        [XmlAttribute(AttributeName = "angle")]
        public double Angle { get; set; }
    }
}
