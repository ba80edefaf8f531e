namespace Telvonex.EventExplorer.Dashboard.Data.Charts
{
    /// <summary>
    /// A chart that has a groups property to specify how it should be grouped.
    /// </summary>
    public interface IHasGroups
    {
        /// <summary>
        /// The group column used for splitting data in charts.
        /// </summary>
        TransformedColumn Group { get; }
    }
}
