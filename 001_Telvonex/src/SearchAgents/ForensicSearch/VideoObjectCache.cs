/*
 * Collects the video objects found during a search and the per-device reports gathered along the
 * way. Objects are stored as keys of a concurrent dictionary, so duplicates are rejected. Reset
 * must run before any report call, because SearchReport is null until then. GetObjects filters the
 * stored objects by device and time overlap, then sorts them by start time.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Telvonex.OptimizerCommon.Metadata;
using Telvonex.OptimizerCommon.Metadata.VideoObjectSearch;

namespace Telvonex.SearchAgents.ForensicSearch
{
	class VideoObjectCache
	{
		/// <summary>
		/// Used as a concurrent set. The byte value carries no meaning, and uniqueness follows
		/// VideoObject's equality.
		/// </summary>
		private readonly ConcurrentDictionary<VideoObject, byte> videoObjectCollection = new ConcurrentDictionary<VideoObject, byte>();
		public SearchReport SearchReport { get; private set; }
		public int VideoObjectCount => videoObjectCollection.Count();

		/// <summary>
		/// Returns false when an equal object is already stored, leaving the stored one in place.
		/// </summary>
		public bool AddIfNotExist(VideoObject videoObject)
		{
            return videoObjectCollection.TryAdd(videoObject, 1);
		}

		public void Reset()
		{
			SearchReport = new SearchReport();
			videoObjectCollection.Clear();
		}

		/// <summary>
		/// Repeated reports for the same device are merged with DeviceReport's + operator rather
		/// than replaced.
		/// </summary>
		public void AddDeviceReport(DeviceId deviceId, DeviceReport deviceReport)
		{
			if (SearchReport.DeviceReports.ContainsKey(deviceId))
			{
				SearchReport.DeviceReports[deviceId] += deviceReport;
			}
			else
			{
				SearchReport.DeviceReports[deviceId] = deviceReport;
			}
		}

		public DeviceReport GetDeviceReport(DeviceId deviceId)
		{
			if (SearchReport.DeviceReports.ContainsKey(deviceId))
			{
				return SearchReport.DeviceReports[deviceId];
			}

			else
			{
				 // A missing device yields a new empty report that is not stored in SearchReport.
				 return new DeviceReport(null);
			}
		}

		public IEnumerable<VideoObject> GetObjects(SearchParameters searchParameters)
		{
			List<VideoObject> videoObjectsList = new List<VideoObject>();

			foreach (var deviceParameters in searchParameters.DeviceParameters)
			{
				foreach (var timeRange in deviceParameters.TimeRanges.Items)
				{
					// Keeps objects that overlap the range. For example, an object spanning 9:58
					// to 10:02 matches a range from 10:00 to 11:00. An object overlapping two
					// ranges of one device is added once per range.
					var selectedVideoObjects =
						from v in videoObjectCollection.Keys
						where v.Id.DeviceId == deviceParameters.DeviceId &&
						(v.EndTimeUtc >= timeRange.From && v.StartTimeUtc <= timeRange.To)
						select v;

					videoObjectsList.AddRange(selectedVideoObjects);
				}
			}

			// Order by start time, oldest first when ascending, newest first otherwise
            if (searchParameters.AscendingOrder)
			{
				videoObjectsList.Sort((a, b) => a.StartTimeUtc.CompareTo(b.StartTimeUtc));
			}
			else
			{
				videoObjectsList.Sort((a, b) => b.StartTimeUtc.CompareTo(a.StartTimeUtc));
			}

			return videoObjectsList;
		}
	}
}
