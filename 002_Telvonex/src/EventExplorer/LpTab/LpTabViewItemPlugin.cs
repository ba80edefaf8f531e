/*
 * Supplies the host client with the LP tab's view item under a fixed id and name, hidden from
 * setup, and hands the host a new LpTabViewItemManager whenever it asks for one. Init and Close do
 * nothing, so the plugin holds no state beyond the icon field.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using Telvonex.OptimizerCommon.Tracking;
using VideoOS.Platform;
using VideoOS.Platform.Client;

namespace Telvonex.EventExplorer.LpTab
{
    /// <summary>
    /// Hidden from setup; it only provides the manager for the LP tab's view item.
    /// </summary>
    public class LpTabViewItemPlugin : ViewItemPlugin
    {
        private static Image treeNodeImage;

        public LpTabViewItemPlugin()
        {
        }

        public override Guid Id
        {
            get
            {
                return TelvonexEventExplorerDefinition.LpTabViewItemPluginId;
            }
        }

        public override System.Drawing.Image Icon
        {
            get { return treeNodeImage; }
        }

        [Localizable(false)]
        public override string Name
        {
            get
            {
                return "LP Tab Plugin View Item";
            }
        }

        public override bool HideSetupItem
        {
            get { return true; }
        }

        /// <summary>
        /// Any failure is tracked and null is returned instead of rethrowing.
        /// </summary>
        public override ViewItemManager GenerateViewItemManager()
        {
            try
            {
                // Each call builds a fresh manager, so no manager instance is shared between view
                // items.
                return new LpTabViewItemManager();
            }
            catch (System.Exception ex)
            {
                // The host receives null rather than the exception, so it must cope with a missing
                // manager.
                Tracker.Instance.TrackException(ex);
                return null;
            }
        }

        public override void Init()
        {
        }

        public override void Close()
        {
        }
    }
}
