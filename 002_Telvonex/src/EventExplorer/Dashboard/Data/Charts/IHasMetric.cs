namespace Telvonex.EventExplorer.Dashboard.Data.Charts
{
    /// <summary>
    /// A chart that has a metric column, using only one column.
    /// </summary>
    public interface IHasMetric
    {
        /// <summary>
        /// The metric column, i.e., the column for the y coordinate in a single series.
        /// </summary>
        TransformedColumn Metric { get; }
    }
}
