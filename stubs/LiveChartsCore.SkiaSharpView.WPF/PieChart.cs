// Stand-in for the WPF chart controls of LiveChartsCore (LiveChartsCore.SkiaSharpView.WPF, not
// served here): plain WPF controls with the properties the dashboard views bind. They draw nothing.
namespace LiveChartsCore.SkiaSharpView.WPF
{
    /// <summary>
    /// A chart of slices.
    /// </summary>
    public class PieChart : Chart
    {
    }
}
