/*
 * Hosts the tab's WinForms content and picks, on each Init, between a welcome screen and the
 * search view. The welcome screen appears only when the stored option is on and the current user
 * is an admin; otherwise the search view appears. ShowLprScreen later swaps the search view in.
 * Init clears the existing controls first, so each call replaces the screen rather than stacking a
 * second one. Communication or API failures show an error control whose refresh runs Init again,
 * cancellations are ignored, and other errors are only tracked. Close forwards to whichever child
 * screens were created.
 */
using VideoOS.Platform;
using VideoOS.Platform.Client;
using Telvonex.OptimizerCommon.Administration;
using System.Windows.Forms;
using System.ComponentModel;
using Telvonex.LoggerRegistryConfig;
using Telvonex.EventExplorer.Client;
using Telvonex.OptimizerCommon.Tracking;

namespace Telvonex.EventExplorer.LpTab
{
    public class LpTabUserControl : ExplorerWorkSpaceScreenSelector
    {
        /// <summary>
        /// Shared manager handed to every child screen this control creates.
        /// </summary>
        private LpTabViewItemManager viewItemMgr;
        private WindowInformation windowInformation;
        private ExplorerWorkSpaceWelcomeScreen welcomeScreen;
        private ExplorerWorkSpaceViewItemUserControl searchControl;
        private IContainer components = null;

        public LpTabUserControl(LpTabViewItemManager viewItemMgr, WindowInformation windowInformation)
          : base(viewItemMgr)
        {
            this.viewItemMgr = viewItemMgr;
            this.windowInformation = windowInformation;
            this.InitializeComponent();
        }

        public void Init(WindowInformation windowInformation)
        {
            try
            {
                // Clearing first matters because Init runs again from the error control's refresh,
                // and that run must remove the error control before adding a new screen.
                this.Controls.Clear();
                IUserConfigurationService userConfigurationService = new UserConfigurationService(EnvironmentManager.Instance.MasterSite.ServerId);
                // Both conditions must hold, so a non-admin user gets the search view even when
                // the welcome option is on.
                if (TelvonexEventExplorerDefinition.SearchOptionsStore.Options.ShowWellcomeScreen && userConfigurationService.IsAdmin())
                {
                    this.welcomeScreen = new ExplorerWorkSpaceWelcomeScreen(this.viewItemMgr, this);
                    this.welcomeScreen.Dock = DockStyle.Fill;
                    Tracker.Instance.TrackEvent("Shown", "ScreenType", "Welcome");
                    this.Controls.Add(this.welcomeScreen);
                }
                else
                {
                    Tracker.Instance.TrackEvent("Shown", "ScreenType", "Search");
                    // Choosing the search view turns the welcome option off, including when the
                    // reason was a non-admin user.
                    TelvonexEventExplorerDefinition.SearchOptionsStore.Options.ShowWellcomeScreen = false;
                    this.searchControl = new ExplorerWorkSpaceViewItemUserControl(this.viewItemMgr);
                    this.searchControl.Dock = DockStyle.Fill;
                    this.Controls.Add(this.searchControl);
                }
            }
            catch (System.Exception ex)
            {
                // Only one level is unwrapped so a task failure is classified by its cause; for
                // example, an AggregateException wrapping a SocketException lands in the
                // communication branch.
                if (ex is System.AggregateException && ex.InnerException != null)
                {
                    ex = ex.InnerException;
                }

                if (ex is System.Threading.Tasks.TaskCanceledException)
                {
                    //Drop it - The task was requested to cancel. Probably canceled by user actions.
                }
                else if (ex is MIPException ||
                         ex is System.Net.Http.HttpRequestException ||
                         ex is System.Net.Sockets.SocketException)
                {
                    Log.Error("Communication or API error when trying to init LP tab.", ex);
                    LpTabErrorUserControl errorUserControl = new LpTabErrorUserControl();
                    errorUserControl.ErrorInfo = ex.Message;
                    // The refresh handler captures this call's windowInformation argument and
                    // re-runs Init, which clears this error control before showing a screen.
                    errorUserControl.RefreshRequested += (s, e) => { this.Init(windowInformation); };
                    errorUserControl.Dock = DockStyle.Fill;
                    this.Controls.Add(errorUserControl);
                }
                else
                {
                    // Nothing is added here, so after the earlier Clear the control may be left
                    // empty.
                    Tracker.Instance.TrackException(ex);
                }
            }
        }

        public override void ShowLprScreen()
        {
            // Replaces whatever is shown, such as the welcome screen, with a fresh search view;
            // welcomeScreen keeps its reference, so Close still closes it.
            this.Controls.Clear();
            this.searchControl = new ExplorerWorkSpaceViewItemUserControl(this.viewItemMgr);
            this.searchControl.Dock = DockStyle.Fill;
            this.Controls.Add(this.searchControl);
        }

        public override void Close()
        {
            try
            {
                // Either screen may be null because Init builds only one of them; an exception
                // from the first Close skips the second.
                this.welcomeScreen?.Close();
                this.searchControl?.Close();
            }
            catch (System.Exception ex)
            {
                Tracker.Instance.TrackException(ex);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.components?.Dispose();
            }

            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LpTabUserControl));
            this.SuspendLayout();
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Transparent;
            this.Name = "LpTabViewItemUserControl";
            this.ResumeLayout(false);
        }
    }
}
