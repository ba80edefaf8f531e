/*
 * Base for dashboard providers that read alarm lines, or event lines when isEventMode is set, from
 * the VMS alarm client. A fetch first maps each device object ID to the scope data source
 * containing it. If live data is requested and supported, it then starts a live session, and
 * finally it pages through historical lines from the earliest start to the latest end of the
 * scope. Lines whose source is mapped are passed to the subclass's AddNewRow. The live session is
 * polled every ten seconds on a background task and stopped in a finally block once the token is
 * cancelled. The alarm client is one static instance shared by all providers.
 */
using Telvonex.OptimizerCommon.Tracking;
using Telvonex.ApplicationTracking;
using Telvonex.EventExplorer.Dashboard.Data;
using Telvonex.EventExplorer.Dashboard.DataSources;
using Telvonex.EventExplorer.Dashboard.DataSources.Camera;
using Telvonex.LoggerRegistryConfig;
using Telvonex.OptimizerCommon.Administration;
using Telvonex.OptimizerCommon.Util.Data;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using VideoOS.Platform;
using VideoOS.Platform.Proxy.AlarmClient;

namespace Telvonex.EventExplorer.Dashboard.DataProviders.Vms;

/// <summary>
/// Base class for data providers that use the Milestone 'AlarmClient'
/// </summary>
internal abstract class VmsAlarmClientDataProvider: BaseDataProviderControl
{
    private const int PageSize = 1000;
    /// <summary>
    /// Upper limit on the lines taken from the live session in one poll.
    /// </summary>
    private const int MaxLinesLive = 10000;
    private static TimeSpan updateInterval = TimeSpan.FromSeconds(10);
    /// <summary>
    /// Guards lazy creation of the alarm client, which is static and shared by every provider
    /// instance.
    /// </summary>
    private static readonly object AlarmClientLock = new object();
    private static IAlarmClient? alarmClient;

    /// <summary>
    /// Maps device object IDs to scope data sources; the live session task reads it while fetches
    /// clear and refill it.
    /// </summary>
    private readonly ConcurrentDictionary<Guid, IDataSource> dataSourceMap = [];

    private readonly bool isEventMode;

    public VmsAlarmClientDataProvider(Guid id, string name, IList<ColumnDefinition> columnDefinitions, bool isEventMode = false) 
        : base(id, name, columnDefinitions)
    {
        this.isEventMode = isEventMode;
    }

    /// <summary>
    /// Handles new alarm lines, must be thread safe
    /// </summary>
    protected abstract void AddNewRow(VideoOS.Platform.Proxy.Alarm.AlarmLine alarmLine, IDataSource source);
    /// <summary>
    /// Handles new event lines, must be thread safe
    /// </summary>
    protected abstract void AddNewRow(VideoOS.Platform.Proxy.Alarm.EventLine eventLine, IDataSource source);

    /// <summary>
    /// Timestamp of the last line on the latest historical page; lines arrive in ascending
    /// timestamp order, so this is the newest one, and it drives progress.
    /// </summary>
    private DateTime lastPlaybackTimestamp;
    /// <summary>
    /// Id of the running live session; set when a session starts or is restarted, and reset to
    /// empty when the session task ends.
    /// </summary>
    private Guid liveSessionId;
    /// <summary>
    /// Task of the previous live session, kept so the next fetch can wait for it to finish.
    /// </summary>
    private Task? liveSessionTask;

    public override IList<Guid> SupportedDataSourceTypes => new Guid[] { DataSourceTypeIds.Camera }.ToList();

    public override DataProviderCapabilities Capabilities
    {
        get
        {
            if (isEventMode)
                return DataProviderCapabilities.HistoricalData | DataProviderCapabilities.Live;
            // Alarm mode offers live data only when the client passes the minimum version check;
            // event mode always offers it.
            if (XProtectVersionService.IsSameOrNewerClientVersion(XProtectVersions.Version2024R2))
                return DataProviderCapabilities.HistoricalData | DataProviderCapabilities.Live;
            return DataProviderCapabilities.HistoricalData;
        }
       
    }

    public override void ResetData()
    {
        // Clears the device map together with the base data so no mapping outlives its rows.
        dataSourceMap.Clear();
        base.ResetData();
    }

