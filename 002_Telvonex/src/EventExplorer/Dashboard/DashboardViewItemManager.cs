using VideoOS.Platform.Client;
using Telvonex.EventExplorer.Dashboard.UI;

namespace Telvonex.EventExplorer.Dashboard
{
    /// <summary>
    /// Keeps the view item's settings (CameraView, Dashboard, TimeRangeKind, IsLive and the
    /// absolute range) as view item properties; its control reads them and writes them back.
    /// </summary>
    internal class DashboardViewItemManager : ViewItemManager
    {
        public DashboardViewItemManager()
            : base(nameof(DashboardViewItemManager))
        {
        }

        public override ViewItemWpfUserControl GenerateViewItemWpfUserControl()
        {
            return new DashboardViewItemWpfUserControl(this);
        }
    }
}
