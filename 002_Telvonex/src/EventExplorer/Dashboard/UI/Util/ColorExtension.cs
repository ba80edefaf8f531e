/*
 * Extension methods that convert WPF and System.Drawing colours into LiveCharts colours and
 * SkiaSharp colours, solid paints and gradient paints.
 */
using LiveChartsCore.Drawing;
using LiveChartsCore.SkiaSharpView.Painting;
using SkiaSharp;

namespace Telvonex.EventExplorer.Dashboard.UI.Util
{
  public static class ColorExtension
  {
    public static LvcColor ToLvcColor(this System.Windows.Media.Color color) => LvcColor.FromArgb(color.A, color.R, color.G, color.B);

    /// <summary>
    /// SKColor takes the channels as r, g, b, a, while LvcColor.FromArgb takes alpha first.
    /// </summary>
    public static SKColor ToSKColor(this System.Windows.Media.Color color) => new(color.R, color.G, color.B, color.A);

    /// <summary>
    /// The given alpha replaces the colour's own alpha, so only the RGB channels are kept.
    /// </summary>
    public static SKColor ToSKColor(this System.Windows.Media.Color color, byte alpha) => new(color.R, color.G, color.B, alpha);

    public static SolidColorPaint ToSolidPaint(this System.Windows.Media.Color color) => new(color.ToSKColor());

    public static SolidColorPaint ToSolidPaint(this System.Windows.Media.Color color, byte alpha) => new(color.ToSKColor(alpha));

    public static LinearGradientPaint ToGradientPaint(
      this System.Windows.Media.Color color,
      byte alpha1,
      byte alpha2,
      bool isVertical = true)
    {
      // Points use 0–1 relative coordinates. Vertical runs from top-centre to bottom-centre, so
      // alpha1 is at the top. Horizontal runs from right-centre to left-centre, so alpha1 is on
      // the right.
      SKPoint start = isVertical ? new SKPoint(.5f, 0) : new SKPoint(1f, .5f);
      SKPoint end = isVertical ? new SKPoint(.5f, 1f) : new SKPoint(0, 0.5f);
      return new LinearGradientPaint([color.ToSKColor(alpha1), color.ToSKColor(alpha2)], start, end, null, SKShaderTileMode.Repeat);
    }

    public static LvcColor ToLvcColor(this System.Drawing.Color color) => LvcColor.FromArgb(color.A, color.R, color.G, color.B);

    public static SKColor ToSKColor(this System.Drawing.Color color) => new(color.R, color.G, color.B, color.A);

    public static SolidColorPaint ToSolidPaint(this System.Drawing.Color color) => new(color.ToSKColor());
  }
}
