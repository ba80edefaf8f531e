/*
 * Wraps one Color read from a ColorCluster element.
 */
using System.Xml.Serialization;

namespace Telvonex.OptimizerCommon.Metadata.Analytics
{
    public class ColorCluster
    {
        public Color Color { get; set; }
    }
}
