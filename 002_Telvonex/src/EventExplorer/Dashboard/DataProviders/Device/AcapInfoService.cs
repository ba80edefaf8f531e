/*
 * Reads a camera's list of installed applications from a shared device data cache. When no entry
 * within the allowed age exists, it asks the device through a driver command and stores the
 * result. Instances come only from InitAsync, which initializes the cache first, and Dispose
 * starts a flush of that cache. A static semaphore lets just one lookup run at a time across all
 * instances.
 */
using Telvonex.OptimizerCommon.Tracking;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Telvonex.ApplicationTracking;
using Telvonex.LoggerRegistryConfig;
using Telvonex.OptimizerCommon.DriverCommands;
using Telvonex.OptimizerCommon.Network;
using Telvonex.OptimizerCommon.Persistence.DeviceData;
using Telvonex.OptimizerCommon.Persistence.DeviceData.Data;
using Telvonex.OptimizerCommon.Vapix.Applications;
using VideoOS.Platform;

namespace Telvonex.EventExplorer.Dashboard.DataProviders.Device
{
	internal class AcapInfoService : IAcapInfoService
	{
		#region SemaphoreSlim

		private static SemaphoreSlim requestSemaphore = new SemaphoreSlim(1, 1);

		#endregion


		private readonly IDeviceDataCacheService<AcapInfo[]> acapInfoCache;

		private readonly TimeSpan maxCacheValueAge;


		private bool disposedValue;


		private AcapInfoService(IDeviceDataCacheService<AcapInfo[]> acapInfoCache, TimeSpan maxCacheValueAge) {
			this.acapInfoCache = acapInfoCache;
			this.maxCacheValueAge = maxCacheValueAge;
		}

		public static async Task<IAcapInfoService> InitAsync(TimeSpan maxCacheValueAge) {
			var acapInfoCache = DeviceDataCacheManager.AcapInfo;
			await acapInfoCache.InitAsync();

			return new AcapInfoService(acapInfoCache, maxCacheValueAge);
		}

		public async Task<bool> IsAcapRunningAsync(Item camera, string acapNumber, CancellationToken ct) {
			// Returns false when the number is absent, including when a failed request left an
			// empty list.
			return (await GetAcapInfoAsync(camera, ct)).FirstOrDefault(a => a.AcapNumber == acapNumber)?.IsRunning ?? false;
		}

		public async Task<IEnumerable<AcapInfo>> GetAcapInfoAsync(Item camera, CancellationToken ct) {
			await requestSemaphore.WaitAsync();
			try {
				// The cache check and the request share the semaphore, so a caller waiting on the
				// same camera finds the entry just stored.
				if (acapInfoCache.TryGetData(camera.FQID, maxCacheValueAge, out var acapInfoList)) {
					return acapInfoList.Value;
				}

				return await RequestAcapListAsync(camera, ct);
			} finally {
				requestSemaphore.Release();
			}
		}

		public void Dispose() {
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposing) {
			if (!disposedValue) {
				if (disposing) {
					// The flush is not awaited; a failure is reported through Track.
					acapInfoCache.FlushAsync().Track(Tracker.Instance, "Flushing ACAP info cache");
				}

				disposedValue = true;
			}
		}

		private async Task<IEnumerable<AcapInfo>> RequestAcapListAsync(Item camera, CancellationToken ct) {
			var acapInfos = new List<AcapInfo>();

			try {
				var applications = await new ApplicationManagementService(new DriverCommandSender(camera.FQID)).ListAsync(ct);
				// Only a status of Running counts as running; each application's ID and name are
				// kept as given.
				acapInfos = applications.Select(a => new AcapInfo(a.ApplicationID, a.Name, a.Status == Status.Running)).ToList();
				acapInfoCache.SetData(camera.FQID, acapInfos.ToArray());
			} catch (DeviceDriverException e) {
				Log.Error($"Failed to request ACAP list from {camera}. {e.Message}");

				// Add empty data to cache, so we won't request it again ...
				acapInfoCache.SetData(camera.FQID, acapInfos.ToArray());
			}

			return acapInfos;
		}
	}
}
