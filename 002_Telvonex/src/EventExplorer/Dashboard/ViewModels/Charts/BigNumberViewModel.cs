/*
 * Shows one metric as a big number on the dashboard. Each refresh awaits the inherited scalar
 * query and stores the result in Number. The Number setter raises change notification and, when
 * the value changes to a non-null number, sends one usage-tracking event named by the chart's
 * MetricTrackingName. The isTracked flag belongs to each view-model instance, so later changes to
 * the number send nothing more.
 */
using Telvonex.EventExplorer.Dashboard.Data.Charts;
using Telvonex.EventExplorer.Dashboard.DataSources;
using Telvonex.EventExplorer.Dashboard.Services;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Telvonex.OptimizerCommon.Tracking;

namespace Telvonex.EventExplorer.Dashboard.ViewModels.Charts
{
    internal class BigNumberViewModel : ScalarComponentViewModel
    {
        private double? number;
        private bool isTracked;

        public BigNumberViewModel(FilteredChartComponent filteredComponent, IDataTransformationService dataService)
            : base(filteredComponent, dataService)
        {
            if (!(filteredComponent.Component is IHasMetric))
            {
                throw new ArgumentException("Chart must be of type IHasMetric");
            }
        }

        public double? Number
        {
            get => number;
            private set
            {
                // TrackMetric runs only when SetProperty reports a changed value, so storing the
                // same number again sends no event.
                if (SetProperty(ref number, value))
                {
                    TrackMetric();
                }
            }
        }

        /// <summary>
        /// A null result from the scalar query (no rows and a metric without a true zero) marks the
        /// chart as empty.
        /// </summary>
        public override bool EmptyData => !Number.HasValue;

        public override async Task UpdateTransformedDataAsync(TimeInfo timeInfo, IList<IDataSource> dataSources)
        {
            Number = await GetScalarAsync(FilteredComponent, timeInfo, dataSources);
        }

        private void TrackMetric()
        {
            // isTracked is set only once a non-empty tracking name is found. A chart whose
            // component has no name therefore stays untracked, and it checks again on each later
            // change.
            if (!isTracked && number.HasValue)
            {
                string trackingName = (Component as BigNumber)?.MetricTrackingName;
                if (!string.IsNullOrEmpty(trackingName))
                {
                    isTracked = true;
                    Tracker.Instance.TrackEvent("Dashboard Metric", trackingName, number.Value);
                }
            }
        }
    }
}
