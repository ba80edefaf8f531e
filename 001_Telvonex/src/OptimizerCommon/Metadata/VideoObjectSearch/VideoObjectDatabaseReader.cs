/*
 * Finds which servers hold object data for which camera devices, then sends a search to those
 * servers and raises an event for each page of objects that comes back. UpdateServerInfoAsync must
 * run first: it broadcasts a discovery query and fills the device-to-server directory and the
 * per-device data ranges that GetAvailableDeviceParameters and StartAsync read. StartAsync sends
 * one data query to the distinct servers that own the requested devices, forwards each result page
 * to OnObjectsFound and adds its device reports into the returned SearchReport. The private
 * simulation answers both kinds of query with generated objects.
 */
using Telvonex.LoggerRegistryConfig;
using Telvonex.OptimizerCommon.SystemControl.Communication;
using Telvonex.OptimizerCommon.SystemControl.Communication.SimpleMessage;
using Telvonex.OptimizerCommon.Util;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using VideoOS.Platform;
using Telvonex.OptimizerCommon.Util.Data;

namespace Telvonex.OptimizerCommon.Metadata.VideoObjectSearch
{
    [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
    [SuppressMessage("Microsoft.Design", "CA1305:SpecifyIFormatProvider", MessageId = "System.String.Format(System.String,System.Object)")]
    internal class VideoObjectDatabaseReader : IVideoObjectSource
    {
        // Simulate data search
        private static int id = 0;
        /// <summary>
        /// Created once and shared by all instances, and the simulation sends every response
        /// through it.
        /// </summary>
        private static SimpleMessageServer<VideoObjectQueryData> server;

        /// <summary>
        /// Maps each device to the first server that reported it; StartAsync looks up its
        /// destinations here.
        /// </summary>
        private readonly Dictionary<DeviceId, FQID> serverDirectory = new Dictionary<DeviceId, FQID>();
        /// <summary>
        /// Coverage that each device's server reported during discovery, keyed like serverDirectory
        /// and filled at the same moment.
        /// </summary>
        private readonly Dictionary<DeviceId, DeviceReport> discoveredDeviceReports = new Dictionary<DeviceId, DeviceReport>();

        public event EventHandler<VideoObjectsFoundEventArgs> OnObjectsFound;

        public bool IsServerInfoLoaded { get; private set; } = false;

        /// <summary>
        /// Counts distinct server identifiers among the directory values, because one server may
        /// hold several devices.
        /// </summary>
        public int ServerCount => serverDirectory.Values.Distinct().Count();

        public IEnumerable<DeviceId> DebugDevices { get; internal set; }

        public async Task UpdateServerInfoAsync(TimeSpan timeout, CancellationToken ct)
        {
            // Clearing both maps first means a repeated call rebuilds the directory from this
            // round's answers only.
            serverDirectory.Clear();
            discoveredDeviceReports.Clear();

            var client = new SimpleMessageClient<VideoObjectQueryData>(OptimizerMessages.VideoObjectQuery);
            // The handler is attached before sending so that responses arriving during the call
            // are seen.
            client.OnResponseReceived += (s, e) =>
            {
                if ((MessageType)e.Data.MessageType == MessageType.DiscoveryResult)
                {
                    // Record which server stores view zone objects belonging to which video source device
                    foreach (var deviceReport in e.Data.Result.DeviceReports)
                    {
                        var deviceId = deviceReport.Key;
                        var deviceRecordingCoverage = deviceReport.Value;
                        
                        // The first server to report a device keeps it; later reports of the same
                        // device are only logged, and their coverage is dropped.
                        if (!serverDirectory.ContainsKey(deviceId))
                        {
                            serverDirectory[deviceId] = e.Source;
                            discoveredDeviceReports[deviceId] = deviceRecordingCoverage;
                        }
                        else
                        {
                            Log.Warn($"Data from device ({deviceId}) is available from multiple servers");
                        }
                    }
                }
            };

            var requestData = new VideoObjectQueryData(new SafeEnum<MessageType>(MessageType.DiscoveryQuery));

            // A null destination broadcasts to all servers; the call waits up to 10 seconds for
            // their responses.
            await client.SendMessageAsync(requestData, 
                null, // destination = all available servers
                true, // return when all expected responses are received
                timeoutSec: 10,
                Guid.NewGuid().ToString(),
                ct);

            // Set only after the send returns, so StartAsync refuses searches until discovery has
            // completed.
            IsServerInfoLoaded = true;
        }

        /// <summary>
        /// Keeps only requested cameras that some server reported, pairing each with the intersection
        /// of requested ranges and ranges the server holds.
        /// </summary>
        public List<DeviceParameters> GetAvailableDeviceParameters(List<DeviceParameters> targetDeviceParametersList)
        {
            var availableDeviceParametersList = new List<DeviceParameters>();
            foreach (var targetDeviceParameters in targetDeviceParametersList)
            {
                // A device missing from the reports yields the default pair, whose Value is null,
                // and the device is left out. Asking for two cameras of which only one was
                // discovered returns a one-element list.
                var deviceReport = this.discoveredDeviceReports.FirstOrDefault(p => p.Key == targetDeviceParameters.DeviceId).Value;

                if (deviceReport != null)
                {
                    var availableTimeRanges = targetDeviceParameters.TimeRanges.Intersection(deviceReport.DataRanges);
                    availableDeviceParametersList.Add(new DeviceParameters(targetDeviceParameters.Device, availableTimeRanges));
                }
            }

            return availableDeviceParametersList;
        }

        public async Task<SearchReport> StartAsync(SearchParameters searchParameters, CancellationToken ct = default)
        {
            // The report is built for every requested device up front, so it is returned even when
            // no page arrives or the search fails.
            var searchReport = new SearchReport(searchParameters.DeviceParameters.Select(d => d.Device));

            // An empty request returns at once, before the loaded check, so it works even without
            // discovery.
            if (searchParameters.DeviceParameters.Count == 0)
            {
                return searchReport;
            }

            if (!IsServerInfoLoaded)
            {
                throw new Exception("Server information is not loaded");
            }

            try
            {
                var client = new SimpleMessageClient<VideoObjectQueryData>(OptimizerMessages.VideoObjectQuery);

                client.OnResponseReceived += (s, e) =>
                {
                    // Each page carries its own device reports; the completion message the
                    // simulation sends has no Result and is skipped by the null check.
                    if ((MessageType)e.Data.MessageType == MessageType.DataResult)
                    {
                        var result = e.Data.Result;

                        if (result != null)
                        {
                            // The event carries the caller's cookie from the search parameters,
                            // not the message cookie created below.
                            OnObjectsFound.Invoke(this, new VideoObjectsFoundEventArgs(result.VideoObjects, searchParameters.Cookie));

                            foreach (var deviceReport in result.DeviceReports)
                            {
                                // Each page's report for a device is added to the running total
                                // for that device.
                                searchReport.DeviceReports[deviceReport.Key] += deviceReport.Value;
                            }
                        }
                    }
                };

                // All other search parameters, i.e. target color, vehicle type, etc. are evaluated inside the server itself
                var destinationFQID = searchParameters.DeviceParameters.Select(d => serverDirectory[d.DeviceId]).Distinct();

                string cookie = Guid.NewGuid().ToString();
                // Requests pages of at most 1000 objects in the order the caller chose.
                var queryParameters = new VideoObjectQueryParameters(searchParameters.DeviceParameters, searchParameters.AscendingOrder, 1000);
                var requestData = new VideoObjectQueryData(new SafeEnum<MessageType>(MessageType.DataQuery), parameters: queryParameters);

                // The destination sequence is lazy, so each device is looked up in serverDirectory
                // only when the sequence is enumerated; a device that discovery never reported has
                // no entry, and the indexer then throws KeyNotFoundException. Distinct sends one
                // query per server even when that server owns several requested devices. The call
                // waits up to 30 seconds.
                await client.SendMessageAsync(requestData,
                    destinationFQID,
                    true, // return when all expected responses are received
                    timeoutSec: 30,
                    cookie,
                    ct);
            }
            catch (SimpleMessageClientException cex)
            {
                // Failures are logged and not rethrown, so the caller gets whatever the report had
                // accumulated before the error.
                Log.Error("An error occurred. " + cex.Message);

                // Logs each server's own failure under its host name.
                foreach (var e in cex.SourceExceptions)
                {
                    Log.Error(e.Key.ServerId.ServerHostname + ": " + e.Value.Message);
                }
            }
            catch (TimeoutException)
            {
                Log.Error($"Timeout");
            }
            catch (Exception ex)
            {
                // An AggregateException is flattened, and its first inner exception is logged in
                // place of the wrapper.
                if (ex is AggregateException aex)
                {
                    ex = aex.Flatten().InnerException;
                }

                Log.Error("Communication error", ex);
            }

            return searchReport;
        }

        #region debug

        /// <summary>
        /// Registers, once per process, a responder that answers discovery and data queries with
        /// generated objects; the static field check stops a second registration.
        /// </summary>
        private void StartServerSimulation()
        {
            if (server == null)
            {
                server = new SimpleMessageServer<VideoObjectQueryData>(OptimizerMessages.VideoObjectQuery);
                server.OnMessageReceived += (s, e) =>
                {
                    Log.Debug($"New request from {e.Source.ServerId.ServerHostname}: {e.Data}");

                    // The handler returns at once and the answer is built asynchronously; any
                    // exception inside is passed to SendError with the request's cookie.
                    TaskLogExtensions.LogError(new Func<Task>(async () =>
                    {
                        try
                        {
                            if ((MessageType)e.Data.MessageType == MessageType.DataQuery)
                            {
                                var parameters = e.Data.Parameters;
                                // Page numbers keep counting across all devices and ranges of one
                                // request, including the completion messages.
                                int pageIndex = 0;

                                foreach (var deviceParameters in parameters.DeviceParametersList)
                                {
                                    foreach (var timeRange in deviceParameters.TimeRanges.Items)
                                    {
                                        // Objects are spaced 120 seconds apart. For a range from
                                        // 10:00 to 10:05 with page size 1000, objects start at
                                        // 10:00, 10:02 and 10:04; currentTime reaches 10:06, the
                                        // page reports 10:00 to 10:06 with a count of 3, and the
                                        // range ends.
                                        var currentTime = timeRange.From;
                                        while (true)
                                        {
                                            // Cancellation ends only the current range; the loops
                                            // go on to the next range and still send each device's
                                            // completion message.
                                            if (e.CancellationToken.IsCancellationRequested)
                                            {
                                                break;
                                            }

                                            var pageStartTime = currentTime;
                                            var videoObjectList = new List<VideoObject>();
                                            int objectCount = 0;
                                            for (int i = 0; i < parameters.PageSize; i++)
                                            {
                                                // A range whose From is not before To produces one
                                                // empty page with a count of 0.
                                                if (currentTime >= timeRange.To) { break; }

                                                videoObjectList.Add(CreateVideoObject(deviceParameters.DeviceId, currentTime));
                                                ++objectCount;

                                                currentTime += TimeSpan.FromSeconds(120);
                                            }

                                            // wait to simulate search work
                                            await Task.Delay(5, e.CancellationToken);

                                            // DataRanges should be set to all possible filtered ranges. Search engine might not return any objects on any of the ranges if got valid object count and filtered ranges
                                            var reportData = new Dictionary<DeviceId, DeviceReport>
                                            {
                                            { deviceParameters.DeviceId, new DeviceReport(null) { SearchedRanges = new TimeRangeCollection(pageStartTime, currentTime), DataRanges = new TimeRangeCollection(pageStartTime, currentTime), ObjectCount = objectCount, DetectedObjectAttributes = new SafeEnum<ObjectAttribute>(ObjectAttribute.ObjectType | ObjectAttribute.VehicleType) } }
                                            };

                                            var resultData = new VideoObjectQueryResult(reportData, videoObjectList);
                                            var queryData = new VideoObjectQueryData(new SafeEnum<MessageType>(MessageType.DataResult), result: resultData);
                                            server.SendResponse(queryData, e.Cookie, pageIndex++, false);

                                            if (currentTime >= timeRange.To) { break; }
                                        }
                                    }

                                    // Sent once per device after all its ranges, with no Result
                                    // and with true as the last argument, where the pages pass
                                    // false.
                                    var queryDataCompleted = new VideoObjectQueryData(new SafeEnum<MessageType>(MessageType.DataResult));
                                    server.SendResponse(queryDataCompleted, e.Cookie, pageIndex++, true);
                                }
                            }
                            else if ((MessageType)e.Data.MessageType == MessageType.DiscoveryQuery)
                            {
                                var deviceReports = new Dictionary<DeviceId, DeviceReport>();

                                // Three fixed ranges relative to now: two to one hours ago, four
                                // to three hours ago, and four days ago to five hours ago. Every
                                // device shares this one collection instance.
                                var simulatedRanges = new TimeRangeCollection();
                                simulatedRanges.Add(new TimeRange(DateTime.UtcNow.AddHours(-2), DateTime.UtcNow.AddHours(-1)));
                                simulatedRanges.Add(new TimeRange(DateTime.UtcNow.AddHours(-4), DateTime.UtcNow.AddHours(-3)));
                                simulatedRanges.Add(new TimeRange(DateTime.UtcNow.AddDays(-4), DateTime.UtcNow.AddHours(-5)));

                                // A null DebugDevices makes ToList throw, and the catch passes
                                // that exception to SendError.
                                DebugDevices.ToList().ForEach(d =>
                                {
                                    deviceReports[d] = new DeviceReport(null);
                                    deviceReports[d].DataRanges = simulatedRanges;
                                });

                                server.SendResponse(new VideoObjectQueryData(new SafeEnum<MessageType>(MessageType.DiscoveryResult), result: new VideoObjectQueryResult(deviceReports, null)), e.Cookie, 0, true);
                            }
                        }
                        catch (Exception ex)
                        {
                            server.SendError(ex, e.Cookie);
                        }
                    }).Invoke(), null);
                };
            }
        }

        /// <summary>
        /// Builds a 9-second Car whose highlight is its start time, with bounding-box samples at 0,
        /// 666 and 1123 milliseconds and no colours, so TryGetColor returns false for it. Each call
        /// takes the next value of the static id counter.
        /// </summary>
        private VideoObject CreateVideoObject(
            DeviceId deviceId,
            DateTime time)
        {
            var r = new Rectangle(0.0, 0.0, 0.5, 0.5);

            var motionTimeLine = new Sequence<Rectangle>(time);
            motionTimeLine.Add(time, r);
            motionTimeLine.Add(time.AddMilliseconds(666), r);
            motionTimeLine.Add(time.AddMilliseconds(1123), new Rectangle(0.3, 0.33, 0.5899, 0.5987));

            var trackingInfo = new ObjectTrackingInfo(
                            habitat: r,
                            travelDistance: 0.5,
                            boundingBoxSequence: motionTimeLine);

            return new VideoObject(
                        id: new SourceObjectId(deviceId, id++, "AnalyticsSceneDescription"),
                        startTimeUtc: time,
                        endTimeUtc: time.AddSeconds(9),
                        highlightTimeUtc: time,
                        objectClassType: new SafeEnum<ObjectClassType>(ObjectClassType.Car),
                        objectTrackingInfo: trackingInfo,
                        colorDescriptors: null);
        }

        #endregion debug
    }
}
