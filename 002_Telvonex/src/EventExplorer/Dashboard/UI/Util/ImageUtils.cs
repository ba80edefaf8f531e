using System;
using System.Windows.Media.Imaging;
using System.Windows.Media;
using System.Windows;

namespace Telvonex.EventExplorer.Dashboard.UI.Util
{
    /// <summary>
    /// A utility class used to handle, and create, image types.
    /// </summary>
    internal class ImageUtils
    {
        /// <summary>
        /// Method used to create the image bits from the <see cref="UIElement"/> rendered.
        /// </summary>
        /// <param name="view">The view to turn into an image.</param>
        public static BitmapSource GetBitMapSource(UIElement view)
        {
            // The bitmap takes the size the view last rendered at, so a view that has never been
            // laid out has a zero size and gives an empty image.
            var imageSize = new Size(view.RenderSize.Width, view.RenderSize.Height);
            view.Measure(imageSize);
            view.Arrange(new Rect(imageSize));
            // The cast to int drops fractional pixels, and 96 DPI maps one device-independent unit
            // to one pixel.
            var rtb = new RenderTargetBitmap(Math.Max(1, (int)imageSize.Width), Math.Max(1, (int)imageSize.Height), 96, 96, PixelFormats.Pbgra32);
            rtb.Render(view);
            return rtb;
        }
    }
}
