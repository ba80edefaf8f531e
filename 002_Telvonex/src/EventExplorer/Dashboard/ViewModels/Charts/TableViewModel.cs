/*
 * Turns the dashboard rows into a group-to-metric table for a TableChart component. On each update
 * the rows are sorted by metric, largest first, and keyed by the group value as a string. The
 * result replaces Data through SetProperty, and the column headers come straight from the chart.
 */
using Telvonex.EventExplorer.Dashboard.Data;
using Telvonex.EventExplorer.Dashboard.Data.Charts;
using Telvonex.EventExplorer.Dashboard.DataSources;
using Telvonex.EventExplorer.Dashboard.Services;
using CommunityToolkit.Mvvm.ComponentModel;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;

namespace Telvonex.EventExplorer.Dashboard.ViewModels.Charts
{
    internal class TableViewModel : ChartComponentViewModel
    {
        private Dictionary<string, object> data;

        public TableViewModel(FilteredChartComponent filteredComponent, IDataTransformationService dataService) : base(filteredComponent, dataService)
        {
            if (!(filteredComponent.Component is TableChart))
            {
                // The cast-based TableChart property below relies on this check.
                throw new ArgumentException("Chart must be of type TableChart");
            }
        }

        public Dictionary<string, object> Data
        {
            get
            {
                return this.data;
            }
            private set
            {
                SetProperty(ref this.data, value);
            }
        }

        public string GroupHeader
        {
            get
            {
                return TableChart.GroupHeader;
            }
        }

        public string MetricHeader
        {
            get
            {
                return TableChart.MetricHeader;
            }
        }

        public override bool EmptyData
        {
            get
            {
                // Data is null before the first update, so the table counts as empty both then and
                // when an update returns no rows.
                return this.Data == null || this.Data.Count == 0;
            }
        }

        private TableChart TableChart
        {
            get
            {
                return this.Component as TableChart;
            }
        }

        public override async Task UpdateTransformedDataAsync(TimeInfo timeInfo, IList<IDataSource> dataSources)
        {
            IEnumerable<DataRow> rows = await GetRowsAsync(timeInfo, dataSources);

            string keyMetric = TableChart.Metric.Key;
            string keyGroup = TableChart.Group.Key;
            // Each group must appear once, because a repeated group key makes ToDictionary throw
            // ArgumentException. A DBNull group becomes the key "", and Field<object> turns a
            // DBNull metric into null.
            this.Data = rows.OrderByDescending(r => r[keyMetric]).ToDictionary(r => r[keyGroup].ToString(), r => r.Field<object>(keyMetric));
        }
    }
}
