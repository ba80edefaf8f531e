/*
 * Builds metadata search parameters from a dashboard data scope for derived providers, and reads
 * through metadata readers shared by all providers given the same id. InitSharedResources has to
 * run before searching: it takes the playback and live readers from SharedMetadataReader and
 * forwards playback progress to this control. CreateSearchParameters filters the scope items,
 * keeps one camera item per metadata device and turns each camera or metadata device item into
 * DeviceParameters with its time ranges.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Telvonex.EventExplorer.Dashboard.Data;
using Telvonex.EventExplorer.Dashboard.DataSources;
using Telvonex.EventExplorer.Dashboard.DataSources.Camera;
using Telvonex.OptimizerCommon.Metadata;
using Telvonex.OptimizerCommon.Metadata.Source;
using Telvonex.OptimizerCommon.Util.Data;

using VideoOS.Platform;

namespace Telvonex.EventExplorer.Dashboard.DataProviders.Metadata
{
	internal abstract class DeviceMetadataProvider : BaseDataProviderControl, ISharedResourceDataProvider
	{
		protected DeviceMetadataProvider(Guid id, string name, IList<ColumnDefinition> columnDefinitions)
			: base(id, name, columnDefinitions)
		{ }

		protected IMetadataReader MetadataPlaybackReader { get; set; }
		protected IMetadataReader MetadataLiveReader { get; set; }

		private string sharedResourceId;

		public void InitSharedResources(string sharedId)
		{
			// Calling again with the id already set throws, while a different id fetches a new
			// pair of readers.
			if (sharedId == sharedResourceId)
				throw new InvalidOperationException("Shared resources already initialized");

			MetadataPlaybackReader = SharedMetadataReader.GetPlaybackReader(sharedId);
			MetadataLiveReader = SharedMetadataReader.GetLiveReader(sharedId);

			sharedResourceId = sharedId;

			// Each playback progress report updates Progress and notifies with false; progress
			// from the live reader is not forwarded here.
			MetadataPlaybackReader.OnProgress += (s, e) =>
			{
				Progress = e.Progress;
				NotifyNewData(false);
			};
		}

		protected SearchParameters CreateSearchParameters(IDataScope dataScope, bool isLive = false)
		{
			// In live mode only items whose time info includes now are kept; in playback mode
			// every item passes.
			var scope = dataScope.Items.Where(d => !isLive || d.TimeInfo.IncludesNow);

			// Cameras that map to the same metadata device collapse to their first item, so that
			// device is searched once; cameras without a metadata item are dropped.
			var camerasScopeItem = scope
				.Where(d => d.DataSource.Type == DataSourceTypeIds.Camera)
				.Where(d => CameraDataCache.Instance.GetMetadata(d.DataSource) != null) // For some reason it can be null
				.GroupBy(d => new DeviceId(CameraDataCache.Instance.GetMetadata(d.DataSource)))
				.Select(g => g.First());

			var metadataDevicesScopeItem = scope.Where(d => d.DataSource.Type == DataSourceTypeIds.MetadataDevice);

			return new SearchParameters(
				camerasScopeItem.Concat(metadataDevicesScopeItem).Select(c =>

				{
					return CreateDeviceParameter(c, isLive);
				}
				).Where(p => p != null).ToList(),
				isLive,
				null);
		}

		private DeviceParameters CreateDeviceParameter(IDataScopeItem dataScopeItem, bool isLive)
		{
			TimeRangeCollection timeRanges;

			// Live searches get an empty range collection, while playback copies the item's ranges
			// and cuts away everything from the current UTC time onward.
			if (isLive)
			{
				timeRanges = new TimeRangeCollection();
			}
			else
			{
				timeRanges = new TimeRangeCollection(dataScopeItem.TimeInfo.TimeRanges);
				timeRanges.Remove(new TimeRange(DateTime.UtcNow, DateTime.MaxValue.ToUniversalTime()));
			}
			var metadataItem = GetMetadataItem(dataScopeItem);

			// A null item makes this return null, and CreateSearchParameters filters such entries
			// out.
			if (metadataItem == null)
				return null;
			return new DeviceParameters(metadataItem, timeRanges);
		}

		private Item GetMetadataItem(IDataScopeItem dataScopeItem)
		{
			if (dataScopeItem.DataSource.Type == DataSourceTypeIds.Camera)
				return CameraDataCache.Instance.GetMetadata(dataScopeItem.DataSource);

			if (dataScopeItem.DataSource.Type == DataSourceTypeIds.MetadataDevice)
			{
				Guid id = new Guid(dataScopeItem.DataSource.Id);

				return Configuration.Instance.GetItem(id, Kind.Metadata);
			}

			// CreateSearchParameters only passes camera and metadata device items, so any other
			// type reaching here throws.
			throw new NotImplementedException(string.Format("Cannot get metadata item from data source type: {0}", dataScopeItem.DataSource.Type));
		}
	}
}
