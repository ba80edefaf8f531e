// Stand-in for the video management host's client SDK: only the members this plug-in calls.
using System;

namespace VideoOS.Platform.Messaging
{
    /// <summary>
    /// Data of SmartClient.PlaybackCommand, e.g. Command "Goto" with a DateTime.
    /// </summary>
    public class PlaybackCommandData
    {
        public string Command { get; set; }

        public DateTime DateTime { get; set; }
    }
}
