namespace Telvonex.EventExplorer.Dashboard.Data.Charts
{
    /// <summary>
    /// A chart that have explicit x coordinates.
    /// </summary>
    public interface IHasXCoordinate
    {
        /// <summary>
        /// The x coordinates.
        /// </summary>
        TransformedColumn X { get; }
    }
}
