/*
 * Control with one button that moves the Smart Client into playback at the time shown by the
 * playback controller named by PlaybackControllerFQID. On a click the time is read first, then
 * three messages are sent in order: switch to playback mode, show the built-in playback workspace,
 * and go to the captured time. If no controller is returned for the FQID, the current local time
 * is used. Any exception is tracked instead of reaching the UI.
 */
using Telvonex.EventExplorer.Properties;
using Telvonex.OptimizerCommon.Tracking;
using System;
using System.Linq;
using System.Windows.Forms;
using VideoOS.Platform;
using VideoOS.Platform.Client;
using VideoOS.Platform.Messaging;

namespace Telvonex.EventExplorer.Client
{
    /// <summary>
    /// User control for playback in context menu.
    /// </summary>
    public partial class LicensePlateDetails : UserControl
    {

        public LicensePlateDetails()
        {
            this.InitializeComponent();
            // The click handler is attached here rather than in the designer code, together with
            // the localized tooltip.
            this.syncPlayback.Click += this.SyncPlayback_Click;
            this.toolTip.SetToolTip(this.syncPlayback, Resources.SyncPlaybackTooltip);
        }

        /// <summary>
        /// Identifies the controller whose current playback time is copied on a click.
        /// </summary>
        public FQID PlaybackControllerFQID { get; set; }

        public PlaybackUserControl PlaybackUserControl { get; set; }

        private void SyncPlayback_Click(object sender, EventArgs e)
        {
            try
            {
                // The time is captured before any message is sent; a null controller falls back to
                // DateTime.Now.
                DateTime syncedTime = ClientControl.Instance.GetPlaybackController(this.PlaybackControllerFQID)?.PlaybackTime ?? DateTime.Now;
                this.SwitchToPlaybackMode();
                this.OpenViewsTab();
                this.SyncPlaybackTime(syncedTime);
            }
            catch (Exception err)
            {
                Tracker.Instance.TrackException(err);
            }
        }


        void SwitchToPlaybackMode()
        {
            EnvironmentManager.Instance.SendMessage(new VideoOS.Platform.Messaging.Message("SmartClient.ChangeModeCommand", VideoOS.Platform.Mode.ClientPlayback));
        }

        void OpenViewsTab()
        {
             // Finds the built-in playback workspace by its object id; if it is missing, no
             // workspace message is sent, but the time is still synced.
             var wsItem = ClientControl.Instance.GetWorkSpaceItems().FirstOrDefault(i => i.FQID.ObjectId.Equals(ClientControl.PlaybackBuildInWorkSpaceId));

            if (wsItem != null)
            {
                VideoOS.Platform.Messaging.Message msg = new VideoOS.Platform.Messaging.Message("SmartClient.ShowWorkSpaceCommand", wsItem.FQID);
                EnvironmentManager.Instance.SendMessage(msg);
            }
        }

        /// <summary>
        /// Syncs the playback time.
        /// </summary>
        /// <param name="playbackTime"></param>
        private void SyncPlaybackTime(DateTime playbackTime)
        {
            // The "Goto" playback command moves playback to the captured time.
            EnvironmentManager.Instance.SendMessage(new VideoOS.Platform.Messaging.Message("SmartClient.PlaybackCommand",
                new PlaybackCommandData
                {
                    Command = "Goto"
                    ,
                    DateTime = playbackTime
                }));
        }
    }
}
