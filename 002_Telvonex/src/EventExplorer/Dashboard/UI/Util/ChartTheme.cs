/*
 * Describes a chart colour scheme as a set of settable colours plus fixed font, stroke and point
 * sizes. The Dark and Light presets fill the colours from the shared grey scale and palettes. Each
 * read of a preset builds a new object. Equality and hashing depend on Name alone, so two
 * separately built themes with the same localized name count as the same theme.
 */
using Telvonex.EventExplorer.Properties;
using Telvonex.OptimizerCommon.UI.Util;
using Telvonex.OptimizerCommon.UI.Wpf.Theme;
using LiveChartsCore;
using LiveChartsCore.Drawing;
using LiveChartsCore.Kernel;
using LiveChartsCore.SkiaSharpView;
using System.Drawing;

namespace Telvonex.EventExplorer.Dashboard.UI.Util
{
  class ChartTheme
  {
    /// <summary>
    /// A new instance is built on every read, so a caller can change its colours without affecting
    /// any other holder of the dark theme.
    /// </summary>
    public static ChartTheme Dark => new()
    {
      Background = TelvonexColors.Grey11,
      TileBackground = TelvonexColors.Grey10,
      TitleColor = TelvonexColors.Grey2,
      SubTitleColor = TelvonexColors.Grey5,
      GridLineColor = TelvonexColors.Grey9,
      AxisTickColor = TelvonexColors.Grey7,
      AxisSubTickColor = TelvonexColors.Grey8,
      AxisTickLabelColor = TelvonexColors.Grey7,
      AxisLabelColor = TelvonexColors.Grey7,
      LegendColor = TelvonexColors.Grey5,
      DataPalette = ColorPalettes.DarkPalette,
      TooltipBackground = TelvonexColors.Grey9,
      TooltipBorder = TelvonexColors.Grey8,
      TooltipForeground = TelvonexColors.Grey3,
      Name = Resources.ThemeDark
    };

    /// <summary>
    /// Like Dark, every read returns a fresh object; the tooltip background here is plain white
    /// rather than a grey step.
    /// </summary>
    public static ChartTheme Light => new()
    {
      Background = TelvonexColors.Grey3,
      TileBackground = TelvonexColors.Grey1,
      TitleColor = TelvonexColors.Grey9,
      SubTitleColor = TelvonexColors.Grey7,
      GridLineColor = TelvonexColors.Grey3,
      AxisTickColor = TelvonexColors.Grey4,
      AxisSubTickColor = TelvonexColors.Grey3,
      AxisTickLabelColor = TelvonexColors.Grey5,
      AxisLabelColor = TelvonexColors.Grey5,
      LegendColor = TelvonexColors.Grey7,
      DataPalette = ColorPalettes.LightPalette,
      TooltipBackground = Color.White,
      TooltipBorder = TelvonexColors.Grey3,
      TooltipForeground = TelvonexColors.Grey9,
      Name = Resources.ThemeLight
    };
    public Color TooltipBackground { get; set; } 
    public Color TooltipForeground { get; set; }
    public Color TooltipBorder { get; set; }
    public LvcColor[] DataPalette { get; set; }
    public Color Background { get; set; } 
    public Color TileBackground { get; set; }
    public Color TitleColor { get; set; } 
    public Color SubTitleColor { get; set; } 
    public Color GridLineColor { get; set; } 
    public Color AxisSubTickColor { get; set; }
    public Color AxisTickColor { get; set; }
    public Color AxisTickLabelColor { get; set; }
    public Color AxisLabelColor { get; set; }
    public Color LegendColor { get; set; }

    /// <summary>
    /// These sizes are read-only and the same in both presets, so only the colour properties differ
    /// between themes.
    /// </summary>
    public double LegendFontSize => 12;
    public double AxisTickLabelFontSize => 10;
    public double AxisLabelFontSize => 12;
    public float StrokeThickness => 2.0f;
    public double PointGeometrySize => 5.0;

    public string Name { get; set; }

    /// <summary>
    /// Only Name is compared, so two distinct objects from separate reads of Dark are equal, and a
    /// non-theme or null argument compares its null Name against this Name.
    /// </summary>
    public override bool Equals(object obj) => (obj as ChartTheme)?.Name == Name;

    /// <summary>
    /// Name must be set before hashing, because GetHashCode is called on it directly.
    /// </summary>
    public override int GetHashCode() => Name.GetHashCode();
  }
}
