namespace Telvonex.EventExplorer.Dashboard.Data.Charts
{
    /// <summary>
    /// A chart that have explicit y coordinates.
    /// </summary>
    public interface IHasYCoordinate
    {
        /// <summary>
        /// The y coordinates.
        /// </summary>
        TransformedColumn Y { get; }
    }
}
