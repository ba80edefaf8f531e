/*
 * Coordinates one dashboard chart: its component view models (primary, secondary, their tooltip
 * components and the CSV-export component), its toolbar, and the time range and data sources that
 * the chart actually uses. Data arrives as events from the transformation service. NewData only
 * marks the chart dirty, Complete refreshes every component and ends the loading state, and
 * LiveDataError flags the toolbar. UpdateDataAsync does nothing until the first NewData has
 * arrived, and after that refreshes when dirty or when more than 60 seconds have passed.
 * Dashboard-wide time ranges and data sources replace the chart's own only when the chart defines
 * none itself.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using Telvonex.ApplicationTracking;
using Telvonex.EventExplorer.Dashboard.Data;
using Telvonex.EventExplorer.Dashboard.Data.Charts;
using Telvonex.EventExplorer.Dashboard.DataProviders;
using Telvonex.EventExplorer.Dashboard.DataSources;
using Telvonex.EventExplorer.Dashboard.Services;
using Telvonex.EventExplorer.Dashboard.ViewModels.Time;
using Telvonex.EventExplorer.Properties;
using Telvonex.OptimizerCommon.Util.Data;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Newtonsoft.Json;
using VideoOS.Platform;
using Telvonex.OptimizerCommon.Tracking;

namespace Telvonex.EventExplorer.Dashboard.ViewModels.Charts
{
    internal class ChartViewModel : ObservableObject, IDisposable
    {
        private readonly IDataTransformationService dataService;
        private readonly IDashboardExportService exportService;
        private readonly IEnumerable<ChartComponentViewModel> componentVMs;

        /// <summary>
        /// Starts true so the chart shows as loading until the first Complete event has been
        /// handled.
        /// </summary>
        private bool isLoading = true;
        private TimeInfoViewModel customTimeInfoVM;
        /// <summary>
        /// Set by NewData and never cleared here; it gates UpdateDataAsync.
        /// </summary>
        private bool gotData;
        /// <summary>
        /// MinValue makes the first elapsed-time check exceed minUpdateFrequency.
        /// </summary>
        private DateTime lastUpdateTime = DateTime.MinValue;
        private TimeSpan minUpdateFrequency = TimeSpan.FromSeconds(60);
        /// <summary>
        /// Set by NewData and cleared when a refresh starts or a Complete event is handled.
        /// </summary>
        private bool isDirty;
        private string noDataMessage;
        private ChartComponentViewModel csvExportComponentVM;

        /// <summary>
        /// Stays Empty until UpdateGlobalTimeInfo runs, unless the chart's own range is Absolute
        /// and is fixed during construction.
        /// </summary>
        public TimeInfo TimeInfo { get; private set; } = TimeInfo.Empty;

        public ChartViewModel(Chart chart, IDataTransformationService dataService, ChartComponentViewModel primaryComponentVM, ChartComponentViewModel secondaryComponentVM = null, ChartComponentViewModel csvExportComponentVM = null)
        {
            Chart = chart;

            // The array is built once with nulls dropped, in the order primary, secondary, their
            // tooltip components, then CSV export. Components are refreshed in this order. A view
            // model passed in more than one role is refreshed once per role.
            componentVMs = (new ChartComponentViewModel[] { primaryComponentVM, secondaryComponentVM, primaryComponentVM?.TooltipComponent, secondaryComponentVM?.TooltipComponent, csvExportComponentVM }).Where(c => c != null);
            PrimaryComponentVM = primaryComponentVM;
            SecondaryComponentVM = secondaryComponentVM;
            ToolbarVM = new ToolbarViewModel(chart);
            ToolbarVM.IsMaximizedChanged += ToolbarVM_IsMaximizedChanged;
            ToolbarVM.IsExportingChanged  += ToolbarVM_IsExportingChanged;
            ToolbarVM.ExportToCsvCommand = new AsyncRelayCommand(ExportToCsvAsync);

            // A chart without a time range description gets a default one, whose Kind selects
            // customTimeInfoVM.
            InitializeCustomTimeInfo(Chart.TimeRangeDescription ?? new Templates.TimeRangeDescription());

            // Copies the chart's own sources; UpdateGlobalDataSources replaces this list only when
            // the chart has none.
            DataSources = Chart.DataSources?.ToList() ?? new List<IDataSource>();
            exportService = new DashboardExportService();
            // Uses the first component whose placement includes the CsvExport flag, and falls back
            // to the primary component.
            this.csvExportComponentVM = componentVMs.FirstOrDefault(c => c.ChartPlacement.HasFlag(ChartPlacement.CsvExport)) ?? PrimaryComponentVM;
            this.dataService = dataService;
            this.dataService.Complete += DataService_Complete;
            this.dataService.NewData += DataService_NewData;
            this.dataService.LiveDataError += DataService_LiveDataError;
        }

        public event EventHandler IsMaximizedChanged;

        public Guid DataProviderId => dataService.DataProviderId;
        public Guid ChartDescriptionId => Chart.ChartDescriptionId;
        public ChartComponentViewModel PrimaryComponentVM { get; }
        public ChartComponentViewModel SecondaryComponentVM { get; }
        public ToolbarViewModel ToolbarVM { get; private set; }
        public bool IsLoading
        {
            get => isLoading;
            set
            {
                // The value is mirrored to the toolbar so its controls follow the loading state.
                SetProperty(ref isLoading, value);
                ToolbarVM.IsLoading = value;
            }
        }

        public bool IsExportingImage => ToolbarVM.IsExportingImage;
        public bool IsMaximized => ToolbarVM.IsMaximized;
        /// <summary>
        /// Stays false until the first Complete has been handled, so no "no data" state appears
        /// while loading. After that it is true when the primary component is empty, or when the
        /// historical or offline checks below fail.
        /// </summary>
        public bool DataNotAvailable => Initialized ? EmptyData || HistoricalDataNotAvailable || OfflineDataNotAvailable : false;
        public bool EmptyData => PrimaryComponentVM.EmptyData;

        public string NoDataMessage
        {
            get => noDataMessage;
            set => SetProperty(ref noDataMessage, value);
        }

        public string Title => Chart.Title;
        public string SubTitle => Chart.Subtitle;
        public ChartSize Size => Chart.Size;
        public Visibility LegendVisibility => DataNotAvailable ? Visibility.Collapsed : PrimaryComponentVM.LegendVisibility;
        public bool SupportsLive => dataService.DataProviderCapabilities.HasFlag(DataProviderCapabilities.Live);
        public IList<IDataSource> DataSources { get; private set; }

        protected Chart Chart { get; }
        protected bool Initialized { get; set; } = false;
        /// <summary>
        /// True for a range that does not include the present time when the provider lacks the
        /// HistoricalData capability.
        /// </summary>
        protected bool HistoricalDataNotAvailable => !TimeInfo.IncludesNow && !dataService.DataProviderCapabilities.HasFlag(DataProviderCapabilities.HistoricalData);
        protected bool OfflineDataNotAvailable => EnvironmentManager.Instance.SmartClientInOfflineMode && !dataService.DataProviderCapabilities.HasFlag(DataProviderCapabilities.OfflineMode);

        /// <summary>
        /// Charts without their own range (None) follow the dashboard range; relative kinds are
        /// regenerated so they move with the current time; Absolute keeps the fixed range set at
        /// construction.
        /// </summary>
        public virtual void UpdateGlobalTimeInfo(TimeInfo globalTimeInfo)
        {
            if (customTimeInfoVM.Kind == Data.TimeRangeKind.None)
            {
                TimeInfo = globalTimeInfo;
            }
            else if (customTimeInfoVM.Kind != Data.TimeRangeKind.Absolute)
            {
                TimeInfo = customTimeInfoVM.GenerateTimeInfo();
            }

            // The toolbar receives the resulting range even for Absolute charts, whose TimeInfo is
            // not changed.
            ToolbarVM.UpdateTimeInfo(TimeInfo);
        }

        public void UpdateGlobalDataSources(IList<IDataSource> globalDataSources)
        {
            // Null and empty are treated alike, so a chart without its own sources follows the
            // dashboard. A null global list becomes an empty list.
            if (Chart.DataSources?.Any() != true)
            {
                DataSources = globalDataSources ?? new List<IDataSource>();
            }
        }

        [Localizable(false)]
        public async Task ExportToCsvAsync()
        {                    
            // Rows come from the CSV component, using the chart's current range and sources, so
            // the export matches what that component displays.
            IEnumerable<DataRow> rows = await csvExportComponentVM.GetRowsAsync(TimeInfo, DataSources);
            IReadOnlyList<TransformedColumn> displayColumns = csvExportComponentVM.DisplayColumns;
            string chartTitle = Chart.Title;
            exportService.ExportAsCsv(rows, displayColumns, chartTitle, TimeInfo);
            // The tracked metric is the total duration of the time ranges in hours.
            Tracker.Instance.TrackEvent("Chart Exported to CSV", new Dictionary<string, string>() { { "Chart", chartTitle }, { "ChartTemplateId", Chart.ChartTemplateId.ToString() } }, new Dictionary<string, double>() { { "TimeRangeHours", TimeInfo.TimeRanges.Duration.TotalHours } });
        }

        public async Task UpdateDataAsync()
        {
            if (!gotData)
            {
                return;
            }

            // Example: not dirty and last refresh 45 s ago gives no refresh; 61 s ago exceeds the
            // 60 s minimum and refreshes.
            TimeSpan timeSinceLastUpdate = DateTime.UtcNow - lastUpdateTime;
            if (isDirty || timeSinceLastUpdate > minUpdateFrequency)
            {
                // The flag is cleared and the timestamp taken before the awaits, so NewData
                // arriving during the refresh sets isDirty again and the next call refreshes.
                isDirty = false;
                lastUpdateTime = DateTime.UtcNow;

                foreach (ChartComponentViewModel componentVM in componentVMs)
                {
                    await componentVM.UpdateTransformedDataAsync(TimeInfo, DataSources);
                }

                // Raised only after every component has updated, because EmptyData depends on the
                // primary component's series.
                OnPropertyChanged(nameof(DataNotAvailable));
                ToolbarVM.UpdateDataNotAvailable(DataNotAvailable);
                PrimaryComponentVM.BuildLegend();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                dataService.Complete -= DataService_Complete;
                ToolbarVM?.Dispose();
            }
        }

        private void InitializeCustomTimeInfo(Templates.TimeRangeDescription timeRangeDescription)
        {
            // Picks the predefined chart time option whose Kind matches the description.
            customTimeInfoVM = TimeInfoViewModel.ChartOptions.FirstOrDefault(vm => vm.Kind == timeRangeDescription.KindDescription.Kind);

            // An Absolute range is fixed here from the stored From and To values and is never
            // regenerated by UpdateGlobalTimeInfo.
            if (timeRangeDescription.KindDescription.Kind == Data.TimeRangeKind.Absolute)
            {
                TimeInfo = new TimeInfo(new TimeRangeCollection(new TimeRange(timeRangeDescription.AbsoluteFrom.Value, timeRangeDescription.AbsoluteTo.Value)), false);
            }
        }

        /// <summary>
        /// Handles the end of a data load. On an error flag it shows the error message and skips
        /// the refresh. Otherwise it first sets the no-data text, so an empty result shows it, and
        /// then refreshes every component. A transform exception shows the error message and is
        /// tracked. The finally block runs in every case.
        /// </summary>
        private async Task HandleCompleteDataAsync(CompleteEventArgs e)
        {
            try
            {
                // Everything received so far is covered by this refresh, so the next
                // UpdateDataAsync need not repeat it.
                isDirty = false;

                if (e.IsError)
                {
                    InvokeNoDataMessage(Resources.DashboardChartError);
                    return;
                }
                InvokeNoDataMessage(Resources.DashboardChartNoData);

                foreach (ChartComponentViewModel componentVM in componentVMs)
                {
                    await componentVM.UpdateTransformedDataAsync(TimeInfo, DataSources);
                }

                PrimaryComponentVM.BuildLegend();
            }
            catch (Exception ex)
            {
                InvokeNoDataMessage(Resources.DashboardChartError);
                TrackChartError("Dashboard Chart Data Transform Failed", Chart, ex);
            }
            finally
            {
                // The properties change on the UI thread because this can continue on a background
                // thread. Setting Initialized before notifying lets DataNotAvailable report real
                // values.
                Application.Current.Dispatcher.Invoke(new Action(() => 
                {
                    Initialized = true;
                    OnPropertyChanged(nameof(DataNotAvailable));
                    ToolbarVM.UpdateDataNotAvailable(DataNotAvailable);
                    IsLoading = false;
                }));
            }
        }

        private void InvokeNoDataMessage(string message)
        {
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                NoDataMessage = message;
            }));
        }

        [Localizable(false)]
        private void TrackChartError(string title, Chart chart, Exception ex)
        {
            // Only a component whose placement is exactly Primary is reported; the type and filter
            // count are null when there is none.
            FilteredChartComponent primaryComponent = chart.FilteredComponents?.FirstOrDefault(c => c.Component.Placement == ChartPlacement.Primary);

            var props = new Dictionary<string, string>()
            {
                { "Title", chart.Title },
                { "Description", chart.Subtitle },
                { "ChartTemplateId", chart.ChartTemplateId.ToString() },
                { "ChartId", chart.ChartDescriptionId.ToString() },
                { "DataProviderId", chart.DataProviderId.ToString() },
                { "DataSourceCount", chart.DataSources.Count().ToString() },
                { "TimeRangeKind", chart.TimeRangeDescription.KindDescription.Kind.ToString() },
                { "PrimaryComponentType", primaryComponent?.Component?.GetType()?.Name },
                { "PrimaryComponentFilterCount", primaryComponent?.Filters?.Count().ToString() }
            };
            // Properties are sent as one compact JSON string alongside the exception.
            string json = JsonConvert.SerializeObject(props, Formatting.None);
            Tracker.Instance.TrackError(title, ex, json);
        }

        private void DataService_Complete(object sender, CompleteEventArgs e)
        {
            // The handler does not await; the task is handed to Track with a label.
            HandleCompleteDataAsync(e).Track(Tracker.Instance, "Handle complete data event");
        }

        private void DataService_NewData(object sender, NewDataEventArgs e)
        {
            // Only flags are set here; the refresh itself happens on the next UpdateDataAsync
            // call.
            gotData = true;
            isDirty = true;

            if (e.IsLive)
            {
                // Receiving live data clears any earlier live error.
                ToolbarVM.HasLiveError = false;
            }
        }

        private void DataService_LiveDataError(object sender, DataErrorEventArgs e)
        {
            ToolbarVM.HasLiveError = true;
        }

        private void ToolbarVM_IsMaximizedChanged(object sender, EventArgs e)
        {
            OnPropertyChanged(nameof(IsMaximized));
            // Relays the toolbar change to listeners of this chart, with this view model as
            // sender.
            IsMaximizedChanged?.Invoke(this, e);
        }

        private void ToolbarVM_IsExportingChanged(object sender, EventArgs e)
        {
            OnPropertyChanged(nameof(IsExportingImage));
        }
    }
}
