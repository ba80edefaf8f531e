/*
 * Adds a dashboard button to the toolbar of the built-in Live and Playback workspaces and opens
 * the dashboard from it. The plugin listens for workspace state changes and forwards them to the
 * instance it generated last. That instance shows the button only in Normal state, and only when
 * CameraViewService finds a camera view for the window. Clicking either sends
 * SelectDashboardCameraView followed by a show-workspace command, which DashboardWorkSpacePlugin
 * handles, or builds a temporary view holding a dashboard view item and opens it in a floating
 * window. Failures are tracked or logged instead of being allowed to escape the toolbar callbacks.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Telvonex.ApplicationTracking;
using Telvonex.EventExplorer.Dashboard.UI.Util;
using Telvonex.EventExplorer.Dashboard.ViewModels.CameraViews;
using Telvonex.EventExplorer.Properties;
using Telvonex.LoggerRegistryConfig;
using Telvonex.OptimizerCommon.SystemControl.Communication;
using Telvonex.OptimizerCommon.Util.ErrorHandling;
using VideoOS.Platform;
using VideoOS.Platform.Client;
using VideoOS.Platform.Messaging;
using ConfigItem = VideoOS.Platform.ConfigItem;
using Rectangle = System.Drawing.Rectangle;
using WorkSpaceState = VideoOS.Platform.WorkSpaceState;
using Telvonex.OptimizerCommon.Tracking;

namespace Telvonex.EventExplorer.Dashboard
{
    internal class DashboardWorkSpaceToolbarPlugin : WorkSpaceToolbarPlugin
    {
        /// <summary>
        /// Only the most recently generated instance is kept, so state changes reach that one
        /// instance; Close drops it.
        /// </summary>
        private DashboardWorkSpaceToolbarPluginInstance instance;
        /// <summary>
        /// Token returned by RegisterReceiver in Init; Close passes it back to unregister.
        /// </summary>
        private object workSpaceStateChangedIndicationReceiver;


        public DashboardWorkSpaceToolbarPlugin()
        {
            // The toolbar is placed only in the Live and Playback built-in workspaces, and only in
            // their Normal state.
            WorkSpaceToolbarPlaceDefinition.WorkSpaceIds = new List<Guid>() { ClientControl.LiveBuildInWorkSpaceId, ClientControl.PlaybackBuildInWorkSpaceId };
            WorkSpaceToolbarPlaceDefinition.WorkSpaceStates = new List<WorkSpaceState>() { WorkSpaceState.Normal };
        }

        public override Guid Id => TelvonexEventExplorerDefinition.DashboardWorkSpaceToolbarPluginId;

        [Localizable(false)]
        public override string Name => "Telvonex Dashboard Workspace Toolbar Plugin";



        public override void Init()
        {
            workSpaceStateChangedIndicationReceiver = EnvironmentManager.Instance.RegisterReceiver(OnWorkSpaceStateChangedIndication, new MessageIdFilter(MessageId.SmartClient.WorkSpaceStateChangedIndication));
        }

        public override void Close()
        {
            EnvironmentManager.Instance.UnRegisterReceiver(workSpaceStateChangedIndicationReceiver);

            this.instance = null;
        }

        public override WorkSpaceToolbarPluginInstance GenerateWorkSpaceToolbarPluginInstance()
        {
            instance = new DashboardWorkSpaceToolbarPluginInstance();
            return instance;
        }

        /// <summary>
        /// Casts the message data to WorkSpaceState, and a payload of another type throws and is
        /// tracked. Before any instance has been generated, the message is simply dropped. Always
        /// returns null as the receiver's reply.
        /// </summary>
        private object OnWorkSpaceStateChangedIndication(Message message, FQID destination, FQID sender)
        {
            try
            {
                instance?.SetWorkSpaceState((WorkSpaceState)message.Data);
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex);
            }
            return null;
        }
    }

    internal class DashboardWorkSpaceToolbarPluginInstance : WorkSpaceToolbarPluginInstance
    {
        [Localizable(false)]
        private const string TempViewGroupName = "TelvonexOptimizerTemp";

        [Localizable(false)]
        private const string TelvonexInsightsWindowsGroupName = "Telvonex insights windows";

        [Localizable(false)]
        private const string TelvonexInsightsWindowName = "Telvonex insights";

        /// <summary>
        /// Window item given to Init. It stays null when Init receives no window, and in that case
        /// the button stays hidden.
        /// </summary>
        private Item currentWindow;
        /// <summary>
        /// Last state passed to SetWorkSpaceState, compared with the next state to detect leaving
        /// Setup.
        /// </summary>
        private WorkSpaceState currentWorkSpaceState;

        public override void Init(Item window)
        {
            Title = Resources.DashboardToolbarButtonTitle;
            // The button stays hidden until the asynchronous check below decides. That check runs
            // without being awaited, and its failures go to the tracker.
            Visible = false;

            if (window != null)
            {
                currentWindow = window;
                UpdateVisibilityAsync().Track(Tracker.Instance, "Update visibility of dashboard workspace toolbar");
            }
        }

        public override void Activate()
        {
            try
            {
                // Looks up the dashboard workspace among the client's workspaces by the plugin id;
                // the result is null if that workspace isn't available.
                var dashboardWs = VideoOS.Platform.ClientControl.Instance.GetWorkSpaceItems().FirstOrDefault(wsi => wsi.FQID.ObjectId == TelvonexEventExplorerDefinition.DashboardWorkSpacePluginId);
                // The dashboard workspace is used only when the window item's ObjectId equals
                // Kind.Window and the workspace was found. In any other case a floating window is
                // opened instead.
                if (currentWindow.FQID.ObjectId == VideoOS.Platform.Kind.Window && dashboardWs != null)
                {
                    Tracker.Instance.TrackEvent("Show Insights Button Clicked", "Source", "Workspace");
                    OpenDashboardWorkspace(dashboardWs.FQID);
                }
                else
                {
                    Tracker.Instance.TrackEvent("Show Insights Button Clicked", "Source", "FloatingWindow");
                    OpenFloatingDashboardWindow();
                }
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackError("Error Show Dashboard Workspace", ex, null);
            }
        }

        public override void Close()
        {
        }

        internal void SetWorkSpaceState(WorkSpaceState workSpaceState)
        {
            // reloadViews is true only when leaving Setup for Normal. Setup then Normal gives
            // true; Normal then Normal, or Normal then Setup, gives false. The flag is passed on
            // to GetViewAsync.
            bool reloadViews = workSpaceState == WorkSpaceState.Normal && currentWorkSpaceState == WorkSpaceState.Setup;

            currentWorkSpaceState = workSpaceState;

            UpdateVisibilityAsync(reloadViews).Track(Tracker.Instance, "Update visibility of dashboard workspace toolbar");
        }

        private async Task UpdateVisibilityAsync(bool reloadViews = false)
        {
            try
            {
                // The button can appear only for a known window in Normal state whose name differs
                // from the dashboard tab title. Otherwise it is hidden without asking the service.
                if (currentWindow != null && currentWorkSpaceState == WorkSpaceState.Normal && currentWindow.Name != Resources.DashboardTabTitle)
                {
                    var cameraViewService = new CameraViewService();
                    // Visible ends up true only when the service returns a camera view for this
                    // window.
                    var cameraViewItem = await cameraViewService.GetViewAsync(currentWindow, reloadViews);

                    Visible = cameraViewItem != null;
                }
                else
                {
                    Visible = false;
                }
            }
            catch (TaskCanceledException)
            {
                // Do nothing
            }
            catch (Exception ex)
            {
                // A cancelled lookup leaves Visible as it was, while any other error hides the
                // button. CameraViewLoadException and exceptions recognised by
                // MilestoneExceptions.IsKnownType are only logged. Other exceptions are rethrown,
                // so the returned task faults for the caller's Track wrapper.
                Visible = false;

                if (ex is CameraViewLoadException || MilestoneExceptions.IsKnownType(ex))
                {
                    // We don't want to send these exceptions to Bugsnag; they can be caused by invalid cameras in the system
                    Log.Error("Dashboard: Error when loading camera views " + ex.Message);
                }
                else
                {
                    throw;
                }
            }
        }

        private void OpenDashboardWorkspace(FQID dashboardWorkspaceFqid)
        {
            // Use the messages to communicate with the DashboardWorkSpacePlugin
            var cameraViewMessage = new Message(OptimizerMessages.SelectDashboardCameraView, (currentWindow.GetChildren().FirstOrDefault() as ViewAndLayoutItem)?.FQID?.ObjectId);
            // The data is the ObjectId of the window's first child when that child is a
            // ViewAndLayoutItem, else null, which DashboardWorkSpacePlugin ignores. This selection
            // is sent before the show-workspace command.
            EnvironmentManager.Instance.SendMessage(cameraViewMessage);

            var dashboardShowMessage = new Message("SmartClient.ShowWorkSpaceCommand", dashboardWorkspaceFqid);
            EnvironmentManager.Instance.SendMessage(dashboardShowMessage);
        }

        private void OpenFloatingDashboardWindow()
        {
            // Finds this plugin's dashboard view item plugin definition. First throws if the
            // plugin definition is absent, which Activate catches; a missing view item plugin just
            // skips the rest.
            var viewItemPlugin = VideoOS.Platform.EnvironmentManager.Instance.AllPluginDefinitions.First(pd => pd.Id == TelvonexEventExplorerDefinition.TelvonexEventExplorerPluginId).ViewItemPlugins?.FirstOrDefault(vip => vip.Id == TelvonexEventExplorerDefinition.DashboardViewItemPluginId);
            if (viewItemPlugin != null)
            {
                // Reuses the temporary group named TempViewGroupName when one exists and creates
                // it otherwise. The insights subgroup below follows the same reuse-or-create rule.
                var dashboardTempView = VideoOS.Platform.Configuration.Instance.GetItemsByKind(VideoOS.Platform.Kind.View).FirstOrDefault(rv => rv.Name == TempViewGroupName) as ConfigItem;
                dashboardTempView = dashboardTempView ?? VideoOS.Platform.ClientControl.Instance.CreateTemporaryGroupItem(TempViewGroupName);

                var parentItem = dashboardTempView.GetChildren().FirstOrDefault(tif => tif.Name == TelvonexInsightsWindowsGroupName) as ConfigItem;
                parentItem = parentItem ?? dashboardTempView.AddChild(TelvonexInsightsWindowsGroupName, VideoOS.Platform.Kind.View, FolderType.UserDefined);

                // A new view is added to the subgroup on every call. Its layout holds one
                // rectangle and two empty ones.
                var dashboardView = (ViewAndLayoutItem)parentItem.AddChild(TelvonexInsightsWindowName, VideoOS.Platform.Kind.View, FolderType.No);
                dashboardView.Layout = new[] { new Rectangle(0, 0, 999, 999), Rectangle.Empty, Rectangle.Empty };

                // The dashboard item gets CameraView set to the ObjectId of the current window's
                // first child, the same id that OpenDashboardWorkspace sends.
                dashboardView.InsertViewItemPlugin(
                    0,
                    new DashboardViewItemPlugin(),
                    new Dictionary<string, string>()
                    {
                        { "CameraView", currentWindow.GetChildren().FirstOrDefault().FQID.ObjectId.ToString() }
                    }
                );

                var allWindowItems = VideoOS.Platform.Configuration.Instance.GetItemsByKind(VideoOS.Platform.Kind.Window);
                // Opens the view as a floating window at (200, 200), sized 1200 by 900, on the
                // current window's screen, with the first window item as Window.
                MultiWindowCommandData multiWindowCommand = new MultiWindowCommandData
                {
                    Screen = currentWindow.FQID,
                    View = dashboardView.FQID,
                    X = 200,
                    Y = 200,
                    Width = 1200,
                    Height = 900,
                    MultiWindowCommand = "OpenFloatingWindow",
                    Window = allWindowItems.First().FQID
                };

                // The view is saved and its temp group marked modified before the command is sent,
                // so the command names a view that has already been saved.
                dashboardView.Save();
                dashboardTempView.PropertiesModified();

                EnvironmentManager.Instance.SendMessage(new Message("SmartClient.MultiWindowCommand", multiWindowCommand));
            }
        }
    }
}
