using Telvonex.EventExplorer.Dashboard.Data.Charts;
using Telvonex.EventExplorer.Dashboard.ViewModels.Charts;

namespace Telvonex.EventExplorer.Dashboard.Services
{
    /// <summary>
    /// Provides methods for constructing chart viewmodels.
    /// </summary>
    internal interface IChartViewModelFactory
    {
        /// <summary>
        /// Creates a <see cref="ChartViewModel"/>.
        /// </summary>
        /// <param name="chart">The chart containing the general transformations.</param>
        /// <param name="dataService">An instance of <see cref="DataTransformationService"/>.</param>
        /// <returns>A chart viewmodel.</returns>
        ChartViewModel CreateChartViewModel(Chart chart, DataTransformationService dataService);
    }
}
