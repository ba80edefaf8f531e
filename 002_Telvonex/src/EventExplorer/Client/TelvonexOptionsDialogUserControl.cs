/*
 * Options page with three check boxes bound to global settings. Init copies the globals into the
 * boxes and remembers them. Save writes the export setting every time. It writes the LPR tab,
 * welcome screen and speed search globals only when the first or second box differs from its
 * remembered value. It then refreshes the remembered values and shows the info dialog on the first
 * such change.
 */
using Telvonex.OptimizerCommon.Tracking;
using Telvonex.OptimizerCommon.UI.Elements;
using System;
using VideoOS.Platform.Client;

namespace Telvonex.EventExplorer.Client {

    public partial class TelvonexOptionsDialogUserControl : OptionsDialogUserControl {

        /// <summary>
        /// These fields hold the values loaded in Init or last saved. Save compares them with the
        /// check boxes to detect a change.
        /// </summary>
        private bool enableLprPlugin;

        private bool enableSpeedSearch;

        private bool includePluginsInExports;

        /// <summary>
        /// Limits the info dialog to once per control instance, even if Save detects several
        /// changes.
        /// </summary>
        private bool messageBoxShown;

        public TelvonexOptionsDialogUserControl() {
            InitializeComponent();
        }

        public override void Init() {
            try {
                lpTabCheckBox.Checked = TelvonexEventExplorerDefinition.GlobaEnableLprPlugin;
                enableLprPlugin = lpTabCheckBox.Checked;

                speedSearchCheckBox.Checked = TelvonexEventExplorerDefinition.GlobalShowSpeedSearch;
                enableSpeedSearch = speedSearchCheckBox.Checked;

                includePluginsInExportsCheckBox.Checked = TelvonexEventExplorerDefinition.GlobalIncludePluginsInExports;
                includePluginsInExports = includePluginsInExportsCheckBox.Checked;
            } catch (Exception ex) {

                // On failure the exception is tracked and the boxes keep whatever values were set
                // before the throw.
                Tracker.Instance.TrackException(ex);
            }
        }

        public void Save() {
            TelvonexEventExplorerDefinition.GlobalIncludePluginsInExports = includePluginsInExportsCheckBox.Checked;

            // For example, if the LPR box was loaded as true and the user unchecks it, the
            // comparison differs and the three globals are rewritten.
            bool changed = enableLprPlugin != lpTabCheckBox.Checked || enableSpeedSearch != speedSearchCheckBox.Checked;
            if (changed) {
                TelvonexEventExplorerDefinition.GlobaEnableLprPlugin = lpTabCheckBox.Checked;
                // The welcome flag follows the LPR box, so turning the tab back on brings the
                // welcome screen back.
                TelvonexEventExplorerDefinition.GlobaShowWellcomeScreen = lpTabCheckBox.Checked;
                TelvonexEventExplorerDefinition.GlobalShowSpeedSearch = speedSearchCheckBox.Checked;
                enableLprPlugin = lpTabCheckBox.Checked;
                enableSpeedSearch = speedSearchCheckBox.Checked;

                if (!messageBoxShown) {
                    InfoDisplay infoDisplay = new InfoDisplay(Properties.Resources.DisplayTabInfo);
                    infoDisplay.ShowDialog();
                    messageBoxShown = true;
                }
            }
        }
    }
}
