using Telvonex.OptimizerCommon.Tracking;
using System;
using System.Linq;
using VideoOS.Platform;
using VideoOS.Platform.Client;

namespace Telvonex.EventExplorer.Client {
    /// <summary>
    /// This is the class that must be implemented and must have the unique GUID and name.
    /// 
    /// If you only have one OptionsDialog you do not need more.
    /// </summary>

    public class TelvonexOptionsDialogPlugin : OptionsDialogPlugin, IDisposable {
        /// <summary>
        /// Returns the unique GUID for the OptionsDialogPlugin
        /// </summary>
        public override Guid Id {
            get {
                // The client identifies this options page by this GUID, so it must stay unique and
                // unchanged.
                return TelvonexEventExplorerDefinition.TelvonexEventExplorerOptionsDialog;
            }
        }

        /// <summary>
        /// Returns the name/title shown in the Options Dialog.
        /// When implementing more than one OptionsDialog make sure your put your organization's name in front of your name.
        /// Ex. "OrgName: Name of options item".
        /// </summary>
        public override string Name {
            get {
                return Properties.Resources.OptionPageName;
                }
        }

        /// <summary>
        /// Init() is called when the SmartClient starts. Since you don't know which use will select your dialog in the Options Dialog,
        /// it is important to call FireRequestOptions() from the UserControl. Remember that in Init() no static objects in SmartClient is ready.
        /// </summary>
        public override void Init() {
        }

        /// <summary>
        /// Close() is called when the SmartClient is closing. No reference to SmartClient components should be issued after Close().
        /// </summary>
        public override void Close() {
            // Setting the field to null means a later Dispose skips the control instead of
            // disposing it a second time.
            userControl?.Dispose();
            userControl= null;
        }

        /// <summary>
        /// Holds the most recently generated control. SaveChanges reads from it, so a control must
        /// be generated before a save.
        /// </summary>
        TelvonexOptionsDialogUserControl userControl = null;

        /// <summary>
        /// Generates a user control inherited from OptionsDialogUserControl
        /// </summary>
        /// <returns>OptionsDialogUserControl</returns>
        /// 
        public override OptionsDialogUserControl GenerateUserControl() {
            // On failure the exception is tracked and null is returned instead of passing the
            // exception into the client.
            try {
                userControl = new TelvonexOptionsDialogUserControl();
                return userControl;
            } catch (Exception ex) {

                Tracker.Instance.TrackException(ex);

                return null;
            }
        }
        /// <summary>
        /// This is called when the user presses OK, apply, or the next tab. Here
        /// you must make sure that your internal state and the server are updated correctly.
        /// Return false if unsuccessful, and the communication with the administrator may be started again by the options dialog.
        /// </summary>
        /// <returns>true if successful</returns>
        public override bool SaveChanges() {
            // Any exception from Save, including one from a control that was never generated, is
            // tracked and returned as false so the dialog can retry.
            try {
                userControl.Save();
                return true;
            } catch (Exception ex) {

                Tracker.Instance.TrackException(ex);

                return false;
            }
        }

        /// <summary>
        /// Return a possible error happened in SaveOptions()
        /// </summary>
        /// <returns></returns>
        public override String GetLastSaveError() {
            // Always empty. Save failures go only to the tracker.
            return string.Empty;
        }

        public void Dispose() {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only the managed user control is released. When disposing is false, nothing is done.
        /// </summary>
        protected virtual void Dispose(bool disposing) {
            if (disposing && userControl != null) {
                userControl.Dispose();
            }
        }
    }
}
