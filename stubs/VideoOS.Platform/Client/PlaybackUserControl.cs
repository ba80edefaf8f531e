// Stand-in for the video management host's client SDK: only the members this plug-in calls.
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace VideoOS.Platform.Client
{
    /// <summary>
    /// The playback time line; in the stand-in a blank control.
    /// </summary>
    public class PlaybackUserControl : UserControl
    {
        internal PlaybackUserControl()
        {
        }

        public bool ShowSpeedControl { get; set; }

        public bool ShowTallUserControl { get; set; }

        public bool ShowTimeSpanControl { get; set; }

        public void Init(FQID playbackControllerFQID)
        {
        }

        public void SetCameras(List<FQID> cameras)
        {
        }

        public void Close()
        {
        }
    }

    /// <summary>
    /// A playback controller's state.
    /// </summary>
    public class PlaybackController
    {
        internal PlaybackController()
        {
        }

        public DateTime PlaybackTime { get; internal set; }
    }
}
