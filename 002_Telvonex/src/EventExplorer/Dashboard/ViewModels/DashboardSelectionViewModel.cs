/*
 * Keeps the list of dashboards visible to the user in step with DashboardRepository and tracks
 * which one is selected. Each repository DashboardsChanged or VisibilityChanged event rebuilds the
 * list and reselects. It prefers the pending id from RefreshAndSelect, then the current selection,
 * with fallbacks when that id is gone. A selection made outside a list rebuild persists the id
 * through a SavePropertyMessage, updates EmptyDashboard and raises DashboardChanged. The two menu
 * commands only raise events for listeners.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using Telvonex.EventExplorer.Dashboard.Data;
using Telvonex.EventExplorer.Dashboard.Data.Charts;
using Telvonex.EventExplorer.Dashboard.Messages;
using Telvonex.EventExplorer.Dashboard.Services;
using Telvonex.OptimizerCommon.UI.Wpf.Controls;
using Telvonex.EventExplorer.Properties;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Telvonex.OptimizerCommon.Tracking;

namespace Telvonex.EventExplorer.Dashboard.ViewModels
{
    internal class DashboardSelectionViewModel : ObservableObject
    {
        private Data.Dashboard selectedDashboard = new Data.Dashboard();
        private bool isAdmin;
        private bool isEnabled;
        private bool isRefreshingList;
        private bool noDashboards;
        private bool emptyDashboard;
        /// <summary>
        /// Set by RefreshAndSelect, then consumed and cleared by the next run of the repository
        /// change handler.
        /// </summary>
        private Guid? pendingSelectionId = null;

        public ObservableCollection<Data.Dashboard> Dashboards { get; } = new ObservableCollection<Data.Dashboard>();

        public event EventHandler DashboardChanged;
        public event EventHandler OpenAddDashboard;
        public event EventHandler OpenSharedDashboards;

        public DashboardSelectionViewModel(Guid savedDashboardId, bool isAdmin)
        {
            this.isAdmin = isAdmin;

            DashboardRepository.Instance.DashboardsChanged += Repository_DashboardsOrVisibilityChanged;
            DashboardRepository.Instance.VisibilityChanged += Repository_DashboardsOrVisibilityChanged;

            // The list is filled before selecting so the saved id can be matched. DashboardChanged
            // has no subscribers yet at this point, but the save message is still sent.
            RefreshDashboardList();
            SelectDashboard(savedDashboardId);

            CommandItems = new ObservableCollection<CommandListItem>(new[]
            {
                new CommandListItem(Resources.DashboardMenuAddDashboard, new RelayCommand(() => InvokeEvent(OpenAddDashboard))),
                new CommandListItem(Resources.DashboardMenuSharedDashboards, new RelayCommand(() => InvokeEvent(OpenSharedDashboards)))
            }.ToList());
        }

        /// <summary>
        /// Returns an empty list when nothing is selected, so callers never get null.
        /// </summary>
        public System.Collections.Generic.IEnumerable<Chart> Charts => (SelectedDashboard?.Charts) ?? new System.Collections.Generic.List<Chart>();

        public Data.Dashboard SelectedDashboard
        {
            get => selectedDashboard;
            set
            {
                // SetProperty's result is ignored, so the save, the EmptyDashboard update and
                // DashboardChanged all run even when the same dashboard is assigned again.
                SetProperty(ref selectedDashboard, value);
                if (!isRefreshingList)
                {
                    if (selectedDashboard != null)
                    {
                        WeakReferenceMessenger.Default.Send(new SavePropertyMessage(nameof(Data.Dashboard), selectedDashboard.Id));
                    }

                    // False when nothing is selected; only a selected dashboard with zero charts
                    // counts as empty.
                    EmptyDashboard = selectedDashboard != null && selectedDashboard.Charts.Count == 0;

                    DashboardChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        public bool IsVisible => isAdmin;
        public bool IsEnabled
        {
            get => isEnabled;
            set => SetProperty(ref isEnabled, value);
        }
        public bool NoDashboards
        {
            get => noDashboards;
            set => SetProperty(ref noDashboards, value);
        }

        public bool EmptyDashboard
        {
            get => emptyDashboard;
            set => SetProperty(ref emptyDashboard, value);
        }

        public ObservableCollection<CommandListItem> CommandItems { get; }

        /// <summary>
        /// Passing no id keeps the current selection after the refresh, if that dashboard still
        /// exists.
        /// </summary>
        public void RefreshAndSelect(Guid? dashboardId = default)
        {
            this.pendingSelectionId = dashboardId;
            DashboardRepository.Instance.Refresh();
        }

        private void SelectDashboard(Guid selectedDashboardId)
        {
            // Fallback order: the requested id, then an OperatorView owned by the current owner
            // identity, then any OperatorView, then the first dashboard. An empty list yields
            // null.
            var dashboard = Dashboards.FirstOrDefault(d => d.Id == selectedDashboardId) ??
                Dashboards.FirstOrDefault(d => d.Type == DashboardType.OperatorView && d.OwnerIdentity == Templates.DashboardDescription.CurrentOwnerIdentity) ??
                Dashboards.FirstOrDefault(d => d.Type == DashboardType.OperatorView) ??
                Dashboards.FirstOrDefault();
            SelectedDashboard = dashboard;
        }

        private void RefreshDashboardList()
        {
            // This flag is reset even if the repository throws, so later selections do not stay
            // silent.
            isRefreshingList = true;

            try
            {
                Dashboards.Clear();
                foreach (var dashboard in DashboardRepository.Instance.GetVisibleDashboards())
                {
                    Dashboards.Add(dashboard);
                }
            }
            finally
            {
                isRefreshingList = false;
            }
            // Runs after the finally block, so a repository exception leaves NoDashboards at its
            // previous value.
            NoDashboards = Dashboards.Count == 0;
        }

        private void InvokeEvent(EventHandler handler)
        {
            try
            {
                handler?.Invoke(this, EventArgs.Empty);
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex);
            }
        }

        private void Repository_DashboardsOrVisibilityChanged(object sender, EventArgs e)
        {
            try
            {
                // With no pending id and no selection, Guid.Empty is passed, and SelectDashboard
                // falls back to its other rules unless a dashboard has that id.
                Guid dashboardId = pendingSelectionId ?? SelectedDashboard?.Id ?? default;
                RefreshDashboardList();
                // Cleared only after a successful rebuild. If RefreshDashboardList throws, the
                // pending id is kept for the next event.
                pendingSelectionId = null;
                SelectDashboard(dashboardId);
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex);
            }
        }
    }
}
