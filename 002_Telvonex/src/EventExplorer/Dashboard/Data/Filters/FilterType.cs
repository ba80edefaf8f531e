namespace Telvonex.EventExplorer.Dashboard.Data.Filters
{
    /// <summary>
    /// The type of watershed where the filter is applied.
    /// </summary>
    public enum FilterType
    {
        /// <summary>
        /// The filter will be applied before the transformations.
        /// </summary>
        Pre,

        /// <summary>
        /// The filter will be applied after the transformations.
        /// </summary>
        Post
    }
}
