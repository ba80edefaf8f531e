/*
 * Records which data sources and time spans a data frame came from. Merging scopes leaves each
 * source in once, with its time ranges combined.
 */
using System.Collections.Generic;
using System.Linq;
using Telvonex.OptimizerCommon.Util.Data;

namespace Telvonex.EventExplorer.Dashboard.DataSources
{
    /// <summary>
    /// Contains metadata about the sources of the data found in a given data frame.
    /// </summary>
    internal class DataScope : IDataScope
    {
        public DataScope(IEnumerable<IDataScopeItem> items)
        {
            this.Items = items;
        }

        public IEnumerable<IDataScopeItem> Items { get; }

        public static IDataScope Merge(IEnumerable<IDataScope> dataScopes)
        {
            // Folds the scopes pairwise, starting from an empty scope, so an empty input yields an
            // empty scope.
            IDataScope result = new DataScope(new List<DataScopeItem>());
            foreach (var dataScope in dataScopes)
            {
                result = result.Merge(dataScope);
            }

            return result;
        }

        public IDataScope Merge(IDataScope dataScope)
        {
            // Items are keyed by type text plus id, and an item that is alone under its key is
            // kept as is. The query is deferred, so it runs again each time Items is enumerated.
            return new DataScope(Items.Concat(dataScope.Items).GroupBy(i => i.DataSource.Type.ToString() + i.DataSource.Id).Select(g => g.Count() > 1 ? MergeDataScopeItems(g.AsEnumerable()) : g.First()));
        }

        private static IDataScopeItem MergeDataScopeItems(IEnumerable<IDataScopeItem> items)
        {
            var allTimeRanges = new TimeRangeCollection();
            foreach (var item in items)
            {
                allTimeRanges += item.TimeInfo.TimeRanges;
            }

            // The first item's source is kept, and the merged item includes now if any of the
            // inputs did.
            return new DataScopeItem(items.First().DataSource, new TimeInfo(allTimeRanges, items.Any(i => i.TimeInfo.IncludesNow)));
        }
    }
}
