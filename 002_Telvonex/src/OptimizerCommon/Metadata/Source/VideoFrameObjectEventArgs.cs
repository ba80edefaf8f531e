using VideoOS.Platform;
using Telvonex.OptimizerCommon.Metadata.Analytics;
using System;

namespace Telvonex.OptimizerCommon.Metadata.Source
{
    /// <summary>
    /// <see cref="EventArgs"/> for the <see cref="MetadataParser.OnVideoFrameObject"/> event.
    /// </summary>
    public class VideoFrameObjectEventArgs : EventArgs
    {
        /// <summary>
        /// One instance for each object in a frame; the object already carries the packet and frame
        /// times.
        /// </summary>
        public VideoFrameObjectEventArgs(FrameObject frameObject, Item device, string source, object cookie)
        {
            FrameObject = frameObject;
            Device = device;
            Source = source;
            Cookie = cookie;
        }

        public FrameObject FrameObject { get; }

        public Item Device { get; }

        /// <summary>
        /// Name of the video source. Straight from the device, not mapped to <see cref="Camera.Id"/>
        /// </summary>
        public string Source { get; set; }

        public object Cookie { get; }
    }
}
