/*
 * Builds a live-capable dashboard data provider that shows, for each main-channel camera in scope,
 * when its SD card was last checked, the card brand and the estimated days of storage left.
 * HandleFetchAsync runs one update at the end of the scope's time range, and if live data is
 * requested it also starts a background loop that repeats the update once a day until cancelled.
 * Each update reads device states, then takes data for each reachable camera from a cache if it is
 * at most seven days old. Otherwise it asks the camera over driver GET requests when the app
 * identified by SdCardAcapNumber is running, and caches the answer. The cache is flushed and the
 * ACAP service disposed even when an update throws.
 */
using Telvonex.OptimizerCommon.Tracking;
using Telvonex.EventExplorer.Dashboard.Data;
using Telvonex.EventExplorer.Dashboard.DataSources;
using Telvonex.EventExplorer.Dashboard.DataSources.Camera;
using Telvonex.OptimizerCommon.DriverCommands;
using Telvonex.OptimizerCommon.Network;
using Telvonex.OptimizerCommon.Persistence.DeviceData;
using Telvonex.OptimizerCommon.Persistence.DeviceData.Data;
using Telvonex.OptimizerCommon.Util.DeviceState;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using VideoOS.Platform;
using Telvonex.ApplicationTracking;

namespace Telvonex.EventExplorer.Dashboard.DataProviders.Device
{
    internal class SdCardHealthProvider : BaseDataProviderControl
    {
        [Localizable(false)]
        private const string LastCheckKey = "last-check";
        [Localizable(false)]
        private const string CardTypeKey = "card-type";
        [Localizable(false)]
        private const string DaysRemainingKey = "days-remaining";

        [Localizable(false)]
        private const string ApiPath = "/local/adil/insights.cgi";
        [Localizable(false)]
        private const string ApiQueryDaysToLive = "type=sdcard&method=daystolive";
        [Localizable(false)]
        private const string ApiQueryBrand = "type=sdcard&method=brand";

        [Localizable(false)]
        private const string SdCardAcapNumber = "414948";

        /// <summary>
        /// Delay between live refreshes, and also the wait before the first one.
        /// </summary>
        private static TimeSpan liveUpdateInterval = TimeSpan.FromDays(1);
        /// <summary>
        /// Oldest cached value still used, and the age limit handed to AcapInfoService.
        /// </summary>
        private static TimeSpan maxCacheValueAge = TimeSpan.FromDays(7);

        /// <summary>
        /// The fixed Guid identifies this provider, and the three columns define each row's cells
        /// in this order.
        /// </summary>
        public SdCardHealthProvider()
           : base(
                new Guid("2A21B508-A57E-40CF-811F-42FD7603D356"),
                Properties.Resources.DataProviderSdCardHealthName,
                new List<ColumnDefinition> { LastCheckColumn, CardTypeColumn, DaysRemainingColumn })
        { }

        /// <summary>
        /// The time when the SD card health data where last checked.
        /// </summary>
        public static ColumnDefinition LastCheckColumn =>
            new ColumnDefinition(LastCheckKey, typeof(string), Properties.Resources.DataProviderSdCardLastCheck);

        /// <summary>
        /// The SD card brand.
        /// </summary>
        public static ColumnDefinition CardTypeColumn =>
            new ColumnDefinition(
                CardTypeKey,
                typeof(string),
                Properties.Resources.DataProviderSdCardTypeColumnName,
                new List<KnownValueInfo>
                {
                    new KnownValueInfo(Properties.Resources.SdCardTypeUnknown, ColorHint.Grey),
                    new KnownValueInfo(Properties.Resources.SdCardTypeNone, ColorHint.Black),
                    new KnownValueInfo(Properties.Resources.SdCardTypeOther, ColorHint.Purple),
                    new KnownValueInfo(Properties.Resources.SdCardTypeTelvonex, ColorHint.Yellow)
                });

        /// <summary>
        /// The number of days the SD card can still store data.
        /// </summary>
        public static ColumnDefinition DaysRemainingColumn =>
            new ColumnDefinition(
                DaysRemainingKey,
                typeof(double),
                Properties.Resources.DataProviderSdCardDaysRemainingColumnName,
                properties: DataProperties.FromType(typeof(double)));


        /// <summary>
        /// Only camera data sources can be bound to this provider.
        /// </summary>
        public override IList<Guid> SupportedDataSourceTypes => new[] { DataSourceTypeIds.Camera }.ToList();

        public override DataProviderCapabilities Capabilities => DataProviderCapabilities.Live;

