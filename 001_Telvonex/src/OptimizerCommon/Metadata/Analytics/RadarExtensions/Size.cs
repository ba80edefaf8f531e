/*
 * A radar object size, read from the attribute named m.
 */
using System.Xml.Serialization;

namespace Telvonex.OptimizerCommon.Metadata.Analytics.RadarExtensions
{
    public class Size
    {
        [XmlAttribute(AttributeName =  "m")]
        public double Value { get; set; }
    }
}
