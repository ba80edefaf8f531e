/*
 * Runs the dashboard screen. It connects the camera, time and dashboard selectors, rebuilds the
 * chart collection whenever a selection changes, and fetches each data provider source's data with
 * cancellation while charts redraw periodically. The constructor creates the child view models and
 * subscribes to their change events, then starts InitAsync. InitAsync and the later change events
 * both go through UpdateGlobalSelections and RefreshData. StartFetchAsync cancels and awaits the
 * previous fetch through the shared cts and runningSearch fields before starting a new one. Chart
 * and dashboard editing open a side panel, reached by commands or by messenger messages, and a
 * one-shot Completed handler closes it.
 */
using Telvonex.ApplicationTracking;
using Telvonex.EventExplorer.Dashboard.Data;
using Telvonex.EventExplorer.Dashboard.Data.Charts;
using Telvonex.EventExplorer.Dashboard.DataProviders;
using Telvonex.EventExplorer.Dashboard.DataSources;
using Telvonex.EventExplorer.Dashboard.DataSources.Camera;
using Telvonex.EventExplorer.Dashboard.Messages;
using Telvonex.EventExplorer.Dashboard.Services;
using Telvonex.EventExplorer.Dashboard.ViewModels.Customize;
using Telvonex.EventExplorer.Dashboard.ViewModels.Customize.Charts;
using Telvonex.EventExplorer.Dashboard.ViewModels.Customize.Dashboards;
using Telvonex.EventExplorer.Dashboard.ViewModels.Time;
using Telvonex.EventExplorer.Properties;
using Telvonex.OptimizerCommon.UI.Elements;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using VideoOS.Platform;
using Telvonex.OptimizerCommon.Tracking;

namespace Telvonex.EventExplorer.Dashboard.ViewModels
{
    internal class MainViewModel : ObservableObject, IDisposable
    {
        /// <summary>
        /// The next auto-update delay is this many times the last refresh duration, but never below
        /// the minimum interval. For example, an 800 ms refresh gives 8 s. A 100 ms refresh while
        /// live gives max(1 s, 5 s) = 5 s.
        /// </summary>
        private const int UpdateIntervalMultiplier = 10;

        /// <summary>
        /// This is the minimum delay between chart redraws while a fetch is still loading. The live
        /// value below applies once loading has finished in live mode.
        /// </summary>
        private readonly TimeSpan updateIntervalLoading = TimeSpan.FromSeconds(2);
        private readonly TimeSpan updateIntervalLive = TimeSpan.FromSeconds(5);

        /// <summary>
        /// The cancellation token source is shared by the fetch tasks, the auto-update loop and
        /// Dispose, so one Cancel stops all of them. StartFetchAsync replaces it on every fetch.
        /// </summary>
        private CancellationTokenSource cts = new CancellationTokenSource();
        /// <summary>
        /// This is the combined task of the current fetch. AbortFetchAsync awaits it so that a new
        /// fetch only proceeds once the previous one has ended.
        /// </summary>
        private Task runningSearch;
        /// <summary>
        /// Counts StartFetchAsync calls in progress, changed only through Interlocked, so that at
        /// most two run at once.
        /// </summary>
        private int fetchTaskCount;

        private CameraSelectionViewModel cameraSelectionVM;
        private DataProviderViewModel dataProviderVM;
        private DashboardSelectionViewModel dashboardVM;
        private ChartCollectionViewModel chartCollectionVM;
        private TimeSelectionViewModel timeSelectionVM;
        private SidePanelViewModel sidePanelVM;
        private bool isLoading;
        private readonly IDashboardCustomizationService customizationService = new DashboardCustomizationService();
        /// <summary>
        /// Starts true so that selection and dashboard change events raised before InitAsync
        /// finishes are ignored instead of triggering a refresh.
        /// </summary>
        private bool isInitializing = true;
        private bool showSidePanel;
        private bool canEditDashboard;
        private bool canAddChart;
        private SharedDashboardListViewModel sharedDashboardsVM;

        public DashboardWelcomeScreenVM WelcomeScreenVM { get; } = new DashboardWelcomeScreenVM();

