/*
 * Base for charts that show a single number. GetScalarAsync runs the data service's transformation
 * on a thread-pool thread and takes the first row's value in the column named by the component's
 * metric key. When no rows come back, a metric marked HasTrueZero yields 0 and any other metric
 * yields null. This lets subclasses tell a real zero from missing data.
 */
using Telvonex.EventExplorer.Dashboard.Data;
using Telvonex.EventExplorer.Dashboard.Data.Charts;
using Telvonex.EventExplorer.Dashboard.DataSources;
using Telvonex.EventExplorer.Dashboard.Services;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;

namespace Telvonex.EventExplorer.Dashboard.ViewModels.Charts
{
    internal abstract class ScalarComponentViewModel : ChartComponentViewModel
    {
        /// <summary>
        /// Kept from the constructor argument so that GetScalarAsync can call the service; the base
        /// class also receives it.
        /// </summary>
        private readonly IDataTransformationService dataService;

        public ScalarComponentViewModel(FilteredChartComponent filteredComponent, IDataTransformationService dataService)
            : base(filteredComponent, dataService)
        {
            // HasMetric casts with as, so a component that is not IHasMetric gives null and
            // construction fails here.
            if (HasMetric == null)
            {
                throw new ArgumentException("ChartComponent must be of type IHasMetric");
            }

            this.dataService = dataService;
        }

        private IHasMetric HasMetric => Component as IHasMetric;

        protected Task<double?> GetScalarAsync(FilteredChartComponent filteredComponent, TimeInfo timeInfo, IList<IDataSource> dataSources)
        {
            // Task.Run keeps the transformation query off the calling thread.
            return Task.Run(() =>
            {
                var data = dataService.GetTransformedData(filteredComponent, timeInfo, dataSources).AsEnumerable().ToList();
                var metric = ((IHasMetric)filteredComponent.Component).Metric;

                if (data?.Count > 0)                
                {
                    string keyMetric = metric.Key;
                    // Only the first row is read, and Field<double> requires that column to hold a
                    // double value.
                    return data.Select(d => d.Field<double>(keyMetric)).First();
                }
                else
                {
                    // Example: an empty result with HasTrueZero true returns 0, while with
                    // HasTrueZero false it returns null.
                    return metric.Properties.HasTrueZero ? 0 : (double?)null;
                }
            });
        }
    }
}
