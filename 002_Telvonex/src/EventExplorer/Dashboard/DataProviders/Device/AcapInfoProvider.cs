/*
 * Builds a live dashboard table of the applications installed on cameras, with one row per
 * application and camera channel showing the application's identifier and whether it is running. A
 * fetch asks the device state service about the channel-0 cameras in scope. It then resets the
 * data and opens a short-lived AcapInfoService, which reads each online device's list from cache
 * or from the device. Each list is copied onto every camera channel of that device that is in
 * scope. In live mode a background loop repeats the update after every liveUpdateInterval until
 * the token is cancelled.
 */
using Telvonex.OptimizerCommon.Tracking;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Telvonex.ApplicationTracking;
using Telvonex.EventExplorer.Dashboard.Data;
using Telvonex.EventExplorer.Dashboard.DataSources;
using Telvonex.EventExplorer.Dashboard.DataSources.Camera;
using Telvonex.EventExplorer.Properties;
using Telvonex.LoggerRegistryConfig;
using Telvonex.OptimizerCommon.DriverCommands;
using Telvonex.OptimizerCommon.Persistence.DeviceData;
using Telvonex.OptimizerCommon.Persistence.DeviceData.Data;
using Telvonex.OptimizerCommon.Util.DeviceState;
using Telvonex.OptimizerCommon.Vapix.Applications;
using VideoOS.Platform;

namespace Telvonex.EventExplorer.Dashboard.DataProviders.Device
{
	internal class AcapInfoProvider : BaseDataProviderControl
	{
		#region DataProviderKeys

		[Localizable(false)]
		private const string AcapNumberKey = "acap-number";

		[Localizable(false)]
		private const string AcapStatusKey = "acap-status";

		#endregion DataProviderKeys

		#region ColumnDefinitions

		public static ColumnDefinition AcapNumberColumn => new ColumnDefinition(AcapNumberKey,
			typeof(string), Resources.DataProviderAcapInfoColumnApplicationId);

		/// <summary>
		/// Status cells only ever hold one of these three localized texts, which
		/// CreateRowCellValues picks, so each has a color hint.
		/// </summary>
		public static ColumnDefinition AcapStatusColumn => new ColumnDefinition(AcapStatusKey,
			typeof(string), Resources.DataProviderAcapInfoColumnStatus,
			knownValues: new List<KnownValueInfo>
			{
				new KnownValueInfo(Resources.DataProviderAcapInfoColumnStatusActive, ColorHint.Green),
				new KnownValueInfo(Resources.DataProviderAcapInfoColumnStatusInactive, ColorHint.Red),
				new KnownValueInfo(Resources.DataProviderAcapInfoColumnStatusNoInfo, ColorHint.Grey)
			});

		#endregion ColumnDefinitions

		public AcapInfoProvider()
			: base(new Guid("5A49A916-F328-4258-9A38-D26182BC0265"),
				   Resources.DataProviderAcapInfoName,
				   new List<ColumnDefinition> { AcapNumberColumn, AcapStatusColumn })
		{
		}

		#region BaseDataProviderControl implementation

		public override IList<Guid> SupportedDataSourceTypes => new[] { DataSourceTypeIds.Camera }.ToList();

		public override DataProviderCapabilities Capabilities => DataProviderCapabilities.Live;

		protected override async Task HandleFetchAsync(IDataScope dataScope, DataProviderOptions options, CancellationToken ct) {
			// The initial rows are stamped with the latest end of any item's time range; Max
			// throws if the scope has no items.
			var timestamp = dataScope.Items.Max(i => i.TimeInfo.TimeRanges.To);
			await UpdateStateAsync(dataScope, timestamp, false, ct);

			if (options.HasFlag(DataProviderOptions.Live)) {
				// The loop is not awaited, so the fetch returns after the first load, and loop
				// failures are reported through Track instead of reaching the caller.
				RunLiveUpdatesAsync(dataScope, ct).Track(Tracker.Instance, "Fetch live ACAP data failed");
			}
		}

		/// <summary>
		/// The loop waits before each refresh, so the first live update comes one interval after
		/// the initial load and is stamped with the current UTC time.
		/// </summary>
		private async Task RunLiveUpdatesAsync(IDataScope dataScope, CancellationToken ct) {
			while (!ct.IsCancellationRequested) {
				await Task.Delay(liveUpdateInterval, ct);

				try {
					await UpdateStateAsync(dataScope, DateTime.UtcNow, true, ct);
				} catch (OperationCanceledException) {
					// Ignore cancellation
				} catch (Exception e) {
					// Other errors are reported without ending the loop, so the next interval
					// tries again.
					NotifyLiveDataError(e);
				}
			}
		}

