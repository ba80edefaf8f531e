/*
 * Rebuilds the dashboard state from the view item's saved string properties in Init, and shows it
 * through a MainViewModel in MainView. Afterwards the view model asks for changes to be stored by
 * sending SavePropertyMessage, and each one is written and saved at once. Close stops listening
 * and disposes the view model.
 */
using System;
using System.ComponentModel;
using System.Linq;
using CommunityToolkit.Mvvm.Messaging;
using Telvonex.EventExplorer.Dashboard.ViewModels;
using Telvonex.EventExplorer.Dashboard.ViewModels.Time;
using VideoOS.Platform.Client;
using Telvonex.OptimizerCommon.Tracking;

namespace Telvonex.EventExplorer.Dashboard.UI
{
    /// <summary>
    /// The dashboard view item's control: creates the MainViewModel from the view item's saved
    /// properties, shows it in the main view, and saves each SavePropertyMessage as a property.
    /// </summary>
    [Localizable(false)]
    internal class DashboardViewItemWpfUserControl : ViewItemWpfUserControl
    {
        private readonly ViewItemManager viewItemManager;
        private MainViewModel mainViewModel;

        public DashboardViewItemWpfUserControl(ViewItemManager viewItemManager)
        {
            this.viewItemManager = viewItemManager;
        }

        public override void Init()
        {
            try
            {
                // A missing or unparsable value leaves Guid.Empty, and isLive defaults to false.
                Guid.TryParse(viewItemManager.GetProperty("CameraView"), out Guid cameraViewId);
                Guid.TryParse(viewItemManager.GetProperty("Dashboard"), out Guid dashboardId);
                bool.TryParse(viewItemManager.GetProperty("IsLive"), out bool isLive);
                // "3" selects the TimeInfoViewModel whose Kind casts to 3. An unknown number, or
                // text that is not a number, falls back to Default.
                TimeInfoViewModel timeInfo = int.TryParse(viewItemManager.GetProperty("TimeRangeKind"), out int kind)
                    ? TimeInfoViewModel.All.FirstOrDefault(t => (int)t.Kind == kind) ?? TimeInfoViewModel.Default
                    : TimeInfoViewModel.Default;

                // Registration comes before the view model is built, so a SavePropertyMessage sent
                // while it is being built is saved as well.
                WeakReferenceMessenger.Default.Register<SavePropertyMessage>(this, SaveProperty);

                mainViewModel = new MainViewModel(cameraViewId, timeInfo, dashboardId, isLive, GetUtcTime("AbsoluteTimeRangeFromUtcTicks"), GetUtcTime("AbsoluteTimeRangeToUtcTicks"));
                Content = new MainView { DataContext = mainViewModel };
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex);
            }
        }

        public override void Close()
        {
            // Once unregistered, later messages no longer write to this view item.
            WeakReferenceMessenger.Default.UnregisterAll(this);
            mainViewModel?.Dispose();
        }

        private DateTime? GetUtcTime(string key) =>
            long.TryParse(viewItemManager.GetProperty(key), out long ticks) ? new DateTime(ticks, DateTimeKind.Utc) : (DateTime?)null;

        private void SaveProperty(object recipient, SavePropertyMessage message)
        {
            // A null Value is stored as null, and every message saves all properties right away.
            viewItemManager.SetProperty(message.PropertyName, message.Value?.ToString());
            viewItemManager.SaveProperties();
        }
    }
}
