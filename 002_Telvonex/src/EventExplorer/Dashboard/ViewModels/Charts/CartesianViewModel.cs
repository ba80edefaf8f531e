/*
 * Builds the single LiveCharts series and axis pair for a cartesian chart component from the rows
 * returned by GetRowsAsync, with a series provider chosen by SeriesProviderFactory. For bar
 * visualizations the axes are swapped, so the provider's X axis goes into YAxes and its Y axis
 * into XAxes. After each update the primary axis's starting limits are stored in MinLimit and
 * MaxLimit as the unzoomed baseline. ClearZoomCommand restores that baseline, and
 * PrimaryAxis_PropertyChanged re-raises ClearZoomVisibility so the reset control appears only
 * while the user has zoomed or panned away from it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using View = CommunityToolkit.Mvvm.ComponentModel;
using Telvonex.EventExplorer.Dashboard.Data;
using Telvonex.EventExplorer.Dashboard.Data.Charts;
using Telvonex.EventExplorer.Dashboard.DataSources;
using Telvonex.EventExplorer.Dashboard.Services;
using Telvonex.EventExplorer.Dashboard.UI.Util;
using Telvonex.EventExplorer.Dashboard.ViewModels.SeriesProviders;
using LiveChartsCore;
using LiveChartsCore.Drawing;
using Telvonex.EventExplorer.Dashboard.ViewModels;
using CommunityToolkit.Mvvm.Input;
using System.Windows;
using Telvonex.OptimizerCommon.UI.Wpf.Theme;
using Telvonex.EventExplorer.Dashboard.ViewModels.Charts;
using LiveChartsCore.Kernel.Sketches;
using LiveChartsCore.SkiaSharpView.Drawing;
using LiveChartsCore.SkiaSharpView.Drawing.Geometries;
using LiveChartsCore.SkiaSharpView;
using LiveChartsCore.SkiaSharpView.Painting;
using LiveChartsCore.SkiaSharpView.VisualElements;
using LiveChartsCore.Measure;

namespace Telvonex.EventExplorer.Dashboard.ViewModels.Charts
{
  using Axis = LiveChartsCore.SkiaSharpView.Axis;

  internal class CartesianViewModel : ChartComponentViewModel
  {
    public ObservableCollection<Axis> XAxes { get; } = new ObservableCollection<Axis>();

    public ObservableCollection<Axis> YAxes { get; } = new ObservableCollection<Axis>();

    protected static double DefaultLineSmoothingFactor => 0.5;
    /// <summary>
    /// Uses an `as` cast, so this is null for any other component type; the constructor check stops
    /// that from happening.
    /// </summary>
    protected CartesianChart CartesianChart => Component as CartesianChart;
    protected bool FlipAxes => VisualizationType == VisualizationType.Bar;
    /// <summary>
    /// In both layouts this resolves to the axis the provider returned from GetXAxis, because
    /// flipping moves that axis into YAxes and this property then reads YAxes.
    /// </summary>
    protected Axis PrimaryAxis => FlipAxes ? YAxes.FirstOrDefault() : XAxes.FirstOrDefault();
    protected Axis SecondaryAxis => FlipAxes ? XAxes.FirstOrDefault() : YAxes.FirstOrDefault();
    protected double? MinLimit { get; set; }
    protected double? MaxLimit { get; set; }
    protected TransformedColumn X => CartesianChart.X;

    public CartesianViewModel(FilteredChartComponent filteredComponent, IDataTransformationService dataService) : base(filteredComponent, dataService)
    {
      if (filteredComponent.Component is not Data.Charts.CartesianChart)
        throw new ArgumentException($"Cartesian chart must be of type {nameof(CartesianChart)}");
    }

    public override bool EmptyData => !Series.Any();

    public VisualizationType VisualizationType => CartesianChart.VisualizationType;

    /// <summary>
    /// Zooming and panning follow the primary axis, which is vertical in the flipped bar layout and
    /// horizontal otherwise.
    /// </summary>
    public override ZoomAndPanMode ZoomMode
    {
      get
      {
        if (FlipAxes)
        {
          return ZoomAndPanMode.Y;
        }
        else
        {
          return ZoomAndPanMode.X;
        }
      }
    }

    /// <summary>
    /// Compares nullable values, so two nulls count as equal and the button stays collapsed before
    /// any data has loaded.
    /// </summary>
    public Visibility ClearZoomVisibility => MinLimit == PrimaryAxis?.MinLimit && MaxLimit == PrimaryAxis?.MaxLimit
        ? Visibility.Collapsed
        : Visibility.Visible;

    public ICommand ClearZoomCommand => new RelayCommand(() =>
    {
      if (PrimaryAxis is not null)
      {
        PrimaryAxis.MinLimit = MinLimit;
        PrimaryAxis.MaxLimit = MaxLimit;
      }
    });

    public override async Task UpdateTransformedDataAsync(TimeInfo timeInfo, IList<IDataSource> dataSources)
    {
      var rows = await GetRowsAsync(timeInfo, dataSources);
      // Clearing comes before the empty check, so an update with no rows leaves no series and no
      // axes, and EmptyData then reports true.
      Series.Clear();
      XAxes.Clear();
      YAxes.Clear();
      if (!rows.Any())
      {
        return;
      }

      var seriesProvider = SeriesProviderFactory.GetSeriesProvider(CartesianChart, timeInfo, rows.ToList());
      var series = seriesProvider.GetSeries(rows);
      var firstColor = SeriesColorHandler.Instance.GetFirstColor();
      // When no first color is available, the series keeps whatever paints the provider gave it.
      if (firstColor is not null)
      {
        // We only support setting colors for IStrokedAndFilled series.
        if (series is IStrokedAndFilled strokedAndFilled)
        {
          var color = firstColor.GetColor(ThemeHandler.Instance.Theme);
          strokedAndFilled.Stroke = color.ToSolidPaint();

          // Fill should be lighter than stroke. Use gradient for filling and stroke color to create "the line".
          strokedAndFilled.Fill = VisualizationType == VisualizationType.Line
            ? color.ToGradientPaint(100, 20, true)
            : color.ToGradientPaint(200, 120, !FlipAxes);
        }
      }

      if (series is ILineSeries lineSeries)
      {
        // LiveCharts reads 0 as straight segments between points; a chart with LineSmoothing on
        // gets 0.5 instead.
        lineSeries.LineSmoothness = CartesianChart.LineSmoothing ? DefaultLineSmoothingFactor : 0;
      }

      Series.Add(series);

      var xAxis = seriesProvider.GetXAxis();
      var yAxis = seriesProvider.GetYAxis();
      // The metric label goes on the provider's Y axis, so after a flip each label stays with its
      // axis and does not stay with the screen edge.
      xAxis.Name = CartesianChart.XAxisLabel;
      yAxis.Name = CartesianChart.MetricAxisLabel;

      if (FlipAxes)
      {
        XAxes.Add(yAxis);
        YAxes.Add(xAxis);
      }
      else
      {
        XAxes.Add(xAxis);
        YAxes.Add(yAxis);
      }

      // The null-forgiving operator holds because exactly one axis was just added to each
      // collection.
      MinLimit = PrimaryAxis!.MinLimit;
      MaxLimit = PrimaryAxis.MaxLimit;
      // The subscription is made on the axis object created in this update, so zoom changes on the
      // new axes drive ClearZoomVisibility.
      PrimaryAxis.PropertyChanged += PrimaryAxis_PropertyChanged;
    }

    protected void PrimaryAxis_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      if (e.PropertyName == nameof(PrimaryAxis.MinLimit) ||
          e.PropertyName == nameof(PrimaryAxis.MaxLimit))
      {
        // This is a property changed event to do with binding changes in the user interface only.
        OnPropertyChanged(nameof(ClearZoomVisibility));
      }
    }
  }
}
