/*
 * Wraps one color entry of a color descriptor's cluster list.
 */
namespace Telvonex.OptimizerCommon.Metadata.Analytics
{
    public class ColorCluster
    {
        public Color Color { get; set; }
    }
}
