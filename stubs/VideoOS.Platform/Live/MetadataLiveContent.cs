// Stand-in for the video management host's client SDK: only the members this plug-in calls.
using System;
using VideoOS.Platform.Data;

namespace VideoOS.Platform.Live
{
    /// <summary>
    /// One live metadata packet. BeginTime is UTC.
    /// </summary>
    public class MetadataLiveContent
    {
        internal MetadataLiveContent(DateTime beginTime, MetadataPacketContent content)
        {
            BeginTime = beginTime;
            Content = content;
        }

        public DateTime BeginTime { get; }

        public MetadataPacketContent Content { get; }
    }
}
