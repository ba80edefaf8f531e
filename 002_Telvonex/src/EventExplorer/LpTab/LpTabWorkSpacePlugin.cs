/*
 * Defines a workspace tab with one view item that fills the whole area and holds the tab's view
 * item plugin. Its name and icon come from resources, and setup mode is not offered. Init builds
 * the layout and catches and tracks any failure. Close unregisters each object in
 * messageRegistrationObjects and empties the list.
 */
using Telvonex.LoggerRegistryConfig;
using Telvonex.OptimizerCommon.Tracking;
using System;
using System.Collections.Generic;
using System.Drawing;
using VideoOS.Platform;
using VideoOS.Platform.Client;

namespace Telvonex.EventExplorer.LpTab
{
    public class LpTabWorkSpacePlugin : WorkSpacePlugin
    {
        private List<object> messageRegistrationObjects = new List<object>();

        public override System.Guid Id
        {
            get
            {
                return TelvonexEventExplorerDefinition.LpTabWorkSpacePluginId;
            }
        }

        public override string Name
        {
            get
            {
                return Telvonex.EventExplorer.Properties.Resources.SearchTabTitle;
            }
        }

        public override bool IsSetupStateSupported
        {
            get
            {
                return false;
            }
        }

        public override Image Icon
        {
            get
            {
                return Telvonex.EventExplorer.Properties.Resources.Optimizer_16x16;
            }
        }

        public override void Init()
        {
            try
            {
                List<Rectangle> rects = new List<Rectangle>();
                // Layout rectangles use the view's 0–1000 coordinate space, so one rectangle of
                // 1000 by 1000 gives a single slot covering the whole tab.
                rects.Add(new Rectangle(0, 0, 1000, 1000));

                this.ViewAndLayoutItem.Layout = rects.ToArray();
                this.ViewAndLayoutItem.Name = this.Name;
                // Index 0 refers to the only rectangle in the layout, and the plugin gets an empty
                // property set.
                this.ViewAndLayoutItem.InsertViewItemPlugin(0, new LpTabViewItemPlugin(), new Dictionary<string, string>());
            }
            catch (System.Exception err)
            {
                Tracker.Instance.TrackException(err);
            }
        }

        public override void Close()
        {
            try
            {
                foreach (object registration in this.messageRegistrationObjects)
                {
                    VideoOS.Platform.EnvironmentManager.Instance.UnRegisterReceiver(registration);
                }

                // Emptying the list means a second Close unregisters nothing again.
                this.messageRegistrationObjects.Clear();
            }
            catch (System.Exception err)
            {
                Tracker.Instance.TrackException(err);
            }
        }
    }
}
