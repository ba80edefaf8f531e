/*
 * Reports the current status of each camera in a dashboard data scope as rows of camera ID and
 * localized status text. A fetch clears old rows, keeps the scope for event handling, and queries
 * the device state service once for the cameras whose time info includes now. In live mode it also
 * subscribes to device state and connection events and starts a background loop that repeats the
 * full query every minute. Both the subscriptions and the loop stop when the fetch's cancellation
 * token fires. Between polls, single-camera state events update just that camera's row.
 */
using Telvonex.OptimizerCommon.Tracking;
using Telvonex.ApplicationTracking;
using Telvonex.EventExplorer.Dashboard.Data;
using Telvonex.EventExplorer.Dashboard.DataSources;
using Telvonex.EventExplorer.Dashboard.DataSources.Camera;
using Telvonex.EventExplorer.Properties;
using Telvonex.OptimizerCommon.Util.DeviceState;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using VideoOS.Platform;
using static Telvonex.EventExplorer.Dashboard.DataSources.DataSourceTypeIds;

namespace Telvonex.EventExplorer.Dashboard.DataProviders.Vms;

internal class CameraStatusProvider : BaseDataProviderControl
{
    /// <summary>
    /// Delay between full status refreshes in live mode; the first refresh after the initial fetch
    /// comes one interval later.
    /// </summary>
    private static TimeSpan updateInterval = TimeSpan.FromMinutes(1);

    [System.ComponentModel.Localizable(false)]
    private const string CameraIdKey = "camera-id";

    [System.ComponentModel.Localizable(false)]
    private const string StatusKey = "status";

    /// <summary>
    /// Scope of the latest fetch, read by the device state event handler to match events to data
    /// sources; while null, events are ignored.
    /// </summary>
    private IDataScope? currentDataScope;

    public CameraStatusProvider()
        : base(
            id: Guid.Parse("2C718919-F78E-408F-864B-CE4C1A11F949"),
            name: Resources.DataProviderCameraStatusName,
            columnDefinitions: [CameraIdColumn, StatusColumn])
    {

    }

    [System.ComponentModel.Localizable(false)]
    public static ColumnDefinition CameraIdColumn =>
        new ColumnDefinition(
            key: CameraIdKey,
            type: typeof(string),
            name: "Camera ID [primary key]",
            knownValues: null,
            properties: DataProperties.FromType(typeof(string))
                .With(isPrimaryKey: true));

    /// <summary>
    /// Known values use the same resource strings that CreateStatusText returns, so every status
    /// written here matches one of these color hints.
    /// </summary>
    public static ColumnDefinition StatusColumn =>
        new ColumnDefinition(
            key: StatusKey,
            type: typeof(string),
            name: $"{Resources.DataProviderCameraStatusColumnStatus}",
            knownValues: new List<KnownValueInfo>()
            {
                new KnownValueInfo(Resources.DeviceStatusDisabled, ColorHint.Grey),
                new KnownValueInfo(Resources.DeviceStatusOnline, ColorHint.Green),
                new KnownValueInfo(Resources.DeviceStatusOffline, ColorHint.Red),
                new KnownValueInfo(Resources.DeviceStatusUnknown, ColorHint.White),
            });


    public override IList<Guid> SupportedDataSourceTypes => new Guid[] { Camera }.ToList();

    public override DataProviderCapabilities Capabilities => DataProviderCapabilities.Live;

    protected override async Task HandleFetchAsync(IDataScope dataScope, DataProviderOptions options, CancellationToken ct)
    {
        ResetData();

        currentDataScope = dataScope;

        // Latest end time across the scope items, used as the timestamp of the initial rows
        // instead of the current clock.
        var maxDateTime = dataScope.Items.Max(i => i.TimeInfo.TimeRanges.To);

        if (options.HasFlag(DataProviderOptions.Live))
        {
            DeviceStateService.Instance.DeviceStateChange += DeviceStateService_DeviceStateChange;
            DeviceStateService.Instance.ConnectionStatusChange += Instance_ConnectionStatusChange;
            // Handlers are removed when the token is cancelled, so the subscriptions last only as
            // long as this fetch.
            ct.Register(() =>
            {
                DeviceStateService.Instance.DeviceStateChange -= DeviceStateService_DeviceStateChange;
                DeviceStateService.Instance.ConnectionStatusChange -= Instance_ConnectionStatusChange;
            });
            // Not awaited, so the initial query below runs at once; failures of the loop go to the
            // tracker.
            RunLiveRefreshLoopAsync(dataScope, ct).Track(Tracker.Instance, "Fetch live camera status failed");
        }
        await UpdateAllStatusAsync(dataScope, maxDateTime, ct);

        NotifyNewData(false);
    }

