/*
 * Draws the chart hover tooltip as a LiveCharts visual, using colours taken from the current
 * dashboard theme when the tooltip is constructed. Show builds one panel the first time and reuses
 * it afterwards. On each call it clears the panel's old children from both the panel and the
 * chart, then adds an optional title and a table with one row per hovered point. It measures the
 * panel, positions it near the points and adds it to the chart. Hide only removes the panel from
 * the chart, so the next Show can reuse it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using LiveChartsCore;
using LiveChartsCore.Kernel;
using LiveChartsCore.Kernel.Sketches;
using LiveChartsCore.SkiaSharpView;
using LiveChartsCore.SkiaSharpView.Drawing;
using LiveChartsCore.SkiaSharpView.Drawing.Geometries;
using LiveChartsCore.SkiaSharpView.Painting;
using LiveChartsCore.SkiaSharpView.Painting.ImageFilters;
using LiveChartsCore.SkiaSharpView.VisualElements;
using LiveChartsCore.VisualElements;
using SkiaSharp;
using ContainerOrientation = LiveChartsCore.Drawing.ContainerOrientation;
using Extensions = LiveChartsCore.Kernel.Extensions;
using Padding = LiveChartsCore.Drawing.Padding;

namespace Telvonex.EventExplorer.Dashboard.UI.Util
{
  [Localizable(false)]
  class ChartTooltip : IChartTooltip
  {
    /// <summary>
    /// Null until the first Show, after which the same panel is reused for every hover.
    /// </summary>
    private StackPanel<PopUpGeometry>? panel;
    /// <summary>
    /// A high z-index keeps the tooltip above the chart; backgrounds draw at +1 and text at +2, so
    /// text sits on top of its background.
    /// </summary>
    private readonly int zIndex = 10100;
    private SkiaPaint backgroundPaint;
    private SkiaPaint textPaint;
    private SkiaPaint titlePaint;
    private SkiaPaint strokePaint;
    private readonly int fontSize = 13;

    public ChartTooltip()
    {
      // DashboardThemeHandler.Init must already have run, or Instance throws; the colours are read
      // once here and do not follow later theme changes.
      var tooltipTheme = DashboardThemeHandler.Instance.CurrentChartTheme;
      textPaint = tooltipTheme.TooltipForeground.ToSolidPaint();
      titlePaint = tooltipTheme.TooltipForeground.ToSolidPaint();
      backgroundPaint = tooltipTheme.TooltipBackground.ToSolidPaint();
      strokePaint = tooltipTheme.TooltipBorder.ToSolidPaint();

      backgroundPaint.ZIndex = zIndex + 1;
      backgroundPaint.IsStroke = false;
      strokePaint.ZIndex = zIndex + 1;
      strokePaint.IsStroke = true;
      textPaint.ZIndex = zIndex + 2;
      textPaint.FontFamily = "Segoe UI";
      titlePaint.ZIndex = zIndex + 2;
      titlePaint.FontFamily = "Segoe UI";
      titlePaint.SKFontStyle = new SKFontStyle(SKFontStyleWeight.SemiBold, SKFontStyleWidth.Normal, SKFontStyleSlant.Upright);
      backgroundPaint.ImageFilter = new DropShadow(2, 2, 6, 6, new SKColor(0, 0, 0, 35));  
    }

    public void Show(
      IEnumerable<ChartPoint> foundPoints,
      Chart chart)
    {
      if (panel is null)
      {
        panel = new StackPanel<PopUpGeometry>
        {
          Orientation = ContainerOrientation.Vertical,
          HorizontalAlignment = LiveChartsCore.Drawing.Align.End,
          VerticalAlignment = LiveChartsCore.Drawing.Align.End,
          BackgroundPaint = backgroundPaint
        };
        
        // A zero wedge together with the rounded corners gives a plain rounded box without a
        // pointer.
        panel.BackgroundGeometry.Wedge = 0;
        panel.BackgroundGeometry.Stroke = strokePaint;
        panel.BackgroundGeometry.Fill = backgroundPaint;
        panel.BackgroundGeometry.BorderRadius = 5;

        // X and Y ease out over 150 ms, so the box glides between positions instead of jumping.
        panel.Animate(
          new LiveChartsCore.Drawing.Animation(EasingFunctions.EaseOut, TimeSpan.FromMilliseconds(150)),
          nameof(panel.X),
          nameof(panel.Y));
      }

      // Iterating a snapshot allows removal while looping, and each old child is also removed from
      // the chart so stale labels are not left drawn.
      foreach (var child in panel.Children.ToArray())
      {
        panel.Children.Remove(child);
        chart.RemoveVisual(child);
      }

      var table = new TableLayout<RoundedRectangleGeometry>()
      {
        HorizontalAlignment = LiveChartsCore.Drawing.Align.End,
        VerticalAlignment = LiveChartsCore.Drawing.Align.End
      };

      var w = (float)LiveCharts.DefaultSettings.MaxTooltipsAndLegendsLabelsWidth;
      // row advances by 2 for each shown point, and each point uses table rows row*2 and row*2+1.
      // The first point fills rows 0 and 1; row becomes 2, so the second point fills rows 4 and 5.
      var row = 0;

      foreach (var point in foundPoints)
      {
        var series = point.Context.Series;

        // The title comes only from a point handled while row is still 0, and it is skipped when
        // the series returns the ignore marker.
        if (row == 0)
        {
          var title = point.Context.Series.GetSecondaryToolTipText(point) ?? string.Empty;
          if (title != LiveCharts.IgnoreToolTipLabel)
          {
            panel.Children.Add(new LabelVisual
            {
              Text = point.Context.Series.GetSecondaryToolTipText(point) ?? string.Empty,
              Paint = titlePaint,
              TextSize = fontSize,
              Padding = new Padding(0, 0, 0, 0),
              MaxWidth = w,
              VerticalAlignment = LiveChartsCore.Drawing.Align.Start,
              HorizontalAlignment = LiveChartsCore.Drawing.Align.Start,
              ClippingMode = LiveChartsCore.Measure.ClipMode.None
            });
            // An empty panel with 8 px vertical padding acts as a gap between the title and the
            // table.
            panel.Children.Add(new StackPanel<RectangleGeometry>
            {
              Padding = new Padding(0, 8)
            });
          }
        }

        var metaData = point.Context.Series.GetPrimaryToolTipText(point) ?? string.Empty;
        // The shown value is the formatted primary coordinate in invariant culture: whole numbers
        // have no decimals and others have two, so 3 becomes "3" and 2.5 becomes "2.50".
        metaData = point.Coordinate.PrimaryValue % 1 == 0
          ? point.Coordinate.PrimaryValue.ToString("0", CultureInfo.InvariantCulture)
          : point.Coordinate.PrimaryValue.ToString("0.00", CultureInfo.InvariantCulture);

        bool isRightToLeft = LiveCharts.DefaultSettings.IsRightToLeft;

        if (metaData != LiveCharts.IgnoreToolTipLabel)
        {
          // Normally the columns are miniature 0, name 1 and value 2; in right-to-left mode the
          // miniature moves to column 3 and the value to column 0.
          var miniature = (VisualElement)series.GetMiniature(point, zIndex + 2);

          // add the miniature
          table.AddChild(
            miniature,
            row * 2,
            isRightToLeft ? 3 : 0);

          // add the series name
          if (point.Context.Series.Name != LiveCharts.IgnoreSeriesName)
            table.AddChild(new LabelVisual
            {
              Text = point.Context.Series.Name ?? string.Empty,
              Paint = textPaint,
              TextSize = fontSize,
              Padding = new Padding(10, 0, 0, 0),
              MaxWidth = w,
              VerticalAlignment = LiveChartsCore.Drawing.Align.Start,
              HorizontalAlignment = LiveChartsCore.Drawing.Align.Start,
              ClippingMode = LiveChartsCore.Measure.ClipMode.None
            },
            row * 2,
            1,
            LiveChartsCore.Drawing.Align.Start);

          // add point the data (primary, secondary) string
          table.AddChild(new LabelVisual
          {
            Text = metaData,
            Paint = textPaint,
            TextSize = fontSize,
            Padding = new Padding(10, 0, 0, 0),
            MaxWidth = w,
            VerticalAlignment = LiveChartsCore.Drawing.Align.Start,
            HorizontalAlignment = LiveChartsCore.Drawing.Align.Start,
            ClippingMode = LiveChartsCore.Measure.ClipMode.None
          },
          row * 2,
          isRightToLeft ? 0 : 2,
          LiveChartsCore.Drawing.Align.Middle);

          // add a new row
          table.AddChild(new StackPanel<RectangleGeometry>
          {
            Padding = new Padding(0, 5)
          }, row * 2 + 1, 0);

          row += 2;
        }
      }

      panel.Children.Add(table);

      // The first measure and location are done without panel padding. The second measure, after
      // the 12 px padding is set, produces the size and location that are actually used.
      var locationSize = panel.Measure(chart);

      var location = Extensions.GetTooltipLocation(foundPoints, locationSize, chart);

      panel.BackgroundGeometry.Placement = chart.AutoToolTipsInfo.ToolTipPlacement;
      panel.Padding = new Padding(12, 12);

      locationSize = panel.Measure(chart);

      location = Extensions.GetTooltipLocation(
        foundPoints,
        locationSize,
        chart);

      panel.X = location.X;
      panel.Y = location.Y;

      // The panel is added to the chart on every Show; Hide removes it.
      chart.AddVisual(panel);
    }

    public void Hide(Chart? chart)
    {
      if (chart is null || panel is null) return;
      // The panel is kept after removal, so its animation setup and paints are reused on the next
      // Show.
      chart.RemoveVisual(panel);
    }
  }
}
