/*
 * Lists the shared dashboards in a dialog, each paired with a visibility flag, and writes the
 * chosen flags back when the dialog closes. OpenDialog rebuilds the list from the repository. It
 * marks a dashboard visible when its Id is in the repository's visible set, subscribes to each
 * item's change notifications and sets Show. While the dialog is open, toggling an item's
 * IsVisibleInList refreshes the count text. CloseCommand passes the visible Ids to the repository,
 * unsubscribes from every item and hides the dialog.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using Telvonex.EventExplorer.Dashboard.Data;
using Telvonex.EventExplorer.Dashboard.Services;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Telvonex.OptimizerCommon.Tracking;

namespace Telvonex.EventExplorer.Dashboard.ViewModels
{
    internal class SharedDashboardListViewModel : ObservableObject
    {
        public ObservableCollection<SharedDashboardViewModel> SharedDashboards { get; } = new();

        private bool show;

        private SharedDashboardViewModel selectedDashboardVM;

        public SharedDashboardListViewModel()
        {
            CloseCommand = new RelayCommand(() => Close());
        }

        public bool Show
        {
            get => show;
            private set => SetProperty(ref show, value);
        }

        public ICommand CloseCommand { get; }

        /// <summary>
        /// Computed on each read as visible count, then total count; with 2 of 5 items visible the
        /// format gets 2 and 5. Bindings only refresh when OpenDialog or Vm_PropertyChanged raise
        /// the change.
        /// </summary>
        public string SelectedCountText =>
            string.Format(Properties.Resources.SharedDashboardsSelected, SharedDashboards.Count(sd => sd.IsVisibleInList), SharedDashboards.Count);

        public SharedDashboardViewModel SelectedDashboardVM
        {
            get => selectedDashboardVM;
            set => SetProperty(ref selectedDashboardVM, value);
        }

        public void OpenDialog()
        {
            // Clearing first stops a reopened dialog from showing entries left from the previous
            // opening.
            SharedDashboards.Clear();
            // The visible set is read once and then tested against each dashboard's Id.
            var vIn = DashboardRepository.Instance.SharedDashboardsVisible;
            foreach (Data.Dashboard d in DashboardRepository.Instance.GetSharedDashboards())
            {
                SharedDashboardViewModel vm = new(d, vIn.Contains(d.Id));
                vm.PropertyChanged += Vm_PropertyChanged;
                SharedDashboards.Add(vm);
            }

            // Adding items does not raise this property's change, so it is raised once after the
            // list is filled.
            OnPropertyChanged(nameof(SelectedCountText));
            Show = true;
        }

        void Close()
        {
            try
            {
                // ToList fixes the Id list before it is handed to the repository.
                var visibleDashboardIds = SharedDashboards.Where(d => d.IsVisibleInList).Select(d => d.Id).ToList();
                DashboardRepository.Instance.SetVisibility(visibleDashboardIds);

                // Unsubscribe for all SharedDashboards.
                foreach (var item in SharedDashboards)
                {
                    item.PropertyChanged -= Vm_PropertyChanged;
                }

                // Only reached if saving and unsubscribing succeed; on an exception the error is
                // tracked and the dialog stays shown.
                Show = false;
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex);
            }
        }

        void Vm_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            try
            {
                // Other property names are ignored because only the visibility flag changes the
                // count.
                if (e.PropertyName == nameof(SharedDashboardViewModel.IsVisibleInList))
                {
                    OnPropertyChanged(nameof(SelectedCountText));
                }
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex);
            }
        }
    }
}