        /// <summary>
        /// The saved arguments restore the previous camera view, time range, live state and
        /// dashboard. Every event is subscribed before InitAsync starts, and the admin flag is only
        /// passed on to the dashboard selector.
        /// </summary>
        public MainViewModel(Guid savedCameraViewId, TimeInfoViewModel savedTimeInfo, Guid savedDashboardId, bool savedIsLive, DateTime? savedAbsoluteTimeRangeFromUtc, DateTime? savedAbsoluteTimeRangeToUtc)
        {
            bool isAdmin = new Telvonex.OptimizerCommon.Administration.UserConfigurationService(EnvironmentManager.Instance.MasterSite.ServerId).IsAdmin();

            ShowWelcomeCommand = new RelayCommand(ShowWelcome);

            DataProviderVM = new DataProviderViewModel();

            CameraSelectionVM = new CameraSelectionViewModel(savedCameraViewId);
            CameraSelectionVM.SelectionChanged += OnSelectionChanged;

            TimeSelectionVM = new TimeSelectionViewModel(savedTimeInfo, savedIsLive, savedAbsoluteTimeRangeFromUtc, savedAbsoluteTimeRangeToUtc);
            TimeSelectionVM.SelectionChanged += OnSelectionChanged;

            DashboardSelectionVM = new DashboardSelectionViewModel(savedDashboardId, isAdmin);
            DashboardSelectionVM.DashboardChanged += DashboardVM_DashboardChanged;
            DashboardSelectionVM.OpenAddDashboard += (object o, EventArgs e) => ShowEditDashboardPanel();
            DashboardSelectionVM.OpenSharedDashboards += DashboardSelectionVM_OpenSharedDashboards;

            SharedDashboardsVM = new SharedDashboardListViewModel();

            // The messenger holds these registrations weakly. Dispose removes them with
            // UnregisterAll.
            WeakReferenceMessenger.Default.Register<EditChartMessage>(this, EditChart);
            WeakReferenceMessenger.Default.Register<CloneChartMessage>(this, CloneChart);
            WeakReferenceMessenger.Default.Register<DeleteChartMessage>(this, DeleteChart);

            // InitAsync is not awaited, so the constructor returns at once. Exceptions it rethrows
            // are reported through Track.
            InitAsync().Track(Tracker.Instance, "Init camera views and data");
        }


        public DashboardSelectionViewModel DashboardSelectionVM
        {
            get => dashboardVM;
            set => SetProperty(ref dashboardVM, value);
        }

        public SharedDashboardListViewModel SharedDashboardsVM
        {
            get => sharedDashboardsVM;
            set => SetProperty(ref sharedDashboardsVM, value);
        }

        public ChartCollectionViewModel ChartCollectionVM
        {
            get => chartCollectionVM;
            set => SetProperty(ref chartCollectionVM, value);
        }

        public TimeSelectionViewModel TimeSelectionVM
        {
            get => timeSelectionVM;
            set => SetProperty(ref timeSelectionVM, value);
        }

        public CameraSelectionViewModel CameraSelectionVM
        {
            get => cameraSelectionVM;
            set => SetProperty(ref cameraSelectionVM, value);
        }

        public DataProviderViewModel DataProviderVM
        {
            get => dataProviderVM;
            set => SetProperty(ref dataProviderVM, value);
        }

        public SidePanelViewModel SidePanelVM
        {
            get => sidePanelVM;
            set => SetProperty(ref sidePanelVM, value);
        }


        public bool IsInitalizing
        {
            get => isInitializing;
            set
            {
                // Dashboard selection is disabled while initializing. It is toggled only when the
                // value actually changes.
                if (SetProperty(ref isInitializing, value))
                    dashboardVM.IsEnabled = !isInitializing;
            }
        }
        public bool IsLoading
        {
            get => isLoading;
            set => SetProperty(ref isLoading, value);
        }
        public bool ShowSidePanel
        {
            get => showSidePanel;
            set => SetProperty(ref showSidePanel, value);
        }
        public bool CanEditDashboard
        {
            get => canEditDashboard;
            set => SetProperty(ref canEditDashboard, value);
        }

