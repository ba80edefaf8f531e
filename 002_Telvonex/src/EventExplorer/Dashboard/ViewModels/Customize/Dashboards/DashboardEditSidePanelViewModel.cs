/*
 * Drives the dashboard side panel for editing an existing dashboard or creating a new one. A new
 * dashboard is started either empty or as a copy of a default, personal or shared dashboard. For a
 * new dashboard the pages run from a choice page to a searchable clone selection page to the edit
 * page. For an existing one there is only the edit page. The edit page is filled through its Init
 * method before it is shown. OnApply saves whatever GetDashboardDescription returns and reports
 * the resulting dashboard id, which is null after a delete.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;

using Telvonex.EventExplorer.Dashboard.Services;
using Telvonex.EventExplorer.Dashboard.Templates;
using Telvonex.LoggerRegistryConfig;
using Telvonex.OptimizerCommon.Persistence;

using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Telvonex.OptimizerCommon.Tracking;

namespace Telvonex.EventExplorer.Dashboard.ViewModels.Customize.Dashboards
{
    internal class CloneSelectionPageViewModel : SidePanelPageViewModel
    {
        private readonly List<ClonableDashboardViewModel> allDefaultDashboardVMs;
        private readonly List<ClonableDashboardViewModel> allMyDashboardVMs;
        private readonly List<ClonableDashboardViewModel> allSharedDashboardVMs;
        /// <summary>
        /// Combined list across all three groups, used for selection so that only one dashboard in
        /// any group is selected at a time.
        /// </summary>
        private readonly IList<ClonableDashboardViewModel> allDashboards;
        private string searchString;
        public ObservableCollection<ClonableDashboardViewModel> DefaultDashboardVMs { get; } = new ObservableCollection<ClonableDashboardViewModel>();
        public ObservableCollection<ClonableDashboardViewModel> MyDashboardVMs { get; } = new ObservableCollection<ClonableDashboardViewModel>();
        public ObservableCollection<ClonableDashboardViewModel> SharedDashboardVMs { get; } = new ObservableCollection<ClonableDashboardViewModel>();

        public CloneSelectionPageViewModel()
        {
            this.allDefaultDashboardVMs = DashboardRepository.Instance.GetDefaultDashboards()
                .Select(d => new ClonableDashboardViewModel(d)).ToList();
            
            this.allMyDashboardVMs = DashboardRepository.Instance.GetMyDashboards()
                .Select(d => new ClonableDashboardViewModel(d)).ToList();

            this.allSharedDashboardVMs = DashboardRepository.Instance.GetSharedDashboards()
                .Select(d => new ClonableDashboardViewModel(d)).ToList();

            this.allDashboards = this.allDefaultDashboardVMs
                .Concat(this.allMyDashboardVMs)
                .Concat(this.allSharedDashboardVMs).ToList();

            this.SelectDashboardCommand = new RelayCommand<ClonableDashboardViewModel>(this.SelectDashboard);

            this.UpdateFilter();
        }

        public event EventHandler SelectedDashboardChanged;
        
        public override bool HasNextPageButton => true;
        
        public string SearchString
        {
            get { return this.searchString; }
            // Each change of the search text rebuilds all three visible lists.
            set { this.SetProperty(ref this.searchString, value); this.UpdateFilter(); }
        }

        /// <summary>
        /// Searches every dashboard, not only the visible ones, so a selection hidden by the filter
        /// still enables the Next button.
        /// </summary>
        public ClonableDashboardViewModel SelectedDashboard => this.allDashboards.FirstOrDefault(d => d.IsSelected);

        public ICommand SelectDashboardCommand { get; }
        
        protected override bool CanNextPage() => this.SelectedDashboard != null;

        private void SelectDashboard(ClonableDashboardViewModel dashboard)
        {
            try
            {
                foreach (var d in this.allDashboards)
                {
                    // Marks the passed dashboard and clears every other; a null argument clears
                    // them all.
                    d.IsSelected = dashboard == d;
                }

                this.OnPropertyChanged(nameof(this.SelectedDashboard));

                // The owning side panel listens to this to load the chosen dashboard into the edit
                // page at once.
                SelectedDashboardChanged?.Invoke(this, EventArgs.Empty);

                // CanNextPage depends on SelectedDashboard, so the Next button is re-queried after
                // every selection.
                this.NextPageCommand.NotifyCanExecuteChanged();
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex);
            }
        }

        private void UpdateFilter()
        {
            this.ApplyFilter(this.allDefaultDashboardVMs, this.DefaultDashboardVMs);
            this.ApplyFilter(this.allMyDashboardVMs, this.MyDashboardVMs);
            this.ApplyFilter(this.allSharedDashboardVMs, this.SharedDashboardVMs);
        }

        private void ApplyFilter(
            IEnumerable<ClonableDashboardViewModel> source,
            ObservableCollection<ClonableDashboardViewModel> target)
        {
            // Blank text shows everything; otherwise the match is a case-insensitive substring of
            // the name, so "ops" matches "DevOps Overview".
            var filteredItems = string.IsNullOrWhiteSpace(this.searchString)
                ? source
                : source.Where(d => d.Name.IndexOf(this.searchString, StringComparison.OrdinalIgnoreCase) >= 0);

            // The target is cleared and refilled in place, so bindings to the collection stay
            // valid.
            target.Clear();
            foreach (var item in filteredItems)
            {
                target.Add(item);
            }
        }
    }

    internal class DashboardSidePanelResult : SidePanelResult
    {
        public DashboardSidePanelResult(Guid? dashboardId)
            : base(applied: true, error: null)
        {
            this.DashboardId = dashboardId;
        }

        public Guid? DashboardId { get; }
    }

    internal class DashboardEditSidePanelViewModel : SidePanelViewModel
    {
        private DashboardEditPageViewModel editDashboardPage;
        private readonly IDashboardCustomizationService customizationService = new DashboardCustomizationService();

        public DashboardEditSidePanelViewModel(Guid? currentDashboardId = null)
        {
            this.editDashboardPage = new DashboardEditPageViewModel(this.customizationService);

            // No id means a new dashboard. The page order becomes choice page, clone selection,
            // edit page; "from empty" fills the edit page and jumps straight to it.
            if (currentDashboardId is null)
            {
                var cloneSelectionVm = new CloneSelectionPageViewModel();
                // The edit page is filled as soon as a dashboard is selected, before the user
                // presses Next.
                cloneSelectionVm.SelectedDashboardChanged += (o, e) => this.InitEditPageWithCloneDashboard(cloneSelectionVm.SelectedDashboard.Id);
                var newDashboardVm = new NewDashboardPageViewModel(
                    new RelayCommand(() =>
                    {
                        this.InitEditPageWithEmptyDashboard();
                        this.CurrentPageVM = this.editDashboardPage;
                    }), new RelayCommand(() =>
                    {
                        this.CurrentPageVM = cloneSelectionVm;
                    }));

                this.AddPage(newDashboardVm);
                this.AddPage(cloneSelectionVm);
            }
            else
            {
                this.InitEditPageWithExistingDashboard(currentDashboardId.Value);
            }

            // Added last in both cases, so for an existing dashboard it is the only page.
            this.AddPage(this.editDashboardPage);
        }

        protected override SidePanelResult OnApply()
        {
            try
            {
                var editedDashboardDescription = this.editDashboardPage.GetDashboardDescription();
                // Null here means the dashboard was deleted from the edit page, so nothing is
                // saved or tracked.
                if (editedDashboardDescription != null)
                {
                    this.customizationService.AddOrReplaceDashboard(editedDashboardDescription);

                    // Clones and empty dashboards are created with dashboardExists false, so both
                    // are tracked as "Dashboard Added".
                    Tracker.Instance.TrackEvent(this.editDashboardPage.DashboardExists ? "Dashboard Edited" : "Dashboard Added");                    
                }
                
                return new DashboardSidePanelResult(editedDashboardDescription?.Id);
            }
            catch (MilestoneItemStoreServiceException ex)
            {
                Log.Error("Error when saving dashboard to database." , ex);
                return new SidePanelResult(applied: false, error: ex);
            }
        }

        private void InitEditPageWithExistingDashboard(Guid existingDashboardId)
        {
            var dashboardDescription = this.customizationService.GetDashboardDescription(existingDashboardId);
            this.editDashboardPage.Init(dashboardDescription, dashboardExists: true);
        }

        private void InitEditPageWithEmptyDashboard()
        {
            // The empty name keeps CanApply false until the user types a name; the null layout
            // leaves the (empty) chart list in its given order.
            var dashboardDescription = new DashboardDescription(id: default, name: string.Empty, description: null, type: DashboardType.None, charts: new List<ChartDescription>(), layout: null);
            this.editDashboardPage.Init(dashboardDescription, dashboardExists: false);
        }

        private void InitEditPageWithCloneDashboard(Guid sourceDashboardId)
        {
            // Dashboards the customization service does not return are looked up by id among the
            // built-in default dashboards.
            var dashboardDescription = this.customizationService.GetDashboardDescription(sourceDashboardId)
                                       ?? new DefaultDashboards().GetDefaultDashboards(true).FirstOrDefault(d => d.Id == sourceDashboardId);

            // The edit page gets a new DashboardDescription built from the source, and
            // dashboardExists false marks the result as a new dashboard.
            this.editDashboardPage.Init(new DashboardDescription(dashboardDescription), dashboardExists: false);
        }
    }
}