        protected override async Task HandleFetchAsync(IDataScope dataScope, DataProviderOptions options, CancellationToken ct)
        {
            // Always get a properties update for the end of the time scope.
            var timestamp = dataScope.Items.Max(i => i.TimeInfo.TimeRanges.To);
            // The first update is stamped with the latest end of any item's time range, and it is
            // not a live update.
            await UpdateStatusAsync(dataScope, timestamp, false, ct);

            // If live updates are requested, keep updating the data once per timer interval until cancelled.
            if (options.HasFlag(DataProviderOptions.Live))
            {
                // The loop is not awaited, so the fetch returns after the first update and the
                // loop's own failures go to the tracker.
                RunLiveUpdatesAsync(dataScope, ct).Track(Tracker.Instance, "Fetch live SD card health failed");
            }
        }

        private async Task RunLiveUpdatesAsync(IDataScope dataScope, CancellationToken ct)
        {
            while (!ct.IsCancellationRequested)
            {
                // The delay sits outside the try block, so a cancellation during it ends the
                // method with an OperationCanceledException instead of being swallowed.
                await Task.Delay(liveUpdateInterval, ct);
                try
                {
                    // Live rows are stamped with the current UTC time, not the scope end.
                    await UpdateStatusAsync(dataScope, DateTime.UtcNow, true, ct);
                }
                catch (OperationCanceledException)
                {
                    // Ignoring when previously scheduled live updates are cancelled.
                }
                catch (Exception e)
                {
                    // Any other error is reported and the loop carries on, trying again after the
                    // next interval.
                    NotifyLiveDataError(e);
                }
            }
        }

        private async Task UpdateStatusAsync(IDataScope dataScope, DateTime timestamp, bool isLive, CancellationToken ct)
        {
            // This query is lazy and runs again each time it is enumerated. It keeps items whose
            // time covers now, that resolve to a camera and that are on the main channel.
            IEnumerable<Item> cameras = dataScope.Items
                .Where(i => i.TimeInfo.IncludesNow)
                .Select(i => CameraDataCache.Instance.GetCamera(i.DataSource))
                .Where(c => c != null)
                .Where(c => IsMainCamera(c));

            var deviceStates = await GetDeviceStatesAsync(cameras, ct);

            // Ensure that the device state was not simply not known by device state service which would happen if the device state service has just started.
            if (deviceStates.Any() && deviceStates.All(d => d.DeviceStatus == DeviceStatus.Unknown))
            {
                throw new DataProviderException("Device status cannot be determined");
            }

            ResetData();
            var acapInfoService = await AcapInfoService.InitAsync(maxCacheValueAge);
            await DeviceDataCacheManager.SdCardInfo.InitAsync();
            try
            {
                // NotifyNewData below is reached only if this completes without throwing.
                await UpdateSdCardStatusesAsync(cameras, deviceStates, dataScope.Items.Select(i => i.DataSource), timestamp, isLive, DeviceDataCacheManager.SdCardInfo, acapInfoService, ct);
            }
            finally
            {
                await DeviceDataCacheManager.SdCardInfo.FlushAsync();
                acapInfoService.Dispose();
            }
            NotifyNewData(isLive);
        }

        private async Task UpdateSdCardStatusesAsync(
            IEnumerable<Item> cameras,
            IEnumerable<FqidState> deviceStates,
            IEnumerable<IDataSource> dataSources,
            DateTime timestamp,
            bool isLive,
            IDeviceDataCacheService<SdCardInfo> sdCardInfoCache,
            IAcapInfoService acapInfoService,
            CancellationToken ct)
        {
            int completedCount = 0;

            foreach (FqidState deviceState in deviceStates)
            {
                ct.ThrowIfCancellationRequested();

                // First throws if no camera in scope has the Fqid of this state.
                Item camera = cameras.First(c => c.FQID.Equals(deviceState.Fqid));
                // The Unknown/NaN default stays for disabled, offline or unreachable cameras and
                // for cameras without the app.
                SdCardInfo sdCardInfo = new SdCardInfo(Properties.Resources.SdCardTypeUnknown, double.NaN);
                // Fresh data gets an age of zero, and only cache hits replace this.
                DateTime dataTimestamp = timestamp;

                if (!deviceState.IsDisabled && deviceState.DeviceStatus != DeviceStatus.Offline)
                {
                    if (sdCardInfoCache.TryGetData(camera.FQID, maxCacheValueAge, out IDeviceData<SdCardInfo> sdCardData))
                    {
                        sdCardInfo = sdCardData.Value;
                        dataTimestamp = sdCardData.TimestampUtc;
                    }
                    else
                    {
                        bool isSdCardAcapRunning = await acapInfoService.IsAcapRunningAsync(camera, SdCardAcapNumber, ct);
                        if (isSdCardAcapRunning)
                        {
                            sdCardInfo = await RequestSdCardInfoAsync(camera, ct);
                            // A driver failure returns Unknown/NaN, which is cached as well and
                            // reused until it grows older than maxCacheValueAge.
                            sdCardInfoCache.SetData(camera.FQID, sdCardInfo);
                        }
                    }
                }

                // The row goes to the data source whose Id matches the camera's object id string.
                // Its age is the row timestamp minus the data timestamp, so data cached 2 days
                // before the scope end is 2 days old.
                AddNewRow(timestamp, dataSources.First(s => s.Id == camera.FQID.ObjectId.ToString()), CreateRowCellValues(sdCardInfo, (timestamp - dataTimestamp)));

                if (!isLive)
                {
                    // With 4 states, the second completed camera gives a progress of 2 / 4 = 0.5.
                    Progress = (double)++completedCount / deviceStates.Count();
                    NotifyNewData(isLive);
                }
            }
        }

