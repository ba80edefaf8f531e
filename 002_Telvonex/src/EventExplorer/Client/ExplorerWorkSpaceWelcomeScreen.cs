/*
 * Shows the welcome view for the workspace, which offers a button to configure cameras and a check
 * box to switch the tab off. The constructor subscribes to theme-change messages and registers for
 * auto theming, and Close unregisters the receiver. UpdateAppearance recolors the note label at
 * creation and on each theme change. The button opens CameraListForm modally. If the manager holds
 * any device afterwards, it switches the selector to the LPR screen and clears the global
 * welcome-screen flag.
 */
using Telvonex.EventExplorer.Devices;
using Telvonex.OptimizerCommon.Tracking;
using Telvonex.OptimizerCommon.UI.Elements;
using Telvonex.OptimizerCommon.UI.Util;
using System;
using System.Windows.Forms;
using VideoOS.Platform;
using VideoOS.Platform.Client;
using VideoOS.Platform.Messaging;
using Message = VideoOS.Platform.Messaging.Message;

namespace Telvonex.EventExplorer.Client {
    public partial class ExplorerWorkSpaceWelcomeScreen : ViewItemUserControl {
        private object themeChangedReceiver;

        private ExplorerWorkSpaceViewItemManager viewItemMgr;

        private ExplorerWorkSpaceScreenSelector selector;

        public ExplorerWorkSpaceWelcomeScreen(ExplorerWorkSpaceViewItemManager viewItemMgr, ExplorerWorkSpaceScreenSelector selector) {
            themeChangedReceiver = EnvironmentManager.Instance.RegisterReceiver(ThemeChangedIndicationHandler, new MessageIdFilter(MessageId.SmartClient.ThemeChangedIndication));
            this.viewItemMgr = viewItemMgr;

            this.selector = selector;
            InitializeComponent();
            Dock = DockStyle.Fill;
            ClientControl.Instance.RegisterUIControlForAutoTheming(this);
            // Applies the current theme right away, because the handler only runs on later theme
            // changes.
            UpdateAppearance();
        }

        public override bool ShowToolbar => false;

        public override void Init() {
        }

        public override void Close() {

            EnvironmentManager.Instance.UnRegisterReceiver(themeChangedReceiver);
            themeChangedReceiver = null;
        }

        private void UpdateAppearance() {

            // The dark theme gets Grey2, and any other theme type gets Grey9.
            noteLabel.BackColor = VideoOS.Platform.ClientControl.Instance.Theme.ThemeType == ThemeType.Dark ?
             Telvonex.OptimizerCommon.UI.Util.TelvonexColors.Grey2 :
             Telvonex.OptimizerCommon.UI.Util.TelvonexColors.Grey9;
        }

        private object ThemeChangedIndicationHandler(Message message, FQID destination, FQID source) {
            UpdateAppearance();
            // Returns null, so no reply message is sent back.
            return null;
        }

        private void ConfigureCamerasButton_Click(object sender, EventArgs e) {
            CameraListForm cameraListForm = new CameraListForm(viewItemMgr);
            cameraListForm.ShowDialog();

            // If the dialog closes with an empty device list, the welcome screen stays up and the
            // flag is left unchanged.
            if (viewItemMgr.DeviceList.Count > 0) {
                selector.ShowLprScreen();
                TelvonexEventExplorerDefinition.GlobaShowWellcomeScreen = false;
            }
        }

        private void CheckBox1_CheckedChanged(object sender, EventArgs e) {

            // A checked box means the tab is turned off, so the global flag gets the inverse. For
            // example, checking the box stores false.
            TelvonexEventExplorerDefinition.GlobaEnableLprPlugin = !checkBox1.Checked;

            InfoDisplay infoDisplay = new InfoDisplay(EventExplorer.Properties.Resources.DisplayTabInfo);
            infoDisplay.ShowDialog();
        }
    }
}
