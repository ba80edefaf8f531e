/*
 * Holds one chart component's LiveCharts series and the legend built from them, and fetches that
 * component's transformed rows through the data transformation service. Subclasses fill Series in
 * UpdateTransformedDataAsync, usually from GetRowsAsync. They may override GetOrderedSeries to
 * change the legend order. BuildLegend then copies each series' paint colours into WPF brushes on
 * the UI thread. Placement, display columns, stretch and tooltip settings are read straight from
 * the wrapped component on each access, so they raise no change notifications of their own.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using Telvonex.EventExplorer.Dashboard.Data;
using Telvonex.EventExplorer.Dashboard.Data.Charts;
using Telvonex.EventExplorer.Dashboard.DataSources;
using Telvonex.EventExplorer.Dashboard.Services;
using CommunityToolkit.Mvvm.ComponentModel;
using LiveChartsCore;
using LiveChartsCore.Kernel.Sketches;
using LiveChartsCore.SkiaSharpView;
using LiveChartsCore.SkiaSharpView.Drawing;
using LiveChartsCore.SkiaSharpView.Painting;

using Color = System.Windows.Media.Color;
using Colors = System.Windows.Media.Colors;
using LiveChartsCore.Measure;
using System.Threading.Tasks;
using System.Windows;

namespace Telvonex.EventExplorer.Dashboard.ViewModels.Charts
{
    internal abstract class ChartComponentViewModel : ObservableObject
    {
        /// <summary>
        /// Used only by GetRowsAsync to run the transformation for this component.
        /// </summary>
        private readonly IDataTransformationService dataService;

        /// <summary>
        /// Backing field for HasHiddenLegendItems; nothing in this class sets it, so its value
        /// comes from callers or subclasses.
        /// </summary>
        private bool hasHiddenLegendItems;

        public abstract bool EmptyData { get; }
        public ObservableCollection<ISeries> Series { get; } = new ObservableCollection<ISeries>();
        public ObservableCollection<LegendItemViewModel> LegendItems { get; } = new ObservableCollection<LegendItemViewModel>();

        public ChartComponentViewModel(FilteredChartComponent filteredComponent, IDataTransformationService dataService)
        {
            FilteredComponent = filteredComponent;
            this.dataService = dataService;
        }

        public bool HasHiddenLegendItems
        {
            get => hasHiddenLegendItems;
            set => SetProperty(ref hasHiddenLegendItems, value);
        }
        public virtual Visibility LegendVisibility => Visibility.Collapsed;
        public virtual ZoomAndPanMode ZoomMode => ZoomAndPanMode.None;
        public ChartPlacement ChartPlacement => Component.Placement;
        public bool StretchToFillWidth => Component.StretchToFillWidth;
        public IReadOnlyList<TransformedColumn> DisplayColumns => Component.DisplayColumns;
        public TooltipPosition TooltipPosition => Component.ShowTooltips ? TooltipPosition.Top : TooltipPosition.Hidden;

        /// <summary>
        /// ChartViewModel reads this when it is constructed and adds the tooltip component to the
        /// set it refreshes, so a value assigned later is not picked up by an existing
        /// ChartViewModel.
        /// </summary>
        ChartComponentViewModel tooltipComponent;
        public ChartComponentViewModel TooltipComponent
        {
            get => tooltipComponent;
            set => SetProperty(ref tooltipComponent, value);
        }

        protected FilteredChartComponent FilteredComponent { get; }
        protected ChartComponent Component => FilteredComponent.Component;

        /// <summary>
        /// Rebuilds the legend from scratch each time. Dispatcher.Invoke runs the work on the UI
        /// thread and blocks a background caller until it finishes. Series that are not
        /// IStrokedAndFilled get no legend entry.
        /// </summary>
        public void BuildLegend()
        {
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                lock (LegendItems)
                {
                    LegendItems.Clear();

                    if (Series.Count > 0)
                    {
                        foreach (ISeries series in GetOrderedSeries())
                        {
                            if (series is not IStrokedAndFilled strokedSeries)
                            {
                                continue;
                            }

                            // Only a SolidColorPaint is converted, channel by channel: for example
                            // alpha 255, red 30, green 144, blue 255 gives the same ARGB WPF
                            // colour. Any other paint, or none, becomes Transparent.
                            Color fillColor = strokedSeries.Fill is SolidColorPaint fillSolidColorPaint ? Color.FromArgb(fillSolidColorPaint.Color.Alpha, fillSolidColorPaint.Color.Red, fillSolidColorPaint.Color.Green, fillSolidColorPaint.Color.Blue) : Colors.Transparent;
                            Color strokeColor = strokedSeries.Stroke is SolidColorPaint strokeSolidColorPaint ? Color.FromArgb(strokeSolidColorPaint.Color.Alpha, strokeSolidColorPaint.Color.Red, strokeSolidColorPaint.Color.Green, strokeSolidColorPaint.Color.Blue) : Colors.Transparent;

                            LegendItems.Add(new LegendItemViewModel(series.Name, new System.Windows.Media.SolidColorBrush(fillColor), new System.Windows.Media.SolidColorBrush(strokeColor)));                            
                        }
                    }
                }
            }));
        }

        /// <summary>
        /// Runs the transformation on the thread pool so the caller's thread is not blocked, and
        /// exposes the resulting rows as an enumerable of DataRow.
        /// </summary>
        public Task<IEnumerable<DataRow>> GetRowsAsync(TimeInfo timeInfo, IList<IDataSource> dataSources)
        {
            return Task.Run(() => dataService.GetTransformedData(FilteredComponent, timeInfo, dataSources).AsEnumerable() as IEnumerable<DataRow>);
        }        

        /// <summary>
        /// The default legend order is the order in which series were added.
        /// </summary>
        protected virtual IList<ISeries> GetOrderedSeries()
        {
            return Series;
        }

        /// <summary>
        /// Each subclass fetches its rows and repopulates Series here; ChartViewModel awaits this
        /// for every component before building the legend.
        /// </summary>
        public abstract Task UpdateTransformedDataAsync(TimeInfo timeInfo, IList<IDataSource> dataSources);
    }
}
