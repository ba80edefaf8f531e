/*
 * Clothing of a human body, split into tops and bottoms, each with its own color.
 */
namespace Telvonex.OptimizerCommon.Metadata.Analytics
{
    public class Clothing
    {
        public Tops Tops { get; set; }
        public Bottoms Bottoms { get; set; }

    }
}
