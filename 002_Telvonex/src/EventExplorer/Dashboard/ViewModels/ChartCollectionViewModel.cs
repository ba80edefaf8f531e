/*
 * Builds a chart view model for each saved chart whose data provider belongs to one of the active
 * provider sources. Each chart gets its own DataTransformationService, and the charts are kept in
 * an observable collection. Callers push time range and data source changes into every chart, mark
 * the charts as loading, and then await UpdateAsync. Each chart's IsMaximizedChanged event sets or
 * clears MaximizedChartVM, and while a chart is maximized, UpdateAsync refreshes only that chart.
 * Theme changes and un-maximizing re-add items so that bound views rebuild them.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Telvonex.EventExplorer.Dashboard.Data.Charts;
using Telvonex.EventExplorer.Dashboard.DataProviders;
using Telvonex.EventExplorer.Dashboard.DataSources;
using Telvonex.EventExplorer.Dashboard.Services;
using Telvonex.EventExplorer.Dashboard.UI.Util;
using Telvonex.EventExplorer.Dashboard.ViewModels.Charts;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Telvonex.OptimizerCommon.Tracking;

namespace Telvonex.EventExplorer.Dashboard.ViewModels
{
    internal class ChartCollectionViewModel : ObservableObject, IDisposable
    {
        private readonly IChartViewModelFactory chartVMFactory = new ChartViewModelFactory();
        private ChartViewModel maximizedChartVM;
        private Guid? selectedChartDescriptionId;

        public ObservableCollection<ChartViewModel> ChartVMs { get; } = new ObservableCollection<ChartViewModel>();

        public ChartCollectionViewModel(IEnumerable<IDataProviderSource> activeDataProviderSources, IEnumerable<Chart> charts)
        {
            // Subscribed before any chart exists and removed only in Dispose(bool), so the handler
            // stays attached for the object's whole lifetime.
            DashboardThemeHandler.Instance.ThemeChanged += Instance_ThemeChanged;

            DisposeCharts();

            foreach (var chart in charts)
            {
                // The first active source that lists the chart's DataProviderId wins. Charts with
                // no matching source are skipped without notice, so ChartVMs can hold fewer items
                // than there are charts.
                var dataProviderSource = activeDataProviderSources.FirstOrDefault(d => d.DataProviders.Any(p => p.Id.Equals(chart.DataProviderId)));
                if (dataProviderSource != null)
                {
                    var dataProvider = dataProviderSource.DataProviders.First(d => d.Id.Equals(chart.DataProviderId));
                    // Any matched provider that does not implement IFilteredDataProvider aborts
                    // the whole constructor with NotSupportedException.
                    if (!(dataProvider is IFilteredDataProvider filteredDataProvider))
                    {
                        throw new NotSupportedException($"DataTransformationService requires IFilteredDataProvider");
                    }
                    var dataTransformationService = new DataTransformationService(filteredDataProvider);
                    var vm = chartVMFactory.CreateChartViewModel(chart, dataTransformationService);
                    vm.IsMaximizedChanged += ChartViewModel_IsMaximizedChanged;
                    ChartVMs.Add(vm);
                }
            }
        }

        /// <summary>
        /// Null when no chart is maximized. The IsMaximizedChanged handler sets it, and
        /// DisposeCharts resets it.
        /// </summary>
        public ChartViewModel MaximizedChartVM
        {
            get => maximizedChartVM;
            set => SetProperty(ref maximizedChartVM, value);
        }

        public Guid? SelectedChartDescriptionId
        {
            get => selectedChartDescriptionId;
            set => SetProperty(ref selectedChartDescriptionId, value);
        }

        public void UpdateTimeInfo(TimeInfo timeInfo)
        {
            foreach (var chartViewModel in ChartVMs)
            {
                chartViewModel.UpdateGlobalTimeInfo(timeInfo);
            }
        }

        public void UpdateGlobalDataSources(IList<IDataSource> dataSources)
        {
            foreach (var chartViewModel in ChartVMs)
            {
                chartViewModel.UpdateGlobalDataSources(dataSources);
            }
        }

        public void SetLoadingStatus()
        {
            foreach (var chartViewModel in ChartVMs)
            {
                chartViewModel.IsLoading = true;
            }
        }

        /// <summary>
        /// With a chart maximized, only that chart is refreshed. Otherwise all charts update
        /// concurrently, and the task completes when the last one finishes. ConfigureAwait(true)
        /// resumes on the captured context.
        /// </summary>
        public async Task UpdateAsync()
        {
            if (MaximizedChartVM is not null)
            {
                await MaximizedChartVM.UpdateDataAsync().ConfigureAwait(true);
            }
            else
            {
                await Task.WhenAll(ChartVMs.Select(c => c.UpdateDataAsync()).ToList()).ConfigureAwait(true);
            }
        }

        public void Dispose()
        {
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                DisposeCharts();
                DashboardThemeHandler.Instance.ThemeChanged -= Instance_ThemeChanged;
            }
        }

        /// <summary>
        /// Disposes every chart, then resets MaximizedChartVM and empties ChartVMs, leaving the
        /// object with no charts.
        /// </summary>
        private void DisposeCharts()
        {
            foreach (var chartDescriptionViewModel in ChartVMs)
            {
                chartDescriptionViewModel.Dispose();
            }

            MaximizedChartVM = null;
            ChartVMs.Clear();
        }

        /// <summary>
        /// Removing and re-adding the same view models raises collection change notifications, so
        /// bound item views are recreated under the new theme. MaximizedChartVM is set to null
        /// first because SetProperty ignores an equal value; the null step makes both assignments
        /// raise PropertyChanged.
        /// </summary>
        private void Instance_ThemeChanged(object sender, EventArgs e)
        {
            var viewModels = ChartVMs.ToList();
            ChartVMs.Clear();
            foreach (var viewModel in viewModels)
            {
                ChartVMs.Add(viewModel);
            }

            if (MaximizedChartVM is not null)
            {
                var maximized = MaximizedChartVM;
                MaximizedChartVM = null;
                MaximizedChartVM = maximized;
            }
        }

        private void ChartViewModel_IsMaximizedChanged(object sender, EventArgs e)
        {
            try
            {
                if (sender is ChartViewModel cvm)
                {
                    if (cvm.IsMaximized)
                    {
                        MaximizedChartVM = cvm;
                    }
                    else
                    {
                        // Hide the maximized chart before moving it. Otherwise there will be a media element stuck as an overlay over the other charts.
                        MaximizedChartVM = null;
                        // Removing and reinserting at the same index keeps the order but makes
                        // bound views rebuild that item. If cvm is not in ChartVMs, IndexOf
                        // returns -1 and RemoveAt throws, which the catch below tracks.
                        var index = ChartVMs.IndexOf(cvm);
                        ChartVMs.RemoveAt(index);
                        ChartVMs.Insert(index, cvm);
                    }
                }
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex, "Error when toggling maximized chart");
            }
        }
    }
}