        public bool CanAddChart
        {
            get => canAddChart;
            set => SetProperty(ref canAddChart, value);
        }

        public ICommand ShowAddChartPanelCommand
        {
            // Each read of this property builds a new RelayCommand that opens the panel for a new,
            // non-cloned chart.
            get => new RelayCommand(() => ShowAddChartPanel(clone: false));
        }

        public ICommand ShowEditDashboardPanelCommand
        {
            get => new RelayCommand(() =>
            {
                // The selected dashboard is read when the command runs, not when it is created.
                // With no selection the command only logs an error.
                Guid? id = DashboardSelectionVM.SelectedDashboard?.Id;

                if (id == null)
                {
                    LoggerRegistryConfig.Log.Error("Could not edit dashboard since no dashboard is selected");
                    return;
                }

                ShowEditDashboardPanel(id);
            });
        }

        public ICommand ShowWelcomeCommand { get; }

        #region IDisposable Support
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Cancelling here makes the running fetch and the auto-update loop end with
        /// OperationCanceledException. An ObjectDisposedException from an already disposed source
        /// is ignored, and the field is nulled so AbortFetchAsync skips cancelling.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                if(cts != null)
                {
                    try
                    {
                        cts.Cancel();
                        cts.Dispose();
                    }
                    catch(ObjectDisposedException) { }

                    cts = null;
                }