    private async Task RunLiveRefreshLoopAsync(IDataScope dataScope, CancellationToken ct)
    {
        while (!ct.IsCancellationRequested)
        {
            await Task.Delay(updateInterval, ct);
            try
            {
                await UpdateAllStatusAsync(dataScope, DateTime.UtcNow, ct);
            }
            catch (OperationCanceledException)
            {
                // Stop refresh loop silently
            }
            catch (Exception ex)
            {
                // An error in one refresh is reported and the loop carries on at the next
                // interval.
                NotifyLiveDataError(ex);
            }
        }
    }

    private void DeviceStateService_DeviceStateChange(object? sender, DeviceStateChangeEventArgs e)
    {
        try
        {
            // The event's object ID is compared as a string with each data source Id; events for
            // cameras outside the scope add no row.
            IDataSource? dataSource = currentDataScope?.Items
                ?.FirstOrDefault(i => i.DataSource.Id == e.ObjectId.ToString())
                ?.DataSource;

            if (dataSource != null)
            {
                var updateTime = DateTime.UtcNow;
                AddOrUpdateRow(updateTime, dataSource, [
                    new RowCellValue(CameraIdColumn, CreateCameraId(dataSource)),
                    new RowCellValue(StatusColumn, CreateStatusText(e.Status, e.IsDisabled)),
                ]);
                NotifyNewData(true);
            }
        }
        catch (Exception ex)
        {
            // Exceptions are reported as live data errors instead of being thrown back to the
            // event raiser.
            NotifyLiveDataError(ex);
        }
    }

    private void Instance_ConnectionStatusChange(object? sender, ConnectionStatusChangeEventArgs e)
    {
        // A lost connection shows as a live data error; a reconnect only signals new data.
        if (!e.IsConnected)
            NotifyLiveDataError(Resources.DataProviderCameraStatusConnectionLost);
        else
            NotifyNewData(true);
    }

    private async Task UpdateAllStatusAsync(IDataScope dataScope, DateTime timestamp, CancellationToken ct)
    {
        // Deferred query that skips items not covering now and drops cameras missing from the
        // cache; each enumeration below repeats these cache lookups.
        var cameras = dataScope.Items
            .Where(i => i.TimeInfo.IncludesNow)
            .Select(i => CameraDataCache.Instance.GetCamera(i.DataSource))
            .Where(c => c != null)!;

        var deviceStates = await GetDeviceStatesAsync(cameras, ct);

        // All is true for an empty list, so a scope with no current cameras also throws here, just
        // as one where every state is Unknown does.
        if (deviceStates.All(d => d.DeviceStatus == DeviceStatus.Unknown))
        {
            // We cannot do anything, since device status is not available
            throw new DataProviderException("Device status cannot be determined");
        }

        foreach (var deviceState in deviceStates)
        {
            // Each state is matched back to its camera by FQID, then to the scope item whose data
            // source Id equals the camera's object ID string.
            var camera = cameras.FirstOrDefault(c => c.FQID.Equals(deviceState.Fqid));
            var status = CreateStatusText(deviceState.DeviceStatus, deviceState.IsDisabled);
            var dataSource = dataScope.Items.First(i => i.DataSource.Id == camera.FQID.ObjectId.ToString()).DataSource;
            AddOrUpdateRow(timestamp, dataSource, [
                new RowCellValue(CameraIdColumn, CreateCameraId(dataSource)),
                new RowCellValue(StatusColumn, status),
            ]);
        }
    }

    private async Task<IList<FqidState>> GetDeviceStatesAsync(IEnumerable<Item> cameraItems, CancellationToken ct)
    {
        List<FQID> allCameras = cameraItems.Select(c => c.FQID).ToList();

        return await DeviceStateService.Instance.GetStatesForFqidsAsync(allCameras, ct);
    }

    /// <summary>
    /// Disabled takes precedence: an online but disabled camera shows as Disabled, and any state
    /// other than Offline or Online maps to Unknown.
    /// </summary>
    private string CreateStatusText(DeviceStatus status, bool isDisabled)
    {
        if (isDisabled)
            return Resources.DeviceStatusDisabled;
        return status switch
        {
            DeviceStatus.Offline => Resources.DeviceStatusOffline,
            DeviceStatus.Online => Resources.DeviceStatusOnline,
            _ => Resources.DeviceStatusUnknown,
        };
    }

    /// <summary>
    /// The data source Id serves as both the camera ID cell and the row's primary key value.
    /// </summary>
    private string CreateCameraId(IDataSource dataSource)
    {
        return dataSource.Id;
    }
}
