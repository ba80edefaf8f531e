/*
 * Pairs a translation and a scale that describe a coordinate transform.
 */
using System.Xml.Serialization;

namespace Telvonex.OptimizerCommon.Metadata.Analytics
{
    public class Transformation
    {
        public Translate Translate { get; set; }

        public Scale Scale { get; set; }
    }
}
