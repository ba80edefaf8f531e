/*
 * Lists the colour clusters read from repeated ColorCluster elements.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Telvonex.OptimizerCommon.Metadata.Analytics
{
    public class ColorDescriptor
    {
        /// <summary>
        /// Each ColorCluster element is added directly to the list, with no wrapper element around
        /// them.
        /// </summary>
        [XmlElement("ColorCluster")]
        public List<ColorCluster> ColorClusters { get; set; }
    }
}