                WeakReferenceMessenger.Default.UnregisterAll(this);
                DataProviderVM?.Dispose();
                ChartCollectionVM?.Dispose();
            }
        }
        #endregion

        [Localizable(false)]
        private async Task InitAsync()
        {
            try
            {
                UpdateGlobalSelections();
                await CameraSelectionVM.InitAsync();
                RefreshData();
            }
            catch (Exception e)
            {
                new InfoDisplay(string.Format(Resources.DashboardLoadCameraViewError, Resources.DashboardTabTitle, e.Message)).ShowAsNotification("InitCameraViewsAsync");

                if (e is Telvonex.EventExplorer.Dashboard.ViewModels.CameraViews.CameraViewLoadException)
                {
                    LoggerRegistryConfig.Log.Error("Dashboard: Error when loading camera views " + e.Message);
                }
                else
                {
                    throw;
                }
            }
            finally
            {
                // Runs in finally, so change events take effect and the dashboard selector is
                // re-enabled even when loading fails.
                IsInitalizing = false;
            }
        }

        /// <summary>
        /// A new dashboard can bring different charts, so the camera views are updated before the
        /// data refresh, unlike a plain selection change.
        /// </summary>
        private void DashboardVM_DashboardChanged(object sender, EventArgs e)
        {
            if (!IsInitalizing)
            {
                UpdateGlobalSelections();
                CameraSelectionVM.UpdateCameraViews();
                RefreshData();
            }
        }

        private void OnSelectionChanged(object sender, EventArgs e)
        {
            if (!IsInitalizing)
            {
                UpdateGlobalSelections();
                RefreshData();
            }
        }

        private void RefreshData()
        {
            // Both flags follow IsEditable of the selected dashboard and fall back to false when
            // no dashboard is selected.
            CanEditDashboard = dashboardVM.SelectedDashboard?.IsEditable ?? false;
            CanAddChart = dashboardVM.SelectedDashboard?.IsEditable ?? false;

            // Each data provider id used by the dashboard's charts is passed on only once.
            var dashboardDataProviders = DashboardSelectionVM.Charts.Select(c => c.DataProviderId).Distinct();
            DataProviderVM.RefreshDataProviders(dashboardDataProviders);

            // The old chart collection is disposed before it is replaced. StartFetchAsync then
            // fills the new one and is not awaited here.
            ChartCollectionVM?.Dispose();
            ChartCollectionVM = new ChartCollectionViewModel(DataProviderVM.ActiveDataProviderSources, DashboardSelectionVM.Charts);

            StartFetchAsync().Track(Tracker.Instance, "Start fetching data");
        }

        /// <summary>
        /// Cancels the current token, then waits for the previous fetch to finish. Any exception
        /// from that fetch, including cancellation, is swallowed so it does not reach the new
        /// fetch.
        /// </summary>
        private async Task AbortFetchAsync()
        {
            cts?.Cancel();
            if (runningSearch != null)
            {
                try
                {
                    await runningSearch;
                }
                catch { }
            }
        }

        [Localizable(false)]
        private async Task StartFetchAsync()
        {
            // A first call raises the count to 1 and proceeds. A second call during it gets 2,
            // proceeds and cancels the first. A third call while both run gets 3, undoes its
            // increment and returns without fetching.
            if (Interlocked.Increment(ref fetchTaskCount) > 2)
            {
                Interlocked.Decrement(ref fetchTaskCount);
                return;
            }

            try
            {
                await AbortFetchAsync();
            }
            catch(ObjectDisposedException)
            {
                // If the token source has already been disposed, this fetch is abandoned.
                return;
            }

            IsLoading = true;
            TimeSelectionVM.UpdateTimeRangeLabel();

            // The global time range and the cameras of the selected view apply to charts that do
            // not specify their own.
            TimeInfo globalTimeInfo = TimeSelectionVM.GenerateSelectedTimeInfo();
            List<IDataSource> globalDataSources = CameraSelectionVM.SelectedCameraView.Cameras.Select(c => new CameraDataSource(c)).ToList<IDataSource>();

            ChartCollectionVM.UpdateTimeInfo(globalTimeInfo);
            ChartCollectionVM.UpdateGlobalDataSources(globalDataSources);
            ChartCollectionVM.SetLoadingStatus();

            // Charts are grouped by their data provider source, and each chart's data sources,
            // paired with its time info, are merged into one scope per source. Each source then
            // fetches once for all of its charts. Every active source is looked up in this
            // dictionary below.
            var dpsDataScopes = ChartCollectionVM.ChartVMs.GroupBy(c => DataProviderVM.FindDataProviderSource(c.DataProviderId))
                .ToDictionary(g => g.Key, g => DataScope.Merge(g.Select(
                    c => new DataScope(
                        c.DataSources.Select(ds => new DataScopeItem(ds, c.TimeInfo)))
                )));

            // A fresh token source is created after the abort. Its token goes to both the fetch
            // tasks and the auto-update loop.
            cts = new CancellationTokenSource();
            runningSearch = Task.WhenAll(DataProviderVM.ActiveDataProviderSources.Select(dps => StartFetchAsync(dps, dpsDataScopes[dps], cts.Token)));

            try
            {
                LoggerRegistryConfig.Log.Debug($"Dashboard data fetch started");

                var stopwatch = Stopwatch.StartNew();
                // The auto-update loop is started without awaiting it, so charts redraw while data
                // is still arriving.
                StartAutoUpdateChartsAsync(cts.Token).Track(Tracker.Instance, "Update charts on load");

                await runningSearch;

                // Elapsed time is formatted as minutes:seconds.
                LoggerRegistryConfig.Log.Info($"Dashboard data fetch completed ({stopwatch.Elapsed:mm\\:ss})");

                TrackDataComplete(globalTimeInfo, stopwatch.Elapsed);
            }
            catch (OperationCanceledException)
            {
                LoggerRegistryConfig.Log.Debug($"Dashboard data fetch aborted");
            }
            finally
            {
                // The count is released and the loading flag cleared whether the fetch completed,
                // was cancelled or failed.
                Interlocked.Decrement(ref fetchTaskCount);
                IsLoading = false;
            }
        }

        /// <summary>
        /// The loop keeps going while data is loading, or while live mode is on after loading. It
        /// stops once loading is done and live is off, or when the token is cancelled, in which
        /// case Task.Delay throws. The first wait is the loading interval (2 s), and the minimum
        /// for the next one is chosen from IsLoading at the top of each pass.
        /// </summary>
        private async Task StartAutoUpdateChartsAsync(CancellationToken ct)
        {
            TimeSpan autoUpdateInterval = updateIntervalLoading;
            while (!ct.IsCancellationRequested)
            {
                var autoUpdateMinInterval = IsLoading ? updateIntervalLoading : updateIntervalLive;
                if (!IsLoading && !TimeSelectionVM.IsLive)
                    break;

                await Task.Delay(autoUpdateInterval, ct);

                Stopwatch refreshStopwatch = Stopwatch.StartNew();
                await UpdateChartsAsync();
                refreshStopwatch.Stop();

                autoUpdateInterval = TimeSpan.FromTicks(Math.Max(refreshStopwatch.Elapsed.Ticks * UpdateIntervalMultiplier, autoUpdateMinInterval.Ticks));
            }
        }

        private async Task UpdateChartsAsync()
        {
            // In live mode the time info is regenerated before each redraw, so chart windows move
            // forward with the current time.
            if (TimeSelectionVM.IsLive)
            {
                TimeSelectionVM.UpdateTimeRangeLabel();
                ChartCollectionVM.UpdateTimeInfo(TimeSelectionVM.GenerateSelectedTimeInfo());
            }

            await ChartCollectionVM.UpdateAsync();
        }

        private async Task StartFetchAsync(IDataProviderSource dataProviderSource, IDataScope dataScope, CancellationToken ct)
        {
            // The live option is chosen per fetch from the live state at the time the fetch
            // starts.
            var mode = TimeSelectionVM.IsLive ? DataProviderOptions.Live : DataProviderOptions.None;
            // Each provider's data is cleared before fetching, so results from an earlier scope do
            // not mix with the new ones.
            dataProviderSource.DataProviders.ToList().ForEach(dp => dp.ResetData());
            await dataProviderSource.DataProviderControl.FetchAsync(dataScope, mode, ct);
        }

        private void ShowWelcome()
        {
            WelcomeScreenVM.Show = true;
        }

        [Localizable(false)]
        private void TrackDataComplete(TimeInfo globalTimeInfo, TimeSpan loadTime) =>
            Tracker.Instance.TrackEvent("Dashboard Data Complete", new Dictionary<string, string>()
            {
                { "Dashboard", DashboardSelectionVM.SelectedDashboard?.Name },
                { "DashboardId", DashboardSelectionVM.SelectedDashboard?.Id.ToString() },
                { "TimeRange", TimeSelectionVM.SelectedTimeInfoVM.Name },
                { "IsLive", TimeSelectionVM.IsLive.ToString() },
                { "IsShared", DashboardSelectionVM.SelectedDashboard?.IsShared.ToString() },
                { "IsEditable", DashboardSelectionVM.SelectedDashboard?.IsEditable.ToString() },
                { "TemplateIds", JsonConvert.SerializeObject(DashboardSelectionVM.SelectedDashboard?.Charts?.GroupBy(c => c.ChartTemplateId).Select(g => g.Key)?? new List<Guid>()) }
            }, new Dictionary<string, double>
            {
                { "ChartCount", ChartCollectionVM.ChartVMs.Count },
                { "LoadTimeSec", loadTime.TotalSeconds },
                { "TimeRangeHours", Math.Round(globalTimeInfo.TimeRanges.Duration.TotalHours) },
                { "CameraCount", CameraSelectionVM.SelectedCameraView?.CameraCount ?? 0 },
                { "MetadataCount", CameraSelectionVM.SelectedCameraView?.MetadataDeviceCount ?? 0 },
            });

        /// <summary>
        /// The chart description is removed and the repository reloaded. Failures are tracked
        /// instead of thrown, since this runs as a messenger handler.
        /// </summary>
        private void DeleteChart(object recipient, DeleteChartMessage message)
        {
            try
            {
                customizationService.RemoveChart(message.ChartDescriptionId);
                DashboardRepository.Instance.Refresh();
                Tracker.Instance.TrackEvent("Dashboard Chart Deleted");
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex);
            }
        }

        private void EditChart(object recipient, EditChartMessage message)
        {
            try
            {
                ShowAddChartPanel(message.ChartDescriptionId, clone: false);
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex);
            }
        }

        private void CloneChart(object recipient, CloneChartMessage message)
        {
            try
            {
                ShowAddChartPanel(message.ChartDescriptionId, clone: true);
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex);
            }
        }

        /// <summary>
        /// A null chartDescriptionId adds a new chart. With an id, the panel edits that chart, or
        /// copies it when clone is true.
        /// </summary>
        private void ShowAddChartPanel(Guid? chartDescriptionId = null, bool clone = false)
        {
            try
            {
                Guid? dashboardId = DashboardSelectionVM.SelectedDashboard?.Id;
                if (dashboardId == null)
                {
                    LoggerRegistryConfig.Log.Error($"Could not show add chart panel since no dashboard is selected");
                    return;
                }

                // The chart being edited stays marked while the panel is open and is unmarked when
                // the panel completes. The repository is reloaded only when the result was
                // applied.
                ChartCollectionVM.SelectedChartDescriptionId = chartDescriptionId;

                OpenSidePanel(new ChartEditSidePanelViewModel(dashboardId.Value, chartDescriptionId, clone),
                    result =>
                    {
                        ChartCollectionVM.SelectedChartDescriptionId = null;
                        if (result.Applied)
                            DashboardRepository.Instance.Refresh();
                });
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex);
            }
        }

        /// <summary>
        /// A null id creates a new dashboard. A DashboardSidePanelResult reloads the dashboard list
        /// and selects the resulting dashboard.
        /// </summary>
        private void ShowEditDashboardPanel(Guid? existingDashboardDescriptionId = null)
        {
            try
            {
                OpenSidePanel(new DashboardEditSidePanelViewModel(existingDashboardDescriptionId),
                    result =>
                    {
                        if (result is DashboardSidePanelResult dashboardResult)
                            DashboardSelectionVM.RefreshAndSelect(dashboardResult.DashboardId);
                    });
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex);
            }
        }

        /// <summary>
        /// The handler removes itself on the first Completed event, so the panel closes and
        /// onCompleted runs once per panel. Opening another panel replaces SidePanelVM without
        /// completing the previous one.
        /// </summary>
        private void OpenSidePanel(SidePanelViewModel vm, Action<SidePanelResult> onCompleted = null)
        {
            SidePanelVM = vm;

            EventHandler<SidePanelResult> handler = null;
            handler = (o, result) =>
            {
                vm.Completed -= handler;
                ShowSidePanel = false;
                onCompleted?.Invoke(result);
            };

            vm.Completed += handler;
            ShowSidePanel = true;
        }

        private void UpdateGlobalSelections()
        {
            // Set camera selection enabled if any chart has no (ie not specified) datasources
            CameraSelectionVM.IsEnabled = DashboardSelectionVM.Charts.Any(c => c.DataSources.Count == 0);

            // Set time range selection enabled if any chart has no (ie not specified) time range
            TimeSelectionVM.IsTimeRangeSelectionEnabled = DashboardSelectionVM.Charts.Any(c => c.TimeRangeDescription.KindDescription.Kind == TimeRangeKind.None);

            // Set live toggle button enabled if any chart is live-compatible
            TimeSelectionVM.IsLiveToggleEnabled = DashboardSelectionVM.Charts.Any(c => IsChartLiveCompatible(c));
        }

        /// <summary>
        /// A chart that sets its own time range is checked against the predefined time info of that
        /// kind. A chart without one follows the live compatibility of the global time selection.
        /// </summary>
        private bool IsChartLiveCompatible(Chart chart)
        {
            if (!chart.SupportsLiveMode)
                return false;

            if (chart.TimeRangeDescription.KindDescription.Kind == TimeRangeKind.None)
                return TimeSelectionVM.SelectedTimeInfoVM.IsLiveCompatible;

            return TimeInfoViewModel.All.FirstOrDefault(t => t.Kind == chart.TimeRangeDescription.KindDescription.Kind).IsLiveCompatible;
        }

        private void DashboardSelectionVM_OpenSharedDashboards(object sender, EventArgs e)
        {
            SharedDashboardsVM.OpenDialog();
        }
    }
}
