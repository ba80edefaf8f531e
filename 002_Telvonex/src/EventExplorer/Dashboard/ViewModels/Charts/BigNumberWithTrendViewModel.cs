/*
 * Shows a current value with a trend direction by wrapping two BigNumberViewModels, one for the
 * current-value chart and one for the last-value chart. Time changes and data refreshes are passed
 * to both, and the refresh awaits them one after the other. Their Number change notifications are
 * relayed as BigNumber and Slope notifications, so the view updates whichever value arrives last.
 */
using Telvonex.EventExplorer.Dashboard.Data.Charts;
using Telvonex.EventExplorer.Dashboard.Services;
using CommunityToolkit.Mvvm.Input;
using System;
using System.Threading.Tasks;

namespace Telvonex.EventExplorer.Dashboard.ViewModels.Charts
{
    internal class BigNumberWithTrendViewModel : ChartViewModel
    {
        private BigNumberViewModel currentValueVM;
        private BigNumberViewModel lastValueVM;
        /// <summary>
        /// Relative change below which the trend counts as flat.
        /// </summary>
        private readonly double threshold = 0.1; // 10 %

        public BigNumberWithTrendViewModel(Chart chart, IDataTransformationService dataService) : base(chart, dataService)
        {
            currentValueVM = new BigNumberViewModel(BigNumberWithTrend.CurrentValueChart, dataService);
            lastValueVM = new BigNumberViewModel(BigNumberWithTrend.LastValueChart, dataService);
            currentValueVM.PropertyChanged += ViewModel_PropertyChanged;
            lastValueVM.PropertyChanged += ViewModel_PropertyChanged;
        }

        public double? BigNumber => currentValueVM.Number;

        public override bool EmptyData => currentValueVM.EmptyData;

        public TrendSlope Slope
        {
            get
            {
                var current = currentValueVM.Number;
                var last = lastValueVM.Number;
                if (current == null || last == null)
                {
                    return TrendSlope.NoData;
                }
                // Example: current 115, last 100 gives 0.15, so Up; 105 against 100 gives 0.05, so
                // Zero; 0 against 0 gives NaN, so Zero; 5 against 0 gives +Infinity, so Up.
                var change = (current.Value / last.Value) - 1;
                if (double.IsNaN(change) || Math.Abs(change) < threshold)
                {
                    return TrendSlope.Zero;
                }
                return change > 0 ? TrendSlope.Up : TrendSlope.Down;
            }
        }

        /// <summary>
        /// Null if the chart is not a BigNumberWithTrend.
        /// </summary>
        private BigNumberWithTrend BigNumberWithTrend => Chart as BigNumberWithTrend;

        public override void UpdateTimeInfo(TimeInfo timeInfo)
        {
            base.UpdateTimeInfo(timeInfo);
            currentValueVM.UpdateTimeInfo(timeInfo);
            lastValueVM.UpdateTimeInfo(timeInfo);
        }

        protected override async Task UpdateTransformedDataAsync(TimeInfo timeInfo)
        {
            // Current value loads first; Slope may be recomputed in between while the last value
            // is still stale.
            await currentValueVM.UpdateDataAsync();
            await lastValueVM.UpdateDataAsync();
        }

        protected override void Dispose(bool disposing)
        {
            // Child view models are disposed before the base class.
            currentValueVM.Dispose();
            lastValueVM.Dispose();
            base.Dispose(disposing);
        }

        private void ViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Both values raise "Number", so a late update of the previous value refreshes Slope
            // as well.
            if (e.PropertyName == nameof(currentValueVM.Number))
            {
                OnPropertyChanged(nameof(BigNumber));
                OnPropertyChanged(nameof(Slope));
            }
        }
    }
}
