// Stand-in for the video management host's client SDK: only the members this plug-in calls.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace VideoOS.Platform.Data
{
    /// <summary>
    /// A camera's recorded video as JPEG frames. Video is a renderer here: at any time the recording
    /// holds a blank 640x480 frame every 40 ms. GetAtOrBefore positions the source on the frame it
    /// returns; GetNext steps from there.
    /// </summary>
    public class JPEGVideoSource
    {
        private const long FrameTicks = 40 * TimeSpan.TicksPerMillisecond;
        private static readonly byte[] BlankFrame = EncodeBlankFrame();
        private DateTime position;

        public JPEGVideoSource(Item item)
        {
            Item = item;
        }

        public Item Item { get; }

        public void Init()
        {
        }

        public void Close()
        {
        }

        public JPEGData GetAtOrBefore(DateTime dateTime)
        {
            var ticks = (dateTime.Kind == DateTimeKind.Local ? dateTime.ToUniversalTime() : dateTime).Ticks;
            position = new DateTime(ticks - ticks % FrameTicks, DateTimeKind.Utc);
            return Current();
        }

        public JPEGData GetNext()
        {
            position = position.AddTicks(FrameTicks);
            return Current();
        }

        private JPEGData Current()
        {
            return new JPEGData(position, BlankFrame);
        }

        private static byte[] EncodeBlankFrame()
        {
            using (var bitmap = new Bitmap(640, 480))
            using (var jpeg = new MemoryStream())
            {
                bitmap.Save(jpeg, ImageFormat.Jpeg);
                return jpeg.ToArray();
            }
        }
    }
}
