/*
 * Registers one LiveCharts theme for dashboard charts. It sets the global animation speed and
 * easing, takes the data palette and the axis and grid colours from the current dashboard chart
 * theme, and adds styling rules for axes and for line, stacked line, bar, column, scatter and pie
 * series. The global LiveCharts.HasTheme flag is set before the theme is registered. Every rule
 * reads its colours and sizes from the chart theme object fetched inside the callback.
 */
using Telvonex.EventExplorer.Dashboard.UI.Util;
using Telvonex.OptimizerCommon.UI;
using LiveChartsCore;
using LiveChartsCore.Drawing;
using LiveChartsCore.Kernel;
using LiveChartsCore.Kernel.Sketches;
using LiveChartsCore.SkiaSharpView;
using LiveChartsCore.SkiaSharpView.Painting;
using LiveChartsCore.SkiaSharpView.Drawing;
using LiveChartsCore.Themes;
using SkiaSharp;
using System;
using System.ComponentModel;

namespace Telvonex.EventExplorer.Dashboard.UI.Util
{
    [Localizable(false)]
    public static class ThemeExtensions
    {
        /// <summary>
        /// Updates and returns the current theme.
        /// </summary>
        /// <param name="settings"></param>
        public static LiveChartsSettings UpdateTheme(this LiveChartsSettings settings)
        {
            // After locking the theme, it can't be changed anymore unless "LiveCharts.HasTheme" is set to false. Once the theme is configured, we prevent saving any additional changes
            LiveCharts.HasTheme = true;

            // The rule lambdas below capture currentTheme, so they apply the chart theme as it was
            // when this callback ran; a later theme switch shows only if the callback runs again.
            return settings.HasTheme(theme => {
                // Configure Animations
                // LiveCharts uses SkiaSharp's animations which have much better performance compared to [default] WPF storyboard animations.
                LiveCharts.DefaultSettings
                    .WithAnimationsSpeed(TimeSpan.FromMilliseconds(800))
                    .WithEasingFunction(EasingFunctions.ExponentialOut);

                // Configure theme
                var currentTheme = DashboardThemeHandler.Instance.CurrentChartTheme;
                // The series rules below take their colour from the theme through GetSeriesColor,
                // so this palette decides what colour each series gets.
                theme.Colors = currentTheme.DataPalette;

                theme.HasRuleForAxes(axis =>
                {
                    axis.TextSize = currentTheme.AxisTickLabelFontSize;
                    axis.ShowSeparatorLines = true;

                    // The axis title paint gets its own font family, so axis names render in Segoe
                    // UI like the tick labels set below.
                    var axisNameColor = currentTheme.AxisLabelColor.ToSolidPaint();
                    axisNameColor.FontFamily = "Segoe UI";

                    axis.NamePaint = axisNameColor;
                    axis.NameTextSize = 13;
                    axis.NamePadding = new Padding(0);

                    axis.TextSize = 11;
                    axis.LabelsPaint = currentTheme.AxisTickLabelColor.ToSolidPaint();
                    axis.LabelsPaint.FontFamily = "Segoe UI";

                    // Cartesian axes also get 5 units of padding on every side, while other axis
                    // kinds get only the grid line paint.
                    if (axis is ICartesianAxis cartesianAxis)
                    {
                        axis.SeparatorsPaint = currentTheme.GridLineColor.ToSolidPaint();
                        cartesianAxis.Padding = new Padding(5);
                    }
                    else
                    {
                        axis.SeparatorsPaint = currentTheme.GridLineColor.ToSolidPaint();
                    }
                })
                .HasRuleForAnySeries(series =>
                {
                    // Every series gets LiveCharts.IgnoreSeriesName as its name, replacing
                    // whatever name it had.
                    series.Name = LiveCharts.IgnoreSeriesName;
                })
                .HasRuleForLineSeries(lineSeries =>
                {
                    var color = theme.GetSeriesColor(lineSeries).AsSKColor();

                    // A size of 0 with no geometry stroke or fill hides the point markers and
                    // leaves only the line.
                    lineSeries.GeometrySize = 0;
                    lineSeries.GeometryStroke = null;
                    lineSeries.GeometryFill = null;

                    lineSeries.Stroke =
                        new SolidColorPaint(color, currentTheme.StrokeThickness);
                    // An alpha of 20 out of 255 is about 8% opacity, so the area under the line is
                    // a faint wash of the stroke colour.
                    lineSeries.Fill =
                        new SolidColorPaint(color.WithAlpha(20));
                })
                .HasRuleForStackedLineSeries(stackedLine =>
                {
                    var color = theme.GetSeriesColor(stackedLine).AsSKColor();

                    stackedLine.GeometrySize = 0;
                    stackedLine.GeometryStroke = null;
                    stackedLine.GeometryFill = null;

                    // Stacked areas have no outline, and only the solid fill marks each layer.
                    stackedLine.Stroke = null;
                    stackedLine.Fill = new SolidColorPaint(color);
                })
                .HasRuleForBarSeries(barSeries =>
                {
                    var color = theme.GetSeriesColor(barSeries).AsSKColor();

                    barSeries.Stroke = null;
                    barSeries.Fill = new SolidColorPaint(color);

                    // Rx and Ry round the bar corners by 3 units, while the stacked variants use
                    // 2.
                    barSeries.Rx = 3.0;
                    barSeries.Ry = 3.0;
                })
                .HasRuleForStackedBarSeries(stackedBarSeries =>
                {
                    var color = theme.GetSeriesColor(stackedBarSeries).AsSKColor();

                    stackedBarSeries.Stroke = null;
                    stackedBarSeries.Fill = new SolidColorPaint(color);

                    stackedBarSeries.Rx = 2.0;
                    stackedBarSeries.Ry = 2.0;
                })
                .HasRuleForColumnSeries(barSeries =>
                {
                    var color = theme.GetSeriesColor(barSeries).AsSKColor();

                    barSeries.Stroke = null;
                    barSeries.Fill = new SolidColorPaint(color);

                    barSeries.Rx = 3.0;
                    barSeries.Ry = 3.0;
                })
                .HasRuleForStackedColumnSeries(stackedBarSeries =>
                {
                    var color = theme.GetSeriesColor(stackedBarSeries).AsSKColor();

                    stackedBarSeries.Stroke = null;
                    stackedBarSeries.Fill = new SolidColorPaint(color);

                    stackedBarSeries.Rx = 2.0;
                    stackedBarSeries.Ry = 2.0;
                })
                .HasRuleForScatterSeries(scatterSeries =>
                {
                    var color = theme.GetSeriesColor(scatterSeries).AsSKColor();

                    scatterSeries.Stroke = null;
                    // An alpha of 200 out of 255 is about 78% opacity, so overlapping points stay
                    // partly visible.
                    scatterSeries.Fill = new SolidColorPaint(color.WithAlpha(200));

                    // Marker size comes from the chart theme, unlike line series, whose markers
                    // are hidden.
                    scatterSeries.GeometrySize = currentTheme.PointGeometrySize;
                })
                .HasRuleForPieSeries(pieSeries => {
                    var color = theme.GetSeriesColor(pieSeries).AsSKColor();

                    pieSeries.Stroke = null;
                    // Slices get a solid fill and no outline.
                    pieSeries.Fill = new SolidColorPaint(color);
                });
            });
        }
    }
}
