/*
 * Registers a Smart Client workspace tab whose single view fills the whole layout and hosts the
 * explorer view item. Init lays out that view, and Close unregisters any message receivers kept in
 * the list. Errors in either step are reported through the tracker instead of propagating to the
 * host.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Telvonex.EventExplorer.Properties;
using Telvonex.OptimizerCommon.Tracking;
using VideoOS.Platform;
using VideoOS.Platform.Client;

namespace Telvonex.EventExplorer.Client
{
    public class ExplorerWorkSpacePlugin : WorkSpacePlugin
    {
        public override Guid Id
        {
            get
            {

                return TelvonexEventExplorerDefinition.TelvonexEventExplorerWorkSpacePluginId;
            }
        }

        public override string Name
        {
            get { return Resources.SearchTabTitle; }
        }

        public override bool IsSetupStateSupported {
            get { return false; }
        }

        public override Image Icon
        {
            get { return Resources.Optimizer_16x16; }
        }

        private List<object> messageRegistrationObjects = new List<object>();

        public override void Init()
        {
            try
            {
                // One rectangle spanning the whole 0–1000 layout grid gives a single pane, and the
                // view item inserted at index 0 below fills it.
                ViewAndLayoutItem.Layout = new[] { new Rectangle(0, 0, 1000, 1000) };
                ViewAndLayoutItem.Name = Name;
                ViewAndLayoutItem.InsertViewItemPlugin(0, new ExplorerWorkSpaceViewItemPlugin(), new Dictionary<string, string>());
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex);
            }
        }

        public override void Close()
        {
            try
            {
                foreach (var messageReceiver in messageRegistrationObjects)
                {
                    EnvironmentManager.Instance.UnRegisterReceiver(messageReceiver);
                }

                // Clearing after unregistering means a repeated Close finds nothing left to
                // unregister.
                messageRegistrationObjects.Clear();
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex);
            }
        }
    }
}