    protected override async Task HandleFetchAsync(IDataScope dataScope, DataProviderOptions options, CancellationToken ct)
    {
        // Creates the shared client on first use; the later client calls in this class rely on it
        // being set.
        Init();

        dataSourceMap.Clear();
        foreach (IDataSource dataSource in dataScope.Items.Select(i => i.DataSource))
        {
            foreach (var camera in CameraDataCache.Instance.GetAllDevices(dataSource))
            {
                // TryAdd keeps the first mapping, so a device found under several data sources is
                // attributed to the first one in scope order.
                dataSourceMap.TryAdd(camera.FQID.ObjectId, dataSource);
            }
        }

        if (options.HasFlag(DataProviderOptions.Live) && Capabilities.HasFlag(DataProviderCapabilities.Live))
        {
            // The previous session's finally block stops its session and resets liveSessionId;
            // awaiting it first keeps that reset from wiping the id of the session started next.
            await WaitForPendingLiveSessionToTerminateAsync();
            // The live window begins at the latest end of the scope, so it continues where the
            // historical range stops.
            var fromTime = dataScope.Items.Max(i => i.TimeInfo.TimeRanges.To);
            if (await InitLiveSessionAsync(CreateLiveRange(fromTime)))
            {
                // Not awaited: the session polls until the token is cancelled while historical
                // paging proceeds below.
                liveSessionTask = RunLiveSessionAsync(ct);
                liveSessionTask.Track(Tracker.Instance, "Fetch live alarms/events failed");
            }
        }

        await FetchHistoricalDataAsync(dataScope, ct);
    }

    private void Init()
    {
        lock (AlarmClientLock)
        {
            if (alarmClient == null)
            {
                alarmClient = new AlarmClientManager().GetAlarmClient(EnvironmentManager.Instance.MasterSite.ServerId);
            }
        }
    }

    private async Task WaitForPendingLiveSessionToTerminateAsync()
    {
        if (liveSessionTask != null)
        {
            try
            {
                // Only completion matters here; any failure of the old task is discarded.
                await liveSessionTask;
            }
            catch
            {
            }
        }
    }

    private Task<bool> InitLiveSessionAsync(TimeRange liveRange)
    {
        // The start call blocks until the session exists, so it runs on the thread pool; on
        // failure the error is reported and false keeps the caller from starting a polling task.
        return Task.Run(() =>
        {
            try
            {
                // Session is blocking, i.e. the result is returned after the session is started
                liveSessionId = isEventMode ? alarmClient!.StartEventLineSession(CreateEventFilter(liveRange)) : alarmClient!.StartAlarmLineSession(CreateAlarmFilter(liveRange));
                return true;
            }
            catch (Exception ex)
            {
                NotifyLiveDataError(ex);
                return false;
            }
        });
    }

    private async Task RunLiveSessionAsync(CancellationToken ct)
    {
        try
        {
            while (!ct.IsCancellationRequested)
            {
                // The first poll comes one interval after start; cancelling during the delay
                // throws and reaches the finally block.
                await Task.Delay(updateInterval, ct);
                await ProcessNewLinesAsync();
            }
        }
        finally
        {
            // Stops the session kind that matches the mode, whether the loop ended by cancellation
            // or by an exception.
            if (isEventMode)
                alarmClient!.StopEventLineSession(liveSessionId);
            else
                alarmClient!.StopAlarmLineSession(liveSessionId);
            liveSessionId = Guid.Empty;
        }
    }

