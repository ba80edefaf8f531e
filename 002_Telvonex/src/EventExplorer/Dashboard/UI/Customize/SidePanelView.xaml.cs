using System.Windows.Controls;

namespace Telvonex.EventExplorer.Dashboard.UI.Customize
{
    /// <summary>
    /// The side panel of chart and dashboard editing, bound to a SidePanelViewModel.
    /// </summary>
    public partial class SidePanelView : UserControl
    {
        public SidePanelView()
        {
            InitializeComponent();
        }
    }
}
