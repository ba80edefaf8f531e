/*
 * Outline as a list of points, each serialized as an XML Point element.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Telvonex.OptimizerCommon.Metadata.Analytics
{
    public class Polygon
    {
        [XmlElement("Point")]
        public List<Vector> PointList { get; set; }
    }
}
