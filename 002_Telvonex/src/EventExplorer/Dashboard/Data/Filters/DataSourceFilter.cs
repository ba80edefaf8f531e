/*
 * Keeps rows whose source column holds one of the given data sources; it always runs as a pre
 * filter.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Telvonex.EventExplorer.Dashboard.DataProviders;
using Telvonex.EventExplorer.Dashboard.DataSources;

namespace Telvonex.EventExplorer.Dashboard.Data.Filters
{
    internal class DataSourceFilter : IFilter 
    {
        private IList<IDataSource> dataSources;
        
        public DataSourceFilter(IList<IDataSource> dataSources)
        {
            this.dataSources = dataSources;
        }
        
        public FilterType FilterType => FilterType.Pre;

        public bool IsMatch(DataRow dataRow)
        {
            // The cell is read as IDataSource and looked up with the list's Contains, so matching
            // follows that list's equality. A source missing from the list, or an empty list,
            // gives false.
            var dataSource = dataRow.Field<IDataSource>(BaseDataProvider.SourceColumn.Key);
            return this.dataSources.Contains(dataSource);
        }
    }
}
