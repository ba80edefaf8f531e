/*
 * Hosts the dashboard as a Smart Client workspace. Init registers the dashboard's themed XAML
 * resources, names the workspace, places one dashboard view item at index 0 and starts listening
 * for SelectDashboardCameraView messages. When such a message carries a camera view Guid, the
 * handler rewrites the properties of that first view item and inserts a new dashboard view item
 * with them. Close releases the listener by message id and detaches the handler that Init
 * attached. Errors in Init and in the handler are reported to the tracker and not rethrown.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Telvonex.ApplicationTracking;
using Telvonex.OptimizerCommon.SystemControl.Communication;
using Telvonex.OptimizerCommon.UI.Wpf.Theme;
using Telvonex.EventExplorer.Dashboard.UI.Util;
using Telvonex.EventExplorer.Properties;
using VideoOS.Platform;
using VideoOS.Platform.Client;
using Telvonex.OptimizerCommon.Tracking;

namespace Telvonex.EventExplorer.Dashboard
{
    internal class DashboardWorkSpacePlugin : WorkSpacePlugin
    {
        #region Constants

        /// <summary>
        /// Listener for SelectDashboardCameraView, created in Init. It stays null if Init throws
        /// before reaching that step, which Close checks for.
        /// </summary>
        private MessageListener messageListener;

        #region Resource Files

        /// <summary>
        /// Resources that differ by theme come in dark/light path pairs, while common styles and
        /// icon styles are registered with a single path.
        /// </summary>
        [Localizable(false)]
        private const string XamlPathDarkTheme = "Dashboard/UI/Styles/ThemedResourcesDark.xaml";
        [Localizable(false)]
        private const string XamlPathLightTheme = "Dashboard/UI/Styles/ThemedResourcesLight.xaml";
        [Localizable(false)]
        private const string XamlPathCommonStyles = "Dashboard/UI/Styles/CommonStyles.xaml";
        [Localizable(false)]
        private const string XamlPathIconStyles = "Dashboard/UI/Customize/Charts/Icons.xaml";
        [Localizable(false)]
        private const string XamlPathWelcomeScreenDarkTheme = "Dashboard/UI/Styles/ThemedWelcomeScreenResourcesDark.xaml";
        [Localizable(false)]
        private const string XamlPathWelcomeScreenLightTheme = "Dashboard/UI/Styles/ThemedWelcomeScreenResourcesLight.xaml";
        [Localizable(false)]
        private const string XamlPathErrorIconDarkTheme = "Dashboard/UI/Styles/ErrorChartIconDark.xaml";
        [Localizable(false)]
        private const string XamlPathErrorIconLightTheme = "Dashboard/UI/Styles/ErrorChartIconLight.xaml";
        [Localizable(false)]
        private const string XamlPathCreateDashboardIconsDarkTheme = "Dashboard/UI/Styles/CreateDashboardIconsDark.xaml";
        [Localizable(false)]
        private const string XamlPathCreateDashboardIconsLightTheme = "Dashboard/UI/Styles/CreateDashboardIconsLight.xaml";

        #endregion

        #endregion



        public override Guid Id => TelvonexEventExplorerDefinition.DashboardWorkSpacePluginId;

        public override string Name => Resources.DashboardTabTitle;



        public override void Close()
        {
            // Close releases the shared listener and detaches the handler; when Init failed before
            // the listener was created, there is nothing to release.
            if (messageListener == null)
                return;
            MessageListener.Release(OptimizerMessages.SelectDashboardCameraView);
            messageListener.OnNewMessage -= MessageListener_OnNewMessage;
        }

        public override void Init()
        {
            try
            {
                // All themed resources are registered first, and DashboardThemeHandler is
                // initialised only after them.
                ThemeHandler.Instance.RegisterThemedResource(new ThemedResource(OptimizerAssembly.LPV, XamlPathDarkTheme, XamlPathLightTheme));
                ThemeHandler.Instance.RegisterThemedResource(new ThemedResource(OptimizerAssembly.LPV, XamlPathCommonStyles));
                ThemeHandler.Instance.RegisterThemedResource(new ThemedResource(OptimizerAssembly.LPV, XamlPathIconStyles));
                ThemeHandler.Instance.RegisterThemedResource(new ThemedResource(OptimizerAssembly.LPV, XamlPathWelcomeScreenDarkTheme, XamlPathWelcomeScreenLightTheme));
                ThemeHandler.Instance.RegisterThemedResource(new ThemedResource(OptimizerAssembly.LPV, XamlPathErrorIconDarkTheme, XamlPathErrorIconLightTheme));
                ThemeHandler.Instance.RegisterThemedResource(new ThemedResource(OptimizerAssembly.LPV, XamlPathCreateDashboardIconsDarkTheme, XamlPathCreateDashboardIconsLightTheme));
                DashboardThemeHandler.Init();

                ViewAndLayoutItem.Name = Name;
                // Inserts the dashboard view item at position 0 with no properties. The message
                // handler later reads this first child's properties, so it relies on this
                // insertion having happened.
                ViewAndLayoutItem.InsertViewItemPlugin(
                    0,
                    new DashboardViewItemPlugin(),
                    new Dictionary<string, string>()
                );

                // The listener is attached last, so messages are handled only after the view item
                // above exists. A failure earlier leaves it unset.
                messageListener = MessageListener.Create(OptimizerMessages.SelectDashboardCameraView);
                messageListener.OnNewMessage += MessageListener_OnNewMessage;
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex);
            }
        }

        private void MessageListener_OnNewMessage(object sender, NewMessageEventArgs e)
        {
            try
            {
                // Only the camera-view selection message is acted on, and any other id reaching
                // this handler is ignored.
                if (e.Message.MessageId == OptimizerMessages.SelectDashboardCameraView)
                {
                    object value = e.Message.Data;

                    // Data that isn't a boxed Guid is ignored and the dashboard keeps its current
                    // camera view. This includes the null the toolbar sends when the window has no
                    // view item.
                    if (value is Guid cameraViewId)
                    {
                        // Reads the properties of the first child, the dashboard view item placed
                        // at index 0 in Init. If there are no children the indexer throws and the
                        // exception is tracked.
                        var properties = ViewAndLayoutItem.GetChildren()[0].Properties;
                        properties["CameraView"] = cameraViewId.ToString();
                        // Dashboard is emptied so that no earlier dashboard value is carried into
                        // the new view item alongside the new camera view.
                        properties["Dashboard"] = string.Empty;

                        // A new dashboard view item is inserted at position 0 with the updated
                        // properties, e.g. CameraView set to the received Guid's string and
                        // Dashboard empty.
                        ViewAndLayoutItem.InsertViewItemPlugin(
                            0,
                            new DashboardViewItemPlugin(),
                            properties
                        );
                    }
                }
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex);
            }
        }
    }
}
