using System.Drawing;

namespace Telvonex.OptimizerCommon.UI.Elements
{
    internal static class ImageManipulator
    {
        /// <summary>
        /// A copy of the image in one colour, each pixel keeping its transparency.
        /// </summary>
        public static Image Colorize(Bitmap source, Color color)
        {
            var result = new Bitmap(source.Width, source.Height);
            for (int x = 0; x < source.Width; x++)
            {
                for (int y = 0; y < source.Height; y++)
                {
                    result.SetPixel(x, y, Color.FromArgb(source.GetPixel(x, y).A, color));
                }
            }

            return result;
        }
    }
}
