/*
 * Runs forensic metadata searches over the chosen devices and time range and passes each match to
 * the search framework as it arrives. Both public Search overloads lead to one private Search,
 * which fills the device map, starts the VideoObjectSearcher and blocks until its report comes
 * back. The OnMatch handler, subscribed in the constructor, reads that shared map to find each
 * match's camera. After a search that was not cancelled, the report is logged and tracked, and it
 * is checked for missing analytics, which shows or hides the Smart Client notification.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Telvonex.ApplicationTracking;
using Telvonex.OptimizerCommon.Metadata;
using Telvonex.OptimizerCommon.Metadata.VideoObjectSearch;
using Telvonex.OptimizerCommon.Tracking;
using Telvonex.OptimizerCommon.UI.Elements;
using Telvonex.OptimizerCommon.Util;
using Telvonex.OptimizerCommon.Util.Data;
using Telvonex.SearchAgents.Filters;
using Telvonex.SearchAgents.Properties;
using VideoOS.Platform;
using VideoOS.Platform.Messaging;
using VideoOS.Platform.Search;
using VideoOS.Platform.Search.Errors;
using VideoOS.Platform.Search.FilterValues;
using SortOrder = VideoOS.Platform.Search.SearchSortOrder;

namespace Telvonex.SearchAgents.ForensicSearch
{
	public class ForensicSearchDefinition : SearchDefinition, IDisposable
	{
		/// <summary>
		/// Replaced as a whole by each search, never merged, and keyed by the DeviceId of each
		/// metadata item.
		/// </summary>
		private Dictionary<DeviceId, Item> metadataDeviceMap = new Dictionary<DeviceId, Item>();

		private readonly SmartClientNotification notification;

		private readonly VideoObjectSearcher videoObjectSearcher;

		private readonly Stopwatch stopwatch = new Stopwatch();

		public ForensicSearchDefinition(SearchScope searchScope)
			: base(searchScope)
		{
			notification = new SmartClientNotification(this);

			videoObjectSearcher = new VideoObjectSearcher();
			// Subscribed once, so every search run by this instance reports its matches through
			// the same handler.
			videoObjectSearcher.OnMatch += VideoObjectSearcher_OnMatch;
		}

		public override void Close()
		{
			notification.Hide();
			base.Close();
		}
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
			{
				notification.Dispose();
			}
		}

		protected override void Search(
			Guid sessionId,
			DateTime from,
			DateTime to,
			IEnumerable<Item> items,
			CancellationToken ct)
		{
			Search(sessionId, from, to, items, ascendingOrder: false, ct: ct);
		}

		protected override void Search(SearchInput searchInput, CancellationToken ct)
		{
			// Only the sort order values 2 and 4 give an ascending search; every other value
			// searches in descending order.
			var ascendingOrder = searchInput.SortOrder == (SortOrder)2 || searchInput.SortOrder == (SortOrder)4;
			Search(searchInput.SessionId, searchInput.From, searchInput.To, searchInput.Items, ascendingOrder, ct);
		}

		private void Search(
			Guid sessionId,
			DateTime from,
			DateTime to,
			IEnumerable<Item> items,
			bool ascendingOrder,
			CancellationToken ct)
		{
			// Read by the delayed continuation below. It is cleared only after the report returns,
			// so an exception leaves it true.
			var isSearchPending = false;
			try
			{
				isSearchPending = true;
				// Two seconds after the start, the notification is hidden if the search is still
				// running; the continuation is neither awaited nor cancelled.
				Task.Delay(TimeSpan.FromSeconds(2))
					.ContinueWith(_ =>
					{
						if (isSearchPending)
						{
							notification.Hide();
						}
					});

				var timeRange = new TimeRange(from, to);
				var metadataDevices = DeviceItem.GetMetadataDevices(items);

				var searchParameters = new SearchParameters(metadataDevices, timeRange, ascendingOrder, sessionId);

				// Filled before the searcher starts because OnMatch looks up each match's device
				// here. ToDictionary throws if two items share a DeviceId, and that exception
				// lands in the catch below.
				metadataDeviceMap = metadataDevices
					.ToDictionary(d => new DeviceId(d), d => d);

				LoggerRegistryConfig.Log.Info(
					$"New forensic search: [{timeRange}] Active filters: {GetActiveFiltersString()}");
				stopwatch.Restart();
				// Result blocks this thread until the searcher finishes; a failure arrives wrapped
				// in an AggregateException.
				var searchReport = videoObjectSearcher.StartAsync(searchParameters, SearchCriteria, ct).Result;
				stopwatch.Stop();
				isSearchPending = false;

				// Tracking and the configuration check run only for searches that were not
				// cancelled; after cancellation the report is only logged at debug level.
				if (!ct.IsCancellationRequested)
				{
					TrackSearch(timeRange, searchReport, videoObjectSearcher.MatchCount);
					LoggerRegistryConfig.Log.Info($"Forensic search complete ({stopwatch.Elapsed:hh\\:mm\\:ss})."
						+ $" Total matches: {videoObjectSearcher.MatchCount} {searchReport}");

					CheckForConfigurationProblemsAsync(searchReport)
						.Track(Tracker.Instance, "Check For Metadata Configuration Problems");
				}
				else
				{
					LoggerRegistryConfig.Log.Debug($"Intermediate search report ({stopwatch.Elapsed:hh\\:mm\\:ss}): "
						+ $"{searchReport}");
				}
			}
			catch (Exception e)
			{
				// Flattening means the tracked error and the error sent to the framework carry the
				// first underlying exception instead of the wrapper.
				if (e is AggregateException aggregateException)
				{
					e = aggregateException.Flatten().InnerException;
				}
				Tracker.Instance.TrackError("Metadata Search Error", e);
				FireErrorOccurredEvent(sessionId, new OptimizerSearchError(e));
			}
		}
		[Localizable(false)]
		private string GetActiveFiltersString()
		{
			var sb = new StringBuilder();
			foreach (var item in GetActiveFiltersAndValues())
			{
				sb.Append($"<{item.Key} = {item.Value}>");
			}
			return sb.Length > 0
				? sb.ToString()
				: "<none>";
		}

		/// <summary>
		/// Used by both logging and tracking. Filters are visited in list order, and Add would
		/// throw if two listed filters had the same FilterType.
		/// </summary>
		private IDictionary<SearchFilterType, string> GetActiveFiltersAndValues()
		{
			var filters = new Dictionary<SearchFilterType, string>();

			foreach (var filter in ForensicSearchFilterList.GetList())
			{
				var values = SearchCriteria.GetFilterValues(filter);
				if (values.Any())
				{
					filters.Add(filter.FilterType, string.Join(" | ", values.Select(v => filter.GetDisplayValue(v))));
				}
			}

			return filters;
		}

		[Localizable(false)]
		private void TrackSearch(
			TimeRange timeRange,
			SearchReport searchReport,
			int matchCount)
		{
			// A failure while building the event is tracked as an error and never reaches the
			// search itself.
			try
			{
				var trackingFilters = "{";
				trackingFilters += string.Join(",",
					GetActiveFiltersAndValues().Select(f => $"\"{f.Key}\":\"{f.Value}\""));
				trackingFilters += "}";

				// IsAnalytics and the Has* flags are true when at least one device returned data
				// or that attribute. ObjectsPerHour averages each device's object count per
				// searched hour and counts a device with no searched time as 0; for example, 120
				// objects over 2 h plus one empty device gives (60 + 0) / 2 = 30.
				Tracker.Instance.TrackEvent(
					"Forensic Search",
					new Dictionary<string, string>()
					{
						{ "IsAnalytics", searchReport.DeviceReports.Any(d => !d.Value.DataRanges.IsEmpty).ToString() },
						{ "Filters", trackingFilters },
						{
							"HasObjectType",
							searchReport.DeviceReports
								.Any(d => d.Value.DetectedObjectAttributes
									.HasFlag(ObjectAttribute.ObjectType)).ToString()
						},
						{
							"HasVehicleType",
							searchReport.DeviceReports
								.Any(d => d.Value.DetectedObjectAttributes
									.HasFlag(ObjectAttribute.VehicleType)).ToString()
						},
						{
							"HasColor",
							searchReport.DeviceReports
								.Any(d => d.Value.DetectedObjectAttributes
									.HasFlag(ObjectAttribute.Color)).ToString()
						}
					},
					new Dictionary<string, double>()
					{
						{ "DeviceCount", searchReport.DeviceReports.Count },
						{ "TimeRangeDays", timeRange.Duration.TotalDays },
						{
							"ObjectsPerHour",
							searchReport.DeviceReports.Count > 0
								? searchReport.DeviceReports
									.Average(d => d.Value.SearchedRanges.Duration.Ticks > 0L
										? d.Value.ObjectCount / d.Value.SearchedRanges.Duration.TotalHours
										: 0)
								: 0
						},
						{
							"ObjectsPerMatch", matchCount > 0
								? searchReport.DeviceReports.Sum(d => d.Value.ObjectCount) / matchCount
								: 0
						}
					});
			}
			catch (Exception e)
			{
				Tracker.Instance.TrackError("Forensic Search Tracking Error", e);
			}
		}
		[Localizable(false)]
		private Guid MakeResultId(SourceObjectId sourceObjectId, DateTime triggerTime)
		{
			// The key joins the source object id with the trigger time formatted to whole seconds,
			// so the same object at the same second always produces the same key.
			return HashUtil.GetGuid($"ForensicSearch:{sourceObjectId}:{triggerTime:s}");
		}

		private Task CheckForConfigurationProblemsAsync(SearchReport searchReport)
		{
			var objectTypeFilterValue =
				GetFilterValues(SearchFilterType.ObjectType).Cast<SelectionFilterValue>();
			var colorFilterValue =
				GetFilterValues(SearchFilterType.VehicleColor).Cast<SelectionFilterValue>();

			var notificationText = string.Empty;

			// Only the first problem found is reported. The order is: no device reports, then any
			// device without data, then the attribute the active filter needs.
			if (searchReport.DeviceReports.Count == 0)
			{
				notificationText = Resources.DevicesHaveNoMetadata;
			}
			else if (searchReport.DeviceReports.Any(d => d.Value.DataRanges.IsEmpty))
			{
				notificationText = Resources.WarningAnalyticsMissing;
			}
			else
			{
				// The color check runs only when no object type filter is set. When one is set, a
				// missing ObjectType attribute on any device takes precedence over a missing
				// VehicleType.
				if (objectTypeFilterValue.Any())
				{
					var vehicleTypeExist = objectTypeFilterValue.SelectMany(t => t.SelectedIds)
						.Any(ForensicSearchFilterList.IsVehicleTypeId);

					if (searchReport.DeviceReports.Any(d => !d.Value.DetectedObjectAttributes.HasFlag(ObjectAttribute.ObjectType)))
					{
						notificationText = Resources.WarningObjectTypeMissing;
					}
					else if (vehicleTypeExist)
					{
						if (searchReport.DeviceReports.Any(d =>
							!d.Value.DetectedObjectAttributes.HasFlag(ObjectAttribute.VehicleType)))
						{
							notificationText = Resources.WarningVehicleTypeMissing;
						}
					}
				}
				else if (colorFilterValue.Any())
				{
					if (searchReport.DeviceReports.Any(d =>
						!d.Value.DetectedObjectAttributes.HasFlag(ObjectAttribute.Color)))
					{
						notificationText = Resources.WarningColorAttributesMissing;
					}
				}
			}

			// Empty text means no problem was found, so a warning left over from an earlier search
			// is hidden.
			if (!string.IsNullOrEmpty(notificationText))
			{
				notification.Show(string.Format(Resources.FsErrorNotification, notificationText),
					SmartClientMessageDataType.Warning);
			}
			else
			{
				notification.Hide();
			}
			return Task.CompletedTask;
		}

		private IReadOnlyCollection<FilterValueBase> GetFilterValues(SearchFilterType type)
		{
			// A type that is not in the filter list yields an empty collection, so the caller's
			// casts and Any checks see no values.
			var filter = ForensicSearchFilterList.GetList().FirstOrDefault(f => f.FilterType == type);
			return filter != null
				? SearchCriteria.GetFilterValues(filter)
				: new List<FilterValueBase>();
		}

		private void VideoObjectSearcher_OnMatch(object sender, VideoObjectsFoundEventArgs e)
		{
			foreach (var videoObject in e.VideoObjects)
			{
				var triggerTime = videoObject.StartTimeUtc;
				var resultId = MakeResultId(videoObject.Id, triggerTime);
				// The lookup depends on the map of the current search; a device missing from it
				// makes the indexer throw KeyNotFoundException out of this handler.
				var relatedCamera = DeviceItem.GetFirstRelatedCamera(metadataDeviceMap[videoObject.Id.DeviceId]);
				var searchResult = new ForensicSearchResultData(resultId, videoObject, relatedCamera);
				// Each object is sent as its own one-element batch. The cookie must hold a boxed
				// Guid, or the cast throws.
				FireSearchResultsReadyEvent((Guid)e.Cookie, new[] { searchResult });
			}
		}
	}
}
