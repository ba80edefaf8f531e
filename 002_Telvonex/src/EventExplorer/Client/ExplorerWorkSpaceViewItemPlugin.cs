/*
 * Describes the explorer's view item to the Smart Client: a fixed id and name, a hidden setup
 * item, and a factory that gives each new view item its own ExplorerWorkSpaceViewItemManager. Init
 * and Close do nothing.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using Telvonex.EventExplorer.Properties;
using Telvonex.OptimizerCommon.Tracking;
using VideoOS.Platform;
using VideoOS.Platform.Client;

namespace Telvonex.EventExplorer.Client
{
    public class ExplorerWorkSpaceViewItemPlugin : ViewItemPlugin
    {
        /// <summary>
        /// Never assigned, so Icon returns null.
        /// </summary>
        private static Image treeNodeImage;
       
        public ExplorerWorkSpaceViewItemPlugin()
        {
        }

        public override Guid Id
        {
            get
            {

                return TelvonexEventExplorerDefinition.TelvonexEventExplorerWorkSpaceViewItemPluginId;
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
                return "LPV WorkSpace Plugin View Item";
            }
        }


        public override bool HideSetupItem
        {
            get { return true; }
        }

        /// <summary>
        /// If construction fails, the exception is tracked and null is returned to the host instead
        /// of being thrown.
        /// </summary>
        public override ViewItemManager GenerateViewItemManager()
        {
            try
            {
                return new ExplorerWorkSpaceViewItemManager();
            }
            catch (System.Exception ex)
            {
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
