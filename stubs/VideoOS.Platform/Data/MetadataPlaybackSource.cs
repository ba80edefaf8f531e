// Stand-in for the video management host's client SDK: only the members this plug-in calls.
using System;
using System.Collections.Generic;
using System.Linq;
using VideoOS.Platform.StandIn;

namespace VideoOS.Platform.Data
{
    /// <summary>
    /// Walks a metadata device's recording in time order. Each Get positions the source on the
    /// packet it returns (or past either end, returning null); GetNext and GetPrevious step from
    /// there. Times of kind Local are converted to UTC; other times are taken as UTC.
    /// </summary>
    public class MetadataPlaybackSource
    {
        private List<MetadataPlaybackData> packets = new List<MetadataPlaybackData>();
        private int position = -1;

        public MetadataPlaybackSource(Item item)
        {
            Item = item;
        }

        public Item Item { get; }

        public void Init()
        {
            packets = MetadataRecording.Read(Item.FQID.ObjectId).OrderBy(p => p.DateTime).ToList();
            position = -1;
        }

        public void Close()
        {
            packets = new List<MetadataPlaybackData>();
        }

        /// <summary>
        /// The first packet at or after the time.
        /// </summary>
        public MetadataPlaybackData GetNext(DateTime dateTime)
        {
            var time = Utc(dateTime);
            position = packets.FindIndex(p => p.DateTime >= time);
            if (position < 0)
            {
                position = packets.Count;
            }
            return Current();
        }

        public MetadataPlaybackData GetNext()
        {
            position = Math.Min(position + 1, packets.Count);
            return Current();
        }

        /// <summary>
        /// The last packet at or before the time.
        /// </summary>
        public MetadataPlaybackData GetAtOrBefore(DateTime dateTime)
        {
            var time = Utc(dateTime);
            position = packets.FindLastIndex(p => p.DateTime <= time);
            return Current();
        }

        public MetadataPlaybackData GetPrevious()
        {
            position = Math.Max(position - 1, -1);
            return Current();
        }

        private MetadataPlaybackData Current()
        {
            return position >= 0 && position < packets.Count ? packets[position] : null;
        }

        private static DateTime Utc(DateTime dateTime)
        {
            return dateTime.Kind == DateTimeKind.Local ? dateTime.ToUniversalTime() : DateTime.SpecifyKind(dateTime, DateTimeKind.Utc);
        }
    }
}
