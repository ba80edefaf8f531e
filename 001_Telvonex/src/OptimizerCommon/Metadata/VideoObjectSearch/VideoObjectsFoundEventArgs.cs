/*
 * Carries the video objects found plus the cookie the search or packet supplied. The single-object
 * constructor wraps its object in a one-element list, which is how the reader raises each closed
 * object.
 */
using System;
using System.Collections.Generic;
using VideoOS.Platform;

namespace Telvonex.OptimizerCommon.Metadata.VideoObjectSearch
{
    internal class VideoObjectsFoundEventArgs : EventArgs
    {
        public VideoObjectsFoundEventArgs(IEnumerable<VideoObject> videoObjects, object cookie)
        {
            VideoObjects = videoObjects;
            Cookie = cookie;
        }
        public VideoObjectsFoundEventArgs(VideoObject videoObject, object cookie)
        {
            VideoObjects = new List<VideoObject> { videoObject };
            Cookie = cookie;
        }

        public IEnumerable<VideoObject> VideoObjects { get; }

        public object Cookie { get; }
    }
}
