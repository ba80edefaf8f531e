// Stand-in for the video management host's client SDK: only the members this plug-in calls.
using System;

namespace VideoOS.Platform.Data
{
    /// <summary>
    /// One recorded metadata packet. DateTime is UTC.
    /// </summary>
    public class MetadataPlaybackData
    {
        internal MetadataPlaybackData(DateTime dateTime, MetadataPacketContent content)
        {
            DateTime = dateTime;
            Content = content;
        }

        public DateTime DateTime { get; }

        public MetadataPacketContent Content { get; }
    }
}
