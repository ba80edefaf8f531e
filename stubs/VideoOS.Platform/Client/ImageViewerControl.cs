// Stand-in for the video management host's client SDK: only the members this plug-in calls.
using System.Windows.Forms;

namespace VideoOS.Platform.Client
{
    /// <summary>
    /// Shows a camera's video; in the stand-in a blank control.
    /// </summary>
    public class ImageViewerControl : UserControl
    {
        internal ImageViewerControl()
        {
        }

        public FQID CameraFQID { get; set; }

        public FQID PlaybackControllerFQID { get; set; }

        public bool EnableDigitalZoom { get; set; }

        public bool EnableMouseControlledPtz { get; set; }

        public bool EnableMousePtzEmbeddedHandler { get; set; }

        public bool EnableRecordedImageDisplayedEvent { get; set; }

        public bool EnableVisibleTimeStamp { get; set; }

        public bool Selected { get; set; }

        public void Initialize()
        {
        }

        public void Connect()
        {
        }

        public void Disconnect()
        {
        }

        public void Close()
        {
        }
    }
}
