using System.Collections.Concurrent;
using Telvonex.OptimizerCommon.Metadata;
using Telvonex.OptimizerCommon.Metadata.VideoObjectSearch;

namespace Telvonex.EventExplorer.Dashboard.DataSources.CacheItems
{
    /// <summary>
    /// The objects found so far in a fetch, with the per-device reports of its searches.
    /// </summary>
    internal class VideoObjectCache
    {
        private readonly ConcurrentDictionary<VideoObject, VideoObject> videoObjects = new ConcurrentDictionary<VideoObject, VideoObject>();

        public SearchReport SearchReport { get; private set; } = new SearchReport();

        public void Reset()
        {
            SearchReport = new SearchReport();
            videoObjects.Clear();
        }

        /// <summary>
        /// Returns the object already held for the same object and start (another record of it),
        /// or adds and returns the given one.
        /// </summary>
        public VideoObject AddOrMergeIfExists(VideoObject videoObject)
        {
            return videoObjects.GetOrAdd(videoObject, videoObject);
        }

        /// <summary>
        /// Repeated reports for one device are combined.
        /// </summary>
        public void AddDeviceReport(DeviceId deviceId, DeviceReport deviceReport)
        {
            SearchReport.DeviceReports[deviceId] = SearchReport.DeviceReports.TryGetValue(deviceId, out var report) ? report + deviceReport : deviceReport;
        }
    }
}
