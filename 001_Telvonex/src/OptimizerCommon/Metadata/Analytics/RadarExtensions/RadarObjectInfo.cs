/*
 * Groups a radar object's polar position, its velocity and its size.
 */
using System.Xml.Serialization;

namespace Telvonex.OptimizerCommon.Metadata.Analytics.RadarExtensions
{
    public class RadarObjectInfo
    {
        public PolarCoordinate PolarCoordinate { get; set; }
        public Velocity Velocity { get; set; }
        public Size Size { get; set; }
    }
}