		private async Task UpdateStateAsync(IDataScope dataScope, DateTime timestamp, bool isLive, CancellationToken ct) {
			// Only items whose range includes now and that resolve to a cached camera on channel 0
			// are queried.
			var mainCameras = dataScope.Items
									   .Where(i => i.TimeInfo.IncludesNow)
									   .Select(i => CameraDataCache.Instance.GetCamera(i.DataSource))
									   .Where(c => c != null)
									   .Where(c => IsMainCamera(c));

			var deviceStates = await GetDeviceStatesAsync(mainCameras, ct);
			// If devices were queried but none has a known status, the update fails; an empty
			// state list passes and yields no rows.
			if (deviceStates.Any()) {
				if (deviceStates.All(d => d.DeviceStatus == DeviceStatus.Unknown)) {
					throw new DataProviderException("Device status cannot be determined");
				}
			}

			// This is reached only after the status check passes, so a thrown
			// DataProviderException skips the reset.
			ResetData();

			// A new service is made per update and disposed in finally, which starts a cache flush
			// even after failure or cancellation.
			var acapStateService = await AcapInfoService.InitAsync(maxCacheValueAge);
			try {
				await UpdateAcapStatesAsync(mainCameras, deviceStates, dataScope.Items.Select(i => i.DataSource), timestamp, isLive, acapStateService, ct);
			} finally {
				acapStateService.Dispose();
			}

			NotifyNewData(isLive);
		}

		private async Task UpdateAcapStatesAsync(IEnumerable<Item> mainCameras, IEnumerable<FqidState> deviceStates, IEnumerable<IDataSource> dataSources,
										   DateTime timestamp, bool isLive, IAcapInfoService acapInfoService, CancellationToken ct) {
			foreach (var deviceState in deviceStates) {
				ct.ThrowIfCancellationRequested();

				var mainCamera = mainCameras.First(c => c.FQID.Equals(deviceState.Fqid));

				// Disabled or not-online devices are not contacted; their empty list gives one
				// no-info row per channel.
				var acapInfos = deviceState.IsDisabled || (deviceState.DeviceStatus != DeviceStatus.Online)
					? new List<AcapInfo>()
					: await acapInfoService.GetAcapInfoAsync(mainCamera, ct);

				var dataSource = dataSources.First(s => s.Id == mainCamera.FQID.ObjectId.ToString());
				// Example: a device whose channels 0 and 1 are both in scope, with two
				// applications, yields four rows; channels outside the scope are skipped.
				foreach (var deviceCamera in CameraDataCache.Instance.GetAllDevices(dataSource).Where(d => d.FQID.Kind == Kind.Camera)) {
					var cameraDataSource = dataSources.FirstOrDefault(s => s.Id == deviceCamera.FQID.ObjectId.ToString());
					if (cameraDataSource != null) {
						if (acapInfos.Any()) {
							foreach (var acapInfo in acapInfos) {
								AddNewRow(timestamp, cameraDataSource, CreateRowCellValues(acapInfo));
							}
						} else {
							AddNewRow(timestamp, cameraDataSource, CreateRowCellValues());
						}
					}
				}

				// During the initial load each device is announced as soon as its rows exist; live
				// updates notify once at the end instead.
				if (!isLive) {
					NotifyNewData(isLive);
				}
			}
		}

		#endregion BaseDataProviderControl implementation

		/// <summary>
		/// Without an argument the row gets the not-available number and no-info status.
		/// </summary>
		private List<RowCellValue> CreateRowCellValues(AcapInfo acapInfo = null) {
			var acapNumber = acapInfo?.AcapNumber ?? Resources.DataProviderAcapInfoColumnNumberNotAvailable;
			var acapStatus = acapInfo != null
				? acapInfo.IsRunning ? Resources.DataProviderAcapInfoColumnStatusActive : Resources.DataProviderAcapInfoColumnStatusInactive
				: Resources.DataProviderAcapInfoColumnStatusNoInfo;

			return new List<RowCellValue> {
				new RowCellValue(AcapNumberColumn, acapNumber),
				new RowCellValue(AcapStatusColumn, acapStatus)
			};
		}

		private async Task<IList<FqidState>> GetDeviceStatesAsync(IEnumerable<Item> cameraItems, CancellationToken ct) {
			return await DeviceStateService.Instance.GetStatesForFqidsAsync(cameraItems.Select(c => c.FQID).ToList(), ct);
		}

		/// <summary>
		/// A missing Channel property counts as not main; only the exact string "0" counts as main.
		/// </summary>
		private bool IsMainCamera(Item c) {
			if (!c.Properties.TryGetValue("Channel", out string channel)) {
				return false;
			}

			return channel == "0";
		}

		#region Constants

		// Live update interval doesn't really matter for ACAP, since we cache the ACAP info for 1 day anyways
		private static TimeSpan liveUpdateInterval = TimeSpan.FromDays(1);

		/// <summary>
		/// Passed to AcapInfoService so cached lists up to one day old are reused instead of asking
		/// the device.
		/// </summary>
		private static TimeSpan maxCacheValueAge = TimeSpan.FromDays(1);

		#endregion Constants
	}
}