        private List<RowCellValue> CreateRowCellValues(SdCardInfo sdCardInfo, TimeSpan dataAge)
        {
            string cardType = GetDisplayNameFromApiCardTypes(sdCardInfo.CardType);

            double? daysRemaining = sdCardInfo.DaysRemaining;
            // A null value, meaning the camera reported a negative number, is left null. Days are
            // reduced by the data's age and clamped at zero: 30 days aged 2.5 gives 27.5, and 1
            // day aged 3 gives 0. NaN stays NaN through Math.Max.
            if (daysRemaining.HasValue && dataAge.TotalDays > 0.0)
            {
                daysRemaining = Math.Max(0.0, daysRemaining.Value - dataAge.TotalDays);
            }

            // Uses local time. At 10:00 an age of 30 hours points to 04:00 yesterday, so the text
            // is days-ago with (int)1.25 = 1.
            string lastCheck = (DateTime.Now - dataAge) >= DateTime.Today
                ? Properties.Resources.SdCardLastCheckedToday
                : string.Format(Properties.Resources.SdCardLastCheckedDaysAgo, (int)dataAge.TotalDays);
            return new List<RowCellValue> {
                new RowCellValue(LastCheckColumn, lastCheck),
                new RowCellValue(CardTypeColumn, cardType),
                new RowCellValue(DaysRemainingColumn, daysRemaining) };
        }

        private async Task<SdCardInfo> RequestSdCardInfoAsync(Item camera, CancellationToken ct)
        {
            try
            {
                // Brand is asked first, then days left, over the same driver.
                IDeviceDriver driver = new DriverCommandSender(camera.FQID);
                string cardType = await driver.SendGetCommandAsync(ApiPath, ApiQueryBrand, ct);
                // Only DeviceDriverException is caught below, so a non-integer answer makes
                // int.Parse throw out of this method.
                int? daysRemaining = int.Parse(await driver.SendGetCommandAsync(ApiPath, ApiQueryDaysToLive, ct));
                // A negative answer such as -1 is stored as null.
                if (daysRemaining < 0)
                {
                    daysRemaining = null;
                }
                return new SdCardInfo(cardType, (double?)daysRemaining);
            }
            catch (DeviceDriverException e)
            {
                Telvonex.LoggerRegistryConfig.Log.Error($"Failed to request SD-card data from {camera}. {e.Message}");
                return new SdCardInfo(Properties.Resources.SdCardTypeUnknown, double.NaN);
            }
        }

        [Localizable(false)]
        private string GetDisplayNameFromApiCardTypes(string value)
        {
            // Matching is exact and case-sensitive. Any other value, including the Unknown default
            // set in UpdateSdCardSdCardStatusesAsync, maps to Unknown.
            switch (value)
            {
                case "Telvonex":
                    return Properties.Resources.SdCardTypeTelvonex;
                case "Other":
                    return Properties.Resources.SdCardTypeOther;
                case "None":
                    return Properties.Resources.SdCardTypeNone;
                default:
                    return Properties.Resources.SdCardTypeUnknown;
            }
        }

        private async Task<IList<FqidState>> GetDeviceStatesAsync(IEnumerable<Item> cameraItems, CancellationToken ct)
        {
            // The camera sequence is materialised into a list of FQIDs for a single state query.
            return await DeviceStateService.Instance.GetStatesForFqidsAsync(cameraItems.Select(c => c.FQID).ToList(), ct);
        }

        private bool IsMainCamera(Item c)
        {
            // Cameras without a Channel property are left out of every update.
            if (!c.Properties.TryGetValue("Channel", out string channel))
            {
                // No channel info
                return false;
            }
            return channel == "0"; // "0" refers to the main channel, the default
        }
    }
}
