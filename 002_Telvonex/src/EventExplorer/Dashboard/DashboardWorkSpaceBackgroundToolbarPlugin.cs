/*
 * Registers a workspace toolbar plugin shown only in the built-in Live and Playback workspaces
 * while they are in the Normal state. The host gets instances through
 * GenerateWorkSpaceToolbarPluginInstance. The plugin keeps a reference to the instance it created
 * last, and Close clears that reference.
 */
using Telvonex.EventExplorer.Dashboard;
using System;
using System.ComponentModel;
using VideoOS.Platform;
using VideoOS.Platform.Client;

namespace Telvonex.EventExplorer.Dashboard
{
    internal class DashboardWorkSpaceBackgroundToolbarPlugin : WorkSpaceToolbarPlugin
    {
        private DashboardWorkSpaceToolbarPluginInstance instance = null;

        public DashboardWorkSpaceBackgroundToolbarPlugin()
            : base()
        {
            // The placement is set in the constructor, so the toolbar is limited to these two
            // built-in workspaces from the start.
            WorkSpaceToolbarPlaceDefinition.WorkSpaceIds = [ClientControl.LiveBuildInWorkSpaceId,
                                                            ClientControl.PlaybackBuildInWorkSpaceId];
            WorkSpaceToolbarPlaceDefinition.WorkSpaceStates = [WorkSpaceState.Normal];
        }

        #region ToolbarPlugin methods

        public override Guid Id => TelvonexEventExplorerDefinition.DashboardWorkSpaceToolbarPluginId;

        [Localizable(false)]
        public override string Name => "Northwind Dashboard Workspace Toolbar Plugin";

        /// <summary>
        /// Initializes the ToolbarPlugin.
        /// </summary>
        public override void Init()
        {
        }

        /// <summary>
        /// Closes the ToolbarPlugin and all its instances.
        /// </summary>
        public override void Close()
        {
            instance = null;
        }

        /// <summary>
        /// Generates a new ToolbarPlugin instance.
        /// </summary>
        /// <returns>ToolbarPluginInstance instance that implements thw Toolbar Plugin functionality.</returns>
        public override WorkSpaceToolbarPluginInstance GenerateWorkSpaceToolbarPluginInstance()
        {
            // Each call creates a new instance and overwrites the field, so only the latest
            // instance is held. Earlier ones are no longer referenced here.
            instance = new DashboardWorkSpaceToolbarPluginInstance();
            return instance;
        }

        #endregion
    }


}
