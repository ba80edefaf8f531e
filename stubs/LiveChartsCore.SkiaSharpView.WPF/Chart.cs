// Stand-in for the WPF chart controls of LiveChartsCore (LiveChartsCore.SkiaSharpView.WPF, not
// served here): plain WPF controls with the properties the dashboard views bind. They draw nothing.
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using LiveChartsCore.Kernel.Sketches;
using LiveChartsCore.Measure;

namespace LiveChartsCore.SkiaSharpView.WPF
{
    /// <summary>
    /// What both chart controls offer: the series, the tooltip and where it shows.
    /// </summary>
    public abstract class Chart : Control
    {
        public static readonly DependencyProperty SeriesProperty = DependencyProperty.Register(
            nameof(Series), typeof(IEnumerable<ISeries>), typeof(Chart));

        public static readonly DependencyProperty TooltipProperty = DependencyProperty.Register(
            nameof(Tooltip), typeof(IChartTooltip), typeof(Chart));

        public static readonly DependencyProperty TooltipPositionProperty = DependencyProperty.Register(
            nameof(TooltipPosition), typeof(TooltipPosition), typeof(Chart), new PropertyMetadata(TooltipPosition.Top));

        public IEnumerable<ISeries> Series
        {
            get => (IEnumerable<ISeries>)GetValue(SeriesProperty);
            set => SetValue(SeriesProperty, value);
        }

        public IChartTooltip Tooltip
        {
            get => (IChartTooltip)GetValue(TooltipProperty);
            set => SetValue(TooltipProperty, value);
        }

        public TooltipPosition TooltipPosition
        {
            get => (TooltipPosition)GetValue(TooltipPositionProperty);
            set => SetValue(TooltipPositionProperty, value);
        }
    }
}
