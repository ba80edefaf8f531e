namespace Telvonex.EventExplorer.Dashboard.Data.Charts
{
    /// <summary>
    /// The visualization type of a certain chart.
    /// </summary>
    internal enum VisualizationType
    {
        /// <summary>
        /// None means no visualization type has been chosen.
        /// </summary>
        None,
        Bar,
        Column,
        Line,
        Area,
        Histogram
    }
}
