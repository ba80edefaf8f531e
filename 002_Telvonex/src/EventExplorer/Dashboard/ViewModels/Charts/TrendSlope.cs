namespace Telvonex.EventExplorer.Dashboard.ViewModels.Charts
{
    /// <summary>
    /// The possible covariations between the last two data points in a series, i.e. up, zero, down.
    /// </summary>
    internal enum TrendSlope
    {
        /// <summary>
        /// NoData is used when too few points exist to compare.
        /// </summary>
        Up,
        Down,
        Zero,
        NoData
    }
}
