using System.Windows.Controls;

namespace Telvonex.EventExplorer.Dashboard.UI
{
    /// <summary>
    /// The shared-dashboards dialog, bound to a SharedDashboardListViewModel.
    /// </summary>
    public partial class SharedDashboardsView : UserControl
    {
        public SharedDashboardsView()
        {
            InitializeComponent();
        }
    }
}
