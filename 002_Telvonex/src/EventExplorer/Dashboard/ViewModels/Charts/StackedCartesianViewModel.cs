/*
 * Turns the dashboard rows into a stacked cartesian chart with one series per distinct value of
 * the component's group column. Each update rebuilds the series and axes from scratch. The series
 * provider chosen by the factory creates each group's series and both axes. Each series is then
 * colored through the shared color handler and smoothed when line smoothing is enabled. The axes
 * are placed on X or Y according to FlipAxes. The axis limits are copied from the primary axis,
 * and its changes are subscribed to. The series ordering used by the base class puts the series
 * with the highest average value first.
 */
using Telvonex.EventExplorer.Dashboard.Data;
using Telvonex.EventExplorer.Dashboard.Data.Charts;
using Telvonex.EventExplorer.Dashboard.DataSources;
using Telvonex.EventExplorer.Dashboard.Services;
using Telvonex.EventExplorer.Dashboard.ViewModels.SeriesProviders;
using Telvonex.EventExplorer.Dashboard.UI.Util;
using Telvonex.EventExplorer.Properties;
using LiveChartsCore;
using LiveChartsCore.Drawing;
using LiveChartsCore.Kernel;
using LiveChartsCore.Kernel.Sketches;
using LiveChartsCore.SkiaSharpView;
using LiveChartsCore.SkiaSharpView.Drawing;
using LiveChartsCore.SkiaSharpView.Painting;
using Telvonex.OptimizerCommon.UI.Wpf.Theme;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;

namespace Telvonex.EventExplorer.Dashboard.ViewModels.Charts
{
    internal class StackedCartesianViewModel : CartesianViewModel
    {
        /// <summary>
        /// Captured once so that group colors are looked up per data provider, together with the
        /// group column and the series name.
        /// </summary>
        private readonly Guid dataProviderId;

        public StackedCartesianViewModel(FilteredChartComponent filteredComponent, IDataTransformationService dataService) : base(filteredComponent, dataService)
        {
            if (!(filteredComponent.Component is IHasGroups))
            {
                throw new ArgumentException("Stacked chart must have groups");
            }
            this.dataProviderId = dataService.DataProviderId;
        }

        public override Visibility LegendVisibility
        {
            get
            {
                return Visibility.Visible;
            }
        }

        protected TransformedColumn Group
        {
            get
            {
                IHasGroups hasGroups = this.Component as IHasGroups;
                return hasGroups.Group;
            }
        }

        public override async Task UpdateTransformedDataAsync(TimeInfo timeInfo, IList<IDataSource> dataSources)
        {
            IEnumerable<DataRow> rows = await GetRowsAsync(timeInfo, dataSources);

            Series.Clear();
            XAxes.Clear();
            YAxes.Clear();

            // With no rows, the series and axes stay cleared and the chart is left empty.
            if (!rows.Any())
            {
                return;
            }

            ISeriesProvider seriesProvider = SeriesProviders.SeriesProviderFactory.GetSeriesProvider(CartesianChart, timeInfo, rows.ToList());

            // Group keys are compared as strings, so DBNull groups become "" and, together with
            // empty values, show up under the empty-group legend text.
            foreach (var group in rows.GroupBy(row => row[Group.Key].ToString()).OrderBy(g => g.Key))
            {
                ISeries series = seriesProvider.GetSeries(group);
                series.Name = group.Key.ToString() == string.Empty ? Resources.DashboardEmptyGroupLegend : group.Key.ToString();
                // A group with no stored color keeps whatever paint the series provider gave it.
                ThemedColor groupColor = SeriesColorHandler.Instance.GetColor(this.dataProviderId, this.Group.ResultColumn, series.Name);
                if (groupColor != null)
                {
                    if (series is IStrokedAndFilled strokedSeries)
                    {
                        Color color = groupColor.GetColor(ThemeHandler.Instance.Theme);
                        SolidColorPaint solidColorPaint = color.ToSolidPaint();
                        // Line series that are not solid get a gradient fill; every other series
                        // gets a solid fill in the group color, with the stroke in the same color.
                        bool isGradient = series.SeriesProperties.HasFlag(SeriesProperties.Line) && !series.SeriesProperties.HasFlag(SeriesProperties.Solid);
                        strokedSeries.Stroke = solidColorPaint;
                        strokedSeries.Fill = isGradient ? (LiveChartsCore.Painting.Paint)color.ToGradientPaint(100, 20, true) : color.ToSolidPaint();
                    }
                }

                if (series is ILineSeries lineSeries)
                {
                    lineSeries.LineSmoothness = this.CartesianChart.LineSmoothing ? CartesianViewModel.DefaultLineSmoothingFactor : 0;
                }

                this.Series.Add(series);
            }

            LiveChartsCore.SkiaSharpView.Axis metricAxis = seriesProvider.GetXAxis();
            LiveChartsCore.SkiaSharpView.Axis groupAxis = seriesProvider.GetYAxis();

            // FlipAxes swaps which axis the group and metric axes are placed on.
            if (FlipAxes)
            {
                XAxes.Add(groupAxis);
                YAxes.Add(metricAxis);
            }
            else
            {
                XAxes.Add(metricAxis);
                YAxes.Add(groupAxis);
            }

            // Labels are assigned by axis slot, so the X slot gets XAxisLabel and the Y slot gets
            // MetricAxisLabel whichever axis sits there.
            XAxes.First().Name = CartesianChart.XAxisLabel;
            YAxes.First().Name = CartesianChart.MetricAxisLabel;

            this.MinLimit = this.PrimaryAxis.MinLimit;
            this.MaxLimit = this.PrimaryAxis.MaxLimit;

            this.PrimaryAxis.PropertyChanged += PrimaryAxis_PropertyChanged;
        }

        protected override IList<ISeries> GetOrderedSeries()
        {
            // Example: series A with values 2 and 4 averages 3, series B with 5 averages 5, so B
            // comes before A.
            return Series.OrderByDescending(series => series.Values.OfType<IChartEntity>().Average(ce => ce.Coordinate.PrimaryValue)).ToList();
        }
    }
}
