/*
 * Holds the camera views a user can pick for the dashboard and tracks which one is selected.
 * InitAsync loads every view from CameraViewService and then calls UpdateCameraViews, which sorts
 * the views by name and either restores the saved selection or picks a default. Each change of
 * selection raises SelectionChanged and broadcasts a SavePropertyMessage for CameraView.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Telvonex.EventExplorer.Dashboard.Messages;
using Telvonex.EventExplorer.Dashboard.ViewModels.CameraViews;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Messaging;

namespace Telvonex.EventExplorer.Dashboard.ViewModels
{
    internal class CameraSelectionViewModel : ObservableObject
    {
        public event EventHandler SelectionChanged;

        /// <summary>
        /// Id to restore on the next UpdateCameraViews. It starts as the constructor value and
        /// follows each new selection.
        /// </summary>
        private Guid savedCameraViewId;

        private bool isEnabled;

        private List<CameraView> allCameraViews = new();
        private List<CameraView> currentCameraViews = new();

        private CameraView selectedCameraView = new();

        public CameraSelectionViewModel(Guid savedCameraViewId)
        {
            this.savedCameraViewId = savedCameraViewId;
        }

        public List<CameraView> CameraViews
        {
            get => currentCameraViews;
            set => SetProperty(ref currentCameraViews, value);
        }

        public CameraView SelectedCameraView
        {
            get => selectedCameraView;
            set
            {
                // Acts only when the value differs and isn't null. Listeners are notified first,
                // then the id is remembered and sent for saving.
                if (SetProperty(ref selectedCameraView, value) && selectedCameraView != null)
                {
                    SelectionChanged?.Invoke(this, EventArgs.Empty);

                    savedCameraViewId = selectedCameraView.Id;
                    WeakReferenceMessenger.Default.Send(new SavePropertyMessage("CameraView", selectedCameraView.Id));
                }
            }
        }

        public bool IsEnabled
        {
            get => isEnabled;
            set => SetProperty(ref isEnabled, value);
        }

        public async Task InitAsync()
        {
            allCameraViews = await new CameraViewService().GetAllViewsAsync(false);
            UpdateCameraViews();
        }

        /// <summary>
        /// Updates the list of camera views shown, and tries to restore the previously selected one.
        /// </summary>
        public void UpdateCameraViews()
        {
            var cameraViews = allCameraViews.ToList();
            cameraViews.Sort((a, b) => a.Name.CompareTo(b.Name));

            CameraViews = cameraViews;

            // Try to pick the same one as before
            CameraView savedView = CameraViews.FirstOrDefault(v => v.Id == savedCameraViewId);

            if (CameraViews.Any())
            {
                // When the saved id matches no view, the fallback keeps the earlier view only if
                // it isn't All Cameras and has strictly more metadata devices. E.g. sorted A(All
                // Cameras, 10), B(3), C(5): A loses to B, then B loses to C, so C is chosen. On a
                // tie the later view wins. An empty list leaves the selection unchanged.
                var cameraView = CameraViews.FirstOrDefault(v => v.Id == savedView?.Id);

                // On first load, default to the view with the most cameras on it (ignoring the All Cameras view)
                cameraView ??= CameraViews.Aggregate((v1, v2) => v1.Type != CameraViewType.AllCamerasView && v1.MetadataDeviceCount > v2.MetadataDeviceCount ? v1 : v2);

                SelectedCameraView = cameraView;
            }
        }
    }
}
