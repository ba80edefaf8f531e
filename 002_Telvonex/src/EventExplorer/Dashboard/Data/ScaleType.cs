namespace Telvonex.EventExplorer.Dashboard.Data
{
    /// <summary>
    /// Indicates the scale type of a column.
    /// </summary>
    public enum ScaleType
    {
        /// <summary>
        /// None means no scale type has been set.
        /// </summary>
        None,
        Categorical,
        Numeric,
        Temporal
    }
}
