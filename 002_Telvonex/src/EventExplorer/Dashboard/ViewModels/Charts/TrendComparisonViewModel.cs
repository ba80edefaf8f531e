using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using View = CommunityToolkit.Mvvm.ComponentModel;
using Telvonex.EventExplorer.Dashboard.Data.Charts;
using Telvonex.EventExplorer.Dashboard.Services;
using Telvonex.EventExplorer.Dashboard.DataSources;
using Telvonex.EventExplorer.Dashboard.ViewModels;

namespace Telvonex.EventExplorer.Dashboard.ViewModels.Charts
{
  /// <summary>
  /// Directional trend comparison view model that displays a simple up/down trend arrow.
  /// </summary>
  internal class TrendComparisonViewModel : ScalarComponentViewModel
  {
    readonly FilteredChartComponent main;
    readonly FilteredChartComponent comparison;

    TrendSlope slope = TrendSlope.NoData;

    /// <summary>
    /// The comparison component drives the base scalar view model, while main only supplies the
    /// value it is compared against.
    /// </summary>
    public TrendComparisonViewModel(FilteredChartComponent comparison, FilteredChartComponent main, IDataTransformationService dataService) : base(comparison, dataService)
    {
      if (comparison.Component is not TrendComparison)
        throw new ArgumentException($"Comparison chart component must be of type {nameof(TrendComparison)}");

      if (main.Component is not IHasMetric)
        throw new ArgumentException($"Main chart component must be of type {nameof(IHasMetric)}");

      this.comparison = comparison;
      this.main = main;
    }

    public override bool EmptyData => Slope == TrendSlope.NoData;

    public TrendSlope Slope
    {
      get => slope;
      private set => SetProperty(ref slope, value);
    }

    public override async Task UpdateTransformedDataAsync(TimeInfo timeInfo, IList<IDataSource> dataSources)
    {
      var mainNumber = await GetScalarAsync(main, timeInfo, dataSources);
      var comparisonNumber = await GetScalarAsync(comparison, timeInfo, dataSources);
      // If either value is missing, the result is NoData, which also makes EmptyData true.
      if (!mainNumber.HasValue || !comparisonNumber.HasValue)
      {
        Slope = TrendSlope.NoData;
        return;
      }

      var comparisonChart = comparison.Component as TrendComparison;
      // The argument order is comparison first, then main.
      var comparisonTrend = comparisonChart!.TrendFunction.GetValue(comparisonNumber.Value, mainNumber.Value);
      if (double.IsNaN(comparisonTrend))
      {
        // A NaN trend, for example from comparing against zero, is treated as up when main is
        // positive, and as zero otherwise.
        Slope = mainNumber > 0 ? TrendSlope.Up : TrendSlope.Zero; 
        return;
      }

      // Below the threshold in absolute value counts as equal. For example, with a threshold of
      // 0.05, a trend of -0.03 gives Zero and 0.2 gives Up.
      Slope = Math.Abs(comparisonTrend) < comparisonChart.Threshold
        ? TrendSlope.Zero
        : comparisonTrend > 0 
          ? TrendSlope.Up
          : TrendSlope.Down;
    }
  }
}
