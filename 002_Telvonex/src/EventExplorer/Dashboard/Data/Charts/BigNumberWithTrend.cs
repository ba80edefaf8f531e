namespace Telvonex.EventExplorer.Dashboard.Data.Charts
{
    /// <summary>
    /// A small tile that pairs the current value chart with the previous one so a trend can be
    /// shown.
    /// </summary>
    internal class BigNumberWithTrend : Chart
    {
        public override ChartSize Size { get; set; } = ChartSize.S;
        public Chart? CurrentValueChart { get; set; }
        public Chart? LastValueChart { get; set; }
    }
}
