// Stand-in for the video management host's client SDK: only the members this plug-in calls.
using System;

namespace VideoOS.Platform.Data
{
    /// <summary>
    /// One recorded frame. DateTime is UTC.
    /// </summary>
    public class JPEGData
    {
        internal JPEGData(DateTime dateTime, byte[] bytes)
        {
            DateTime = dateTime;
            Bytes = bytes;
        }

        public DateTime DateTime { get; }

        public byte[] Bytes { get; }
    }
}