    private async Task ProcessNewLinesAsync()
    {
        // https://doc.developer.milestonesys.com/mipsdk/html/examples_alarm.html
        try
        {
            if (isEventMode)
            {
                // Only newly inserted lines are used, and NotifyNewData(true) is sent only when
                // there is at least one.
                var eventUpdateData = alarmClient!.GetSessionEventLines(MaxLinesLive, liveSessionId);
                if (eventUpdateData.Inserted.Any())
                {
                    AddEventLines(eventUpdateData.Inserted);
                    NotifyNewData(true);
                }
            }
            else
            {
                var alarmUpdateData = alarmClient!.GetSessionAlarmLines(MaxLinesLive, liveSessionId);
                if (alarmUpdateData.Inserted.Any())
                {
                    AddAlarmLines(alarmUpdateData.Inserted);
                    NotifyNewData(true);
                }
            }
        }
        catch (System.ServiceModel.FaultException<VideoOS.Platform.Proxy.Alarm.AlarmServiceFault> ex)
            when (ex.Detail.ErrorReason == VideoOS.Platform.Proxy.Alarm.AlarmFaultType.SessionNotFound)
        {
            // A bug has existed since 2025R3 where the client can appear to terminate the session by itself after watching the camera live in smart client. 
            // We therefore reestablish the session, which will update the time range to go forward from now
            Log.Debug("Reestablishing live alarm/event session...");
            // The restart stores a new session id, so later polls and the final stop use the new
            // session; its window starts at the current time.
            if (await InitLiveSessionAsync(CreateLiveRange(DateTime.UtcNow)))
            {
                Log.Debug("Live alarm/event session resumed");
                NotifyNewData(true);
            }
        }
        catch (Exception ex)
        {
            // Other failures are reported and polling continues at the next interval.
            NotifyLiveDataError(ex);
        }
    }

    private async Task FetchHistoricalDataAsync(IDataScope dataScope, CancellationToken ct)
    {
        // One query range covers all items, from the earliest From to the latest To; the device
        // map then selects the relevant lines.
        var timeRange = new TimeRange(
            dataScope.Items.Min(i => i.TimeInfo.TimeRanges.From),
            dataScope.Items.Max(i => i.TimeInfo.TimeRanges.To));

        int page = 0;
        while (true)
        {
            bool hasMorePages;
            if (isEventMode)
                hasMorePages = await ProcessEventsPageAsync(page, CreateEventFilter(timeRange));
            else
                hasMorePages = await ProcessAlarmPageAsync(page, CreateAlarmFilter(timeRange));

            // Paging stops at the first empty page or on cancellation; cancellation ends the fetch
            // quietly instead of throwing.
            if (!hasMorePages || ct.IsCancellationRequested)
                break;

            // Progress estimate. Example: for a range of 100 s whose last page ended 30 s after
            // From, progress is 30/100 = 0.3. It is clamped to 0..1.
            var totalLength = (lastPlaybackTimestamp - timeRange.From).TotalSeconds;
            Progress = Math.Min(1, Math.Max(0, totalLength / timeRange.Duration.TotalSeconds));
            NotifyNewData(false);
            page++;
        }


    }

    private async Task<bool> ProcessAlarmPageAsync(int page, VideoOS.Platform.Proxy.Alarm.AlarmFilter filter)
    {
        var alarmLines = await GetAlarmsAsync(page, filter);

        // A partial page still returns true, so the end needs one more request that comes back
        // empty; with 2500 lines, pages 0 to 2 return lines and page 3 ends the loop.
        if (alarmLines.Count == 0)
            return false;

        AddAlarmLines(alarmLines);

        lastPlaybackTimestamp = alarmLines.Last().Timestamp;
        return true;
    }


    private void AddAlarmLines(IEnumerable<VideoOS.Platform.Proxy.Alarm.AlarmLine> alarmLines)
    {
        foreach (var alarmLine in alarmLines)
        {
            IDataSource? dataSource = GetMatchingDataSource(alarmLine);
            if (dataSource != null)
                AddNewRow(alarmLine, dataSource);
        }
    }

    private IDataSource? GetMatchingDataSource(VideoOS.Platform.Proxy.Alarm.AlarmLine alarmLine)
    {
        // Lines whose SourceId is not a mapped device yield null and are dropped by the caller.
        return dataSourceMap.TryGetValue(alarmLine.SourceId, out var dataSource) ? dataSource : null;
    }

    private async Task<bool> ProcessEventsPageAsync(int page, VideoOS.Platform.Proxy.Alarm.EventFilter filter)
    {
        var eventLines = await GetEventsAsync(page, filter);

        if (!eventLines.Any())
            return false;

        AddEventLines(eventLines);

        lastPlaybackTimestamp = eventLines.Last().Timestamp;

        return true;
    }

