/*
 * Turns each transformed row into a single-slice pie series, ordered by the metric from largest to
 * smallest. Each slice is named after its group value and coloured by the shared series colour
 * handler for the current theme. The legend is always visible, and the data counts as empty when
 * there are no slices.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows;
using Telvonex.EventExplorer.Dashboard.Data.Charts;
using Telvonex.EventExplorer.Dashboard.DataSources;
using Telvonex.EventExplorer.Dashboard.Services;
using Telvonex.EventExplorer.Dashboard.UI.Util;
using Telvonex.EventExplorer.Properties;
using Telvonex.OptimizerCommon.UI.Wpf.Theme;
using LiveChartsCore;
using LiveChartsCore.SkiaSharpView.Drawing.Geometries;
using LiveChartsCore.SkiaSharpView.Painting;
using LiveChartsCore.SkiaSharpView;
using System.Threading.Tasks;

namespace Telvonex.EventExplorer.Dashboard.ViewModels.Charts
{
    internal class PieChartViewModel : ChartComponentViewModel
    {
        private readonly Guid dataProviderId;

        public PieChartViewModel(FilteredChartComponent filteredComponent, IDataTransformationService dataService) : base(filteredComponent, dataService)
        {
            // Rejecting other component types here keeps the PieChart property below non-null.
            if (!(filteredComponent.Component is PieChart))
            {
                throw new ArgumentException("Chart must be of type PieChart");
            }

            // The provider id is part of the colour lookup key, so the same group value is
            // coloured per provider.
            dataProviderId = dataService.DataProviderId;        
        }

        public override Visibility LegendVisibility => Visibility.Visible;
        public override bool EmptyData => !Series.Any();

        private PieChart PieChart => Component as PieChart;      

        public override async Task UpdateTransformedDataAsync(TimeInfo timeInfo, IList<IDataSource> dataSources)
        {
            IEnumerable<DataRow> rows = await GetRowsAsync(timeInfo, dataSources);
            // Cleared after the rows are fetched; with no rows the chart stays empty and EmptyData
            // becomes true.
            Series.Clear();
            if (!rows.Any())
            {
                return;
            }

            string groupKey = PieChart.Group.Key;
            // Example: rows A=5, B=12, C=8 give slices in the order B, C, A, which is also the
            // default legend order.
            foreach (DataRow row in rows.OrderByDescending(row => row.Field<double>(PieChart.Metric.Key)))
            {
                var pieSeries = new PieSeries<double>
                {
                    Values = new double[] { row.Field<double>(PieChart.Metric.Key) },
                    Name = row[groupKey].ToString() == string.Empty ? Resources.DashboardEmptyGroupLegend : row[groupKey].ToString(),
                    DataLabelsSize = 12,
                    InnerRadius = 30
                };

                ThemedColor themedColor = SeriesColorHandler.Instance.GetColor(dataProviderId, PieChart.Group.ResultColumn, pieSeries.Name);
                // Without a themed colour, no paint is set here on the slice.
                if (themedColor != null)
                {
                    System.Windows.Media.Color color = themedColor.GetColor(ThemeHandler.Instance.Theme);
                    pieSeries.Stroke = color.ToSolidPaint();
                    pieSeries.Fill = color.ToSolidPaint();
                }
                Series.Add(pieSeries);
            }
        }
    }
}
