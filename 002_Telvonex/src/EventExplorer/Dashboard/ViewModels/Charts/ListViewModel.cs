/*
 * Turns a list chart's rows into display strings. On each refresh it fetches rows through the
 * inherited GetRowsAsync, reads the column named by the chart metric's key from every row, sorts
 * those values in descending order and formats them. DateTime values are converted to local time
 * first. The resulting list replaces Data as a whole, and a null or empty list counts as no data.
 */
using Telvonex.EventExplorer.Dashboard.Data.Charts;
using Telvonex.EventExplorer.Dashboard.DataSources;
using Telvonex.EventExplorer.Dashboard.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Telvonex.EventExplorer.Dashboard.ViewModels.Charts
{
    internal class ListViewModel : ChartComponentViewModel
    {
        private List<string> data;

        public ListViewModel(FilteredChartComponent filteredComponent, IDataTransformationService dataService) :
            base(filteredComponent, dataService)
        {
            // Checked up front so that the ListChart property, which casts with as, is non-null
            // for the rest of the object's life.
            if (!(filteredComponent.Component is ListChart))
            {
                throw new ArgumentException("Chart must be of type ListChart");
            }
        }

        public List<string> Data { get => data; private set => SetProperty(ref data, value); }
        public string MetricHeader => ListChart.MetricHeader;
        public override bool EmptyData => Data == null || Data.Count == 0;

        private ListChart ListChart => Component as ListChart;

        public override async Task UpdateTransformedDataAsync(TimeInfo timeInfo, IList<IDataSource> dataSources)
        {
            var rows = await GetRowsAsync(timeInfo, dataSources);

            string keyMetric = ListChart.Metric.Key;
            // Sorting runs on the raw column values before they become text, so numbers order by
            // value. For example, 9 and 10 give "10", "9" rather than the string order "9", "10".
            Data = rows.Select(r => r[keyMetric])
                       .OrderByDescending(r => r)
                       .Select(r =>                        
                       {
                           // ToLocalTime treats a DateTime of Unspecified kind as UTC. The string
                           // is then formatted with the current culture.
                           if (r is DateTime dtVal)
                           {
                               return dtVal.ToLocalTime().ToString();
                           }
                           else
                           {
                               return r.ToString();
                           }
                       })
                       .ToList();
        }
    }
}
