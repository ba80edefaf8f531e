/*
 * Puts the WinForms tab inside a WPF view item through a WinForms host and paints the host
 * container with the client theme's background colour. Init maximizes the item and initializes the
 * hosted control; Close forwards to it.
 */
using VideoOS.Platform.Client;
using Telvonex.OptimizerCommon.UI.Util;
using System.Windows.Media;
using System.Diagnostics.CodeAnalysis;

namespace Telvonex.EventExplorer.LpTab
{
    /// <summary>
    /// Interaction logic for LpTabViewItemWpfUserControl.xaml
    /// </summary>
    public partial class LpTabViewItemWpfUserControl : ViewItemWpfUserControl
    {
        public LpTabViewItemWpfUserControl(LpTabViewItemManager viewItemMgr)
        {
            this.InitializeComponent();
            // WindowInformation is read at construction time here, and Init passes the value
            // current at that point again.
            this.LpTabWinFormsHost.Child = new LpTabUserControl(viewItemMgr, this.WindowInformation);
            SolidColorBrush brush = new SolidColorBrush(VideoOS.Platform.ClientControl.Instance.Theme.BackgroundColor.ToMediaColor());
            this.LpTabWinFormHostContainer.Background = brush;
        }

        public override bool ShowToolbar
        {
            get
            {
                // The tab shows no view item toolbar.
                return false;
            }
        }

        public override void Init()
        {
            this.Maximized = true;
            (this.LpTabWinFormsHost.Child as LpTabUserControl).Init(WindowInformation);
        }

        public override void Close()
        {
            (this.LpTabWinFormsHost.Child as LpTabUserControl).Close();
        }

    }
}
