/*
 * Hosts the explorer's view item and chooses at Init which screen fills it: a welcome screen for
 * administrators while the global welcome flag is set, otherwise the search screen. The welcome
 * screen receives this selector so it can call ShowLprScreen to swap itself for a fresh search
 * screen. Close passes on to whichever child screens were created. Exceptions from Init and Close
 * are tracked rather than thrown.
 */
using System.ComponentModel;
using System.Windows.Forms;
using Telvonex.EventExplorer.Properties;
using Telvonex.OptimizerCommon.Administration;
using Telvonex.OptimizerCommon.Tracking;
using VideoOS.Platform;
using VideoOS.Platform.Client;

namespace Telvonex.EventExplorer.Client
{
    [Localizable(false)]
    public partial class ExplorerWorkSpaceScreenSelector : ViewItemUserControl
    {
        /// <summary>
        /// Shared with every child screen, which reads and stores the device selection through it.
        /// </summary>
        private ExplorerWorkSpaceViewItemManager viewItemMgr;
        private ExplorerWorkSpaceWelcomeScreen welcomeScreen;
        private ExplorerWorkSpaceViewItemUserControl lprScreen;

        public ExplorerWorkSpaceScreenSelector(ExplorerWorkSpaceViewItemManager viewItemMgr)
        {
            this.viewItemMgr = viewItemMgr;
            InitializeComponent();
        }

        public override bool ShowToolbar
        {
            get { return false; }
        }

        public override void Init()
        {
            try
            {
                IUserConfigurationService userConfig = new UserConfigurationService(EnvironmentManager.Instance.MasterSite.ServerId);
                if (TelvonexEventExplorerDefinition.GlobaShowWellcomeScreen && userConfig.IsAdmin())
                {
                    welcomeScreen = new ExplorerWorkSpaceWelcomeScreen(viewItemMgr, this)
                    {
                        Dock = DockStyle.Fill,
                    };

                    Tracker.Instance.TrackEvent("Shown", "ScreenType", "Welcome");
                    Controls.Add(welcomeScreen);
                }
                else
                {
                    Tracker.Instance.TrackEvent("Shown", "ScreenType", "Search");
                    // Clearing the static flag sends any later Init in this process straight to
                    // the search screen, even for an administrator.
                    TelvonexEventExplorerDefinition.GlobaShowWellcomeScreen = false;

                    lprScreen = new ExplorerWorkSpaceViewItemUserControl(viewItemMgr)
                    {
                        Dock = DockStyle.Fill,
                    };
                    Controls.Add(lprScreen);
                }
            }
            catch (System.Exception ex)
            {
                Tracker.Instance.TrackException(ex);
            }
        }

        /// <summary>
        /// Removes the welcome screen from Controls and shows a new search screen, so its camera
        /// menu and its search take the cameras chosen on the welcome screen.
        /// </summary>
        public virtual void ShowLprScreen()
        {
            // When the welcome screen makes the first call, the field is still null and nothing is
            // closed.
            lprScreen?.Close();
            lprScreen = new ExplorerWorkSpaceViewItemUserControl(viewItemMgr) { Dock = DockStyle.Fill };
            // Clearing all controls drops the welcome screen before the new search screen is
            // added, so only one child fills the view.
            Controls.Clear();
            Controls.Add(lprScreen);
        }

        public override void Close()
        {
            try
            {
                // welcomeScreen stays set after ShowLprScreen, so it is closed here too even after
                // it has left Controls.
                if (welcomeScreen != null)
                {
                    welcomeScreen.Close();
                }

                if (lprScreen != null)
                {
                    lprScreen.Close();
                }
            }
            catch (System.Exception ex)
            {
                Tracker.Instance.TrackException(ex);
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // InitializeComponent leaves components null, so only the base disposal runs unless
            // something else assigns it.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
