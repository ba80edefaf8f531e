/*
 * A color description as a list of clusters; each ColorCluster element in the ONVIF ver10 schema
 * namespace adds one item.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Telvonex.OptimizerCommon.Metadata.Analytics
{
    public class ColorDescriptor
    {
        [XmlElement("ColorCluster", Namespace = "http://www.onvif.org/ver10/schema")]
        public List<ColorCluster> ColorClusters { get; set; }
    }
}
