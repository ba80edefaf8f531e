using System.Windows.Controls;

namespace Telvonex.EventExplorer.Dashboard.UI
{
    /// <summary>
    /// The dashboard welcome screen, bound to a DashboardWelcomeScreenVM.
    /// </summary>
    public partial class WelcomeScreenView : UserControl
    {
        public WelcomeScreenView()
        {
            InitializeComponent();
        }
    }
}
