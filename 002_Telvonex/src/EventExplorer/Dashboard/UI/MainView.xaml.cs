using System.Windows.Controls;

namespace Telvonex.EventExplorer.Dashboard.UI
{
    /// <summary>
    /// The dashboard: toolbar, charts, side panel, shared-dashboards dialog and welcome screen,
    /// bound to a MainViewModel.
    /// </summary>
    public partial class MainView : UserControl
    {
        public MainView()
        {
            InitializeComponent();
        }
    }
}
