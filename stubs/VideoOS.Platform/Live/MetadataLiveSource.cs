// Stand-in for the video management host's client SDK: only the members this plug-in calls.
using System;
using System.Threading;
using VideoOS.Platform.StandIn;

namespace VideoOS.Platform.Live
{
    public delegate void LiveContentEventHandler(MetadataLiveSource sender, MetadataLiveContent e);

    /// <summary>
    /// Live metadata of one device: the packets appended to its recording after Init. The file is
    /// read every second; while LiveModeStart is set, each new packet raises LiveContentEvent on a
    /// pool thread, in file order, with this source as sender.
    /// </summary>
    public class MetadataLiveSource
    {
        private volatile bool open;
        private int polling;
        private Timer timer;
        private int delivered;

        public MetadataLiveSource(Item item)
        {
            Item = item;
        }

        public event LiveContentEventHandler LiveContentEvent;

        public bool LiveModeStart { get; set; }

        internal Item Item { get; }

        public void Init()
        {
            delivered = MetadataRecording.Read(Item.FQID.ObjectId).Count;
            open = true;
            timer = new Timer(Poll, null, 1000, 1000);
        }

        /// <summary>
        /// Does not wait for a poll under way, which may still raise its current event.
        /// </summary>
        public void Close()
        {
            open = false;
            timer?.Dispose();
            timer = null;
        }

        private void Poll(object state)
        {
            if (Interlocked.Exchange(ref polling, 1) == 1)
            {
                return;
            }
            try
            {
                if (!open || !LiveModeStart)
                {
                    return;
                }
                var packets = MetadataRecording.Read(Item.FQID.ObjectId);
                while (open && delivered < packets.Count)
                {
                    var packet = packets[delivered++];
                    LiveContentEvent?.Invoke(this, new MetadataLiveContent(packet.DateTime, packet.Content));
                }
            }
            catch (Exception)
            {
                // A handler failure or an unreadable file waits for the next poll.
            }
            finally
            {
                polling = 0;
            }
        }
    }
}
