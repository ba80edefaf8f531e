namespace Telvonex.EventExplorer.Dashboard.Data.Transforms
{
    /// <summary>
    /// Indicate how a given data item in a <see cref="RollingWindowMean"/> transformation should be interpreted.
    /// </summary>
    public enum RollingWindowReach
    {
        /// <summary>
        /// The transformation is calculated based on data points behind the actual data point, i.e. the value 'leads' the trend.
        /// </summary>
        Behind,

        /// <summary>
        /// The transformation is calculated based on data points ahead of the actual data point, i.e. the trend 'leads' the value.
        /// </summary>
        Ahead,

        /// <summary>
        /// The transformation is calculated based on data points evenly surrounding the data point, i.e. the data point is in the center of the transformation.
        /// </summary>
        Centered
    }
}