    private void AddEventLines(IEnumerable<VideoOS.Platform.Proxy.Alarm.EventLine> eventLines)
    {
        foreach (var eventLine in eventLines)
        {
            var dataSource = GetMatchingDataSource(eventLine);
            if (dataSource != null)
                AddNewRow(eventLine, dataSource);
        }
    }

    private IDataSource? GetMatchingDataSource(VideoOS.Platform.Proxy.Alarm.EventLine eventLine)
    {
        return dataSourceMap.TryGetValue(eventLine.SourceId, out var dataSource) ? dataSource : null;
    }

    #region Accessors to VMS server

    private Task<List<VideoOS.Platform.Proxy.Alarm.AlarmLine>> GetAlarmsAsync(int page, VideoOS.Platform.Proxy.Alarm.AlarmFilter filter)
    {
        // The client call blocks, so it runs on the thread pool.
        return Task.Run(() =>
        {
            try
            {
                return alarmClient!.GetAlarmLines(page * PageSize, PageSize, filter).ToList();
            }
            catch (System.ServiceModel.FaultException ex) when (ex.HResult == -2146233087) // No access to evidence
            {
                // This fault yields an empty list, which ends paging as if there were no lines.
                Log.Warn($"Dashboard data provider: User has no access to alarms");
                return new List<VideoOS.Platform.Proxy.Alarm.AlarmLine>();
            }
        });
    }

    private Task<List<VideoOS.Platform.Proxy.Alarm.EventLine>> GetEventsAsync(int page, VideoOS.Platform.Proxy.Alarm.EventFilter filter)
    {
        return Task.Run(() =>
        {
            try
            {
                return alarmClient!.GetEventLines(page * PageSize, PageSize, filter).ToList();
            }
            catch (System.ServiceModel.FaultException ex) when (ex.HResult == -2146233087) // No access to evidence
            {
                // Handled like alarms: the empty result ends event paging.
                Log.Warn($"Dashboard data provider: User has no access to events");
                return new List<VideoOS.Platform.Proxy.Alarm.EventLine>();
            }
        });
    }

    private TimeRange CreateLiveRange(DateTime startTime)
    {
        // A one-year upper bound keeps the live filter open to lines that arrive later.
        return new TimeRange(startTime, startTime.AddYears(1));
    }

    private VideoOS.Platform.Proxy.Alarm.AlarmFilter CreateAlarmFilter(TimeRange timeRange)
    {
        return new VideoOS.Platform.Proxy.Alarm.AlarmFilter()
        {
            Conditions = CreateConditions(timeRange),
            Orders = CreateOrders()
        };
    }

    private VideoOS.Platform.Proxy.Alarm.EventFilter CreateEventFilter(TimeRange timeRange)
    {
        return new VideoOS.Platform.Proxy.Alarm.EventFilter
        {
            Conditions = CreateConditions(timeRange),
            Orders = CreateOrders()
        };
    }

    private VideoOS.Platform.Proxy.Alarm.Condition[] CreateConditions(TimeRange timeRange)
    {
        return new[]
        {
            new VideoOS.Platform.Proxy.Alarm.Condition
            {
                // Both bounds are inclusive on the line timestamp.
                Operator = VideoOS.Platform.Proxy.Alarm.Operator.GreaterThanOrEqual,
                Target = VideoOS.Platform.Proxy.Alarm.Target.Timestamp,
                Value = timeRange.From as object
            },
            new VideoOS.Platform.Proxy.Alarm.Condition
            {
                Operator = VideoOS.Platform.Proxy.Alarm.Operator.LessThanOrEqual,
                Target = VideoOS.Platform.Proxy.Alarm.Target.Timestamp,
                Value = timeRange.To as object
            }
        };
    }

    private VideoOS.Platform.Proxy.Alarm.OrderBy[] CreateOrders()
    {
        return new[]
        {
            new VideoOS.Platform.Proxy.Alarm.OrderBy
            {
                // Ascending order makes the last line of each page its latest, which
                // lastPlaybackTimestamp relies on.
                Target = VideoOS.Platform.Proxy.Alarm.Target.Timestamp,
                Order = VideoOS.Platform.Proxy.Alarm.Order.Ascending
            }
        };
    }

    #endregion
}
