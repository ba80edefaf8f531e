using System;
using System.ComponentModel;
using VideoOS.Platform.Client;
using Telvonex.OptimizerCommon.Tracking;

namespace Telvonex.EventExplorer.Dashboard
{
    /// <summary>
    /// The dashboard as a view item: the dashboard workspace holds one, and the insights button
    /// puts one in a floating window's view.
    /// </summary>
    internal class DashboardViewItemPlugin : ViewItemPlugin
    {
        public override Guid Id => TelvonexEventExplorerDefinition.DashboardViewItemPluginId;

        [Localizable(false)]
        public override string Name => "Telvonex Dashboard View Item";

        public override ViewItemManager GenerateViewItemManager()
        {
            try
            {
                return new DashboardViewItemManager();
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex);
                return null;
            }
        }
    }
}
