using System.Collections.Generic;
using System.Data;
using Telvonex.EventExplorer.Dashboard.Data.Filters;

namespace Telvonex.EventExplorer.Dashboard.DataProviders
{
    /// <summary>
    /// A data provider that perform pre-filtering of data as result rows are retrieved from the data source
    /// </summary>
    internal interface IFilteredDataProvider: IDataProvider
    {
        /// <summary>
        /// Retrieve the result of the last fetch with a sequence of filters applied.
        /// </summary>
        /// <param name="filters">A set of filters to apply on the result.</param>
        /// <returns>Filtered result of all search results that were found when performing a fetch.</returns>
        DataTable GetFilteredData(IList<IFilter> filters);
    }
}
