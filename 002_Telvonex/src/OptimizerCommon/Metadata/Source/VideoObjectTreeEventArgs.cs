using VideoOS.Platform;
using Telvonex.OptimizerCommon.Metadata.Analytics;
using System;

namespace Telvonex.OptimizerCommon.Metadata.Source
{
    /// <summary>
    /// <see cref="EventArgs"/> for the <see cref="MetadataParser.OnVideoObjectTree"/> event.
    /// </summary>
    public class VideoObjectTreeEventArgs : EventArgs
    {
        /// <summary>
        /// Raised for the first object tree of a frame only.
        /// </summary>
        public VideoObjectTreeEventArgs(ObjectTree objectTree, Item device, string source, object cookie)
        {
            ObjectTree = objectTree;
            Device = device;
            Source = source;
            Cookie = cookie;
        }

        public ObjectTree ObjectTree { get; }

        public Item Device { get; }

        /// <summary>
        /// Name of the video source. Straight from the device, not mapped to <see cref="Camera.Id"/>
        /// </summary>
        public string Source { get; set; }

        public object Cookie { get; }
    }
}
