using System.Data;

namespace Telvonex.EventExplorer.Dashboard.Data.Filters
{
    /// <summary>
    /// Specifies a filter predicate.
    /// </summary>
    public interface IFilter
    {
        /// <summary>
        /// Gets the watershed on which the filter should be applied.
        /// </summary>
        FilterType FilterType { get; }

        /// <summary>
        /// Test whether the filter predicate is a match or not.
        /// </summary>
        /// <param name="dataRow">A row that may be in need of filtering.</param>
        /// <returns>True if the filter predicate should return <code>dataRow</code>, false otherwise.</returns>
        bool IsMatch(DataRow dataRow);
    }
}
