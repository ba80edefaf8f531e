/*
 * Builds the dashboard's camera views. There is one view with every camera, plus one view for each
 * operator layout that shows enabled cameras. Each view carries its cameras, their related
 * devices, and a map from each related device back to a camera. The load result is cached in a
 * static task that every instance shares, so GetAllViewsAsync and GetViewAsync reuse it until a
 * refresh is requested or the last load faulted. LoadViewsAsync gathers the cameras first, builds
 * the camera-to-related-devices map once, and then hands that map to every view it creates.
 */
using Telvonex.EventExplorer.Dashboard.Ext;
using Telvonex.EventExplorer.Properties;
using Telvonex.LoggerRegistryConfig;
using Telvonex.OptimizerCommon.Util.ErrorHandling;
using Telvonex.OptimizerCommon.Util.Ext;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net.Http;
using System.ServiceModel;
using System.Threading.Tasks;
using VideoOS.Platform;
using VideoOS.Platform.Client;
using VideoOS.Platform.ConfigurationItems;
using Camera = VideoOS.Platform.ConfigurationItems.Camera;

namespace Telvonex.EventExplorer.Dashboard.DataSources
{
    internal class CameraViewService : ICameraViewService
    {
        /// <summary>
        /// Fixed id of the all-cameras view, so it stays the same across reloads; operator views
        /// take their ids from their view group items.
        /// </summary>
        static readonly Guid AllCamerasViewId = new Guid("06507207-4D4D-4252-9EC3-D2B13B3F14F5");

        /// <summary>
        /// Shared by all instances; a running or finished task is handed to later callers
        /// unchanged.
        /// </summary>
        static Task<List<CameraView>> getViewTask;

        public Task<List<CameraView>> GetAllViewsAsync(bool refresh = false)
        {
            // A new load starts when there is none, the last one faulted, or refresh is set. A
            // cancelled task is reused, because IsFaulted is false for it.
            if ((getViewTask == null || getViewTask.IsFaulted) | refresh)
            {
                getViewTask = LoadViewsAsync();
            }

            return getViewTask;
        }

        public async Task<CameraView> GetViewAsync(Item window, bool refresh = false)
        {
            // The window's first child must be a ViewAndLayoutItem. Its ObjectId is matched
            // against view ids, giving null when the child has another type or no view matches.
            var parent = window.GetChildren().FirstOrDefault() as ViewAndLayoutItem;

            if (parent != null)
            {
                return (await GetAllViewsAsync(refresh)).FirstOrDefault(v => v.Id == parent.FQID.ObjectId);
            }

            return null;
        }

        async Task<List<CameraView>> LoadViewsAsync()
        {
            try
            {
                var stopWatch = Stopwatch.StartNew();

                var allCameras = await GetAllCamerasAsync();
                // Needs the complete camera list, since this one map feeds the all-cameras view
                // and every operator view below.
                var cameraToRelatedDevicesMap = await CreateCameraToRelatedDevicesMapAsync(allCameras);

                var views = new List<CameraView>
                {
                    new CameraView(AllCamerasViewId, Resources.DashboardAllCamerasView, CameraViewType.AllCamerasView,
                        GetAllDevices(allCameras, cameraToRelatedDevicesMap),
                        CreateDeviceToCameraMap(allCameras, cameraToRelatedDevicesMap))
                };

                views.AddRange(GetOperatorViews(ClientControl.Instance.GetViewGroupItems(), cameraToRelatedDevicesMap));

                Log.Debug($"Dashboard camera views loaded. ({stopWatch.Elapsed.TotalSeconds:0.0} s)");

                return views;
            }
            catch (Exception ex)
            {
                // Classifies by the first inner exception, so a wrapped failure is judged by its
                // cause.
                if (ex is AggregateException)
                {
                    ex = ex.InnerException;
                }

                if (ex is TaskCanceledException)
                {
                    throw ex;
                }

                // Connection, platform, timeout and disposal failures become
                // CameraViewLoadException, keeping the cause as the inner exception.
                if (ex is CommunicationException || ex is MIPException || ex is TimeoutException || ex is ObjectDisposedException || ex is HttpRequestException)
                {
                    throw new CameraViewLoadException("Failed to load camera views. " + ex.Message, ex);
                }

                // Any other failure while not logged on is reported as a logon problem. Otherwise
                // the bare throw rethrows the exception first caught, so an AggregateException
                // still comes out wrapped.
                if (!EnvironmentManager.Instance.ApplicationLoggedOn)
                {
                    throw new CameraViewLoadException("Could not load camera views. Not logged on.");
                }

                throw;
            }
        }

        async Task<List<Item>> GetAllCamerasAsync()
        {
            var allCameras = new List<Item>();

            // In offline mode the device lookup is skipped, so the list stays empty and the
            // fallback below is used.
            if (!EnvironmentManager.Instance.SmartClientInOfflineMode)
            {
                allCameras = await new AllDeviceItemsFinder().LoadAllAsync(Kind.Camera);
            }

            // When no cameras were found, the cameras shown in operator views are used instead,
            // built with an empty related-devices map.
            return allCameras.Any()
                ? allCameras
                : GetOperatorViews(ClientControl.Instance.GetViewGroupItems())
                    .SelectMany(v => v.Cameras).ToList();
        }

        IList<CameraView> GetOperatorViews(IList<Item> parents, Dictionary<Item, List<Item>> cameraToRelatedDevicesMap = null)
        {
            // With no map given, the views list only their cameras, because the related-devices
            // lookups find nothing.
            cameraToRelatedDevicesMap = cameraToRelatedDevicesMap ?? new Dictionary<Item, List<Item>>();
            var cameraViews = new List<CameraView>();

            foreach (var parent in parents)
            {
                var children = parent.GetChildren();
                var viewItemInstances = children.Where(c => c.FQID.Kind.Equals(Kind.ViewItemInstance));
                // A parent with view item instances is treated as a layout. Otherwise its children
                // are searched recursively, and a parent with no children adds nothing.
                if (viewItemInstances.Any())
                {
                    // View items with no resolvable camera or with a disabled camera are dropped.
                    // Duplicates are removed by FQID, so two tiles showing camera A yield A once.
                    var cameras = viewItemInstances
                        .Select(c => GetCameraFromViewItem(c))
                        .Where(c => c != null)
                        .Where(c => c.Enabled)
                        .GroupBy(c => c.FQID)
                        .Select(g => g.First())
                        .ToList();

                    if (cameras.Any())
                    {
                        cameraViews.Add(new CameraView(parent.FQID.ObjectId, parent.Name, CameraViewType.OperatorView,
                            GetAllDevices(cameras, cameraToRelatedDevicesMap),
                            CreateDeviceToCameraMap(cameras, cameraToRelatedDevicesMap)));
                    }
                }
                else if (children.Any())
                {
                    cameraViews.AddRange(GetOperatorViews(children, cameraToRelatedDevicesMap));
                }
            }

            return cameraViews;
        }

        List<Item> GetAllDevices(List<Item> cameras, Dictionary<Item, List<Item>> cameraToRelatedDevicesMap)
        {
            return cameras.Concat(GetDistinctRelatedDevices(cameras, cameraToRelatedDevicesMap)).ToList();
        }

        List<Item> GetDistinctRelatedDevices(List<Item> cameras, Dictionary<Item, List<Item>> cameraToRelatedDevicesMap)
        {
            // Keeps the map entries whose camera is in the list, flattens them, and dedupes by
            // FQID. Example: with A→[X,Y] and B→[Y], cameras [A,B] give [X,Y].
            return cameraToRelatedDevicesMap
                .Where(d => cameras.Any(c => c.FQID.Equals(d.Key.FQID)))
                .SelectMany(d => d.Value)
                .GroupBy(c => c.FQID)
                .Select(g => g.First())
                .ToList();
        }

        async Task<Dictionary<Item, List<Item>>> CreateCameraToRelatedDevicesMapAsync(List<Item> cameras)
        {
            // Runs on the thread pool because GetRelatedDevices does a lookup for every camera.
            return await Task.Run(() => cameras.ToDictionary(c => c, c => GetRelatedDevices(c)));
        }

        Dictionary<Item, Item> CreateDeviceToCameraMap(List<Item> cameras, Dictionary<Item, List<Item>> cameraToRelatedDevicesMap)
        {
            // Each related device maps to the first map entry whose list contains it, so a device
            // shared by two cameras maps to only one of them.
            return GetDistinctRelatedDevices(cameras, cameraToRelatedDevicesMap).ToDictionary(
                c => c,
                c => cameraToRelatedDevicesMap.FirstOrDefault(d => d.Value.Contains(c)).Key);
        }

        List<Item> GetRelatedDevices(Item camera)
        {
            IEnumerable<Item> cameraInputs = GetCameraInputs(camera);

            // Combines the camera's related items with its hardware's input events, keeping only
            // non-null, enabled items.
            return camera.GetRelated()
                .Concat(cameraInputs)
                .Where(d => d != null)
                .Where(d => d.Enabled)
                .ToList();
        }

        IEnumerable<Item> GetCameraInputs(Item cameraItem)
        {
            // Offline there is no configuration to query, so no inputs are returned.
            if (EnvironmentManager.Instance.SmartClientInOfflineMode)
            {
                return new List<Item>();
            }

            try
            {
                var camera = new Camera(cameraItem.FQID);
                // The hardware is located through the camera's ParentItemPath on the camera's own
                // server.
                var cameraDevice = new VideoOS.Platform.ConfigurationItems.Hardware(cameraItem.FQID.ServerId, camera.ParentItemPath);

                return cameraDevice.InputEventFolder.InputEvents
                    .Select(i => Configuration.Instance.GetItem(Guid.Parse(i.Id), Kind.InputEvent))
                    .Where(d => d != null)
                    .Where(d => d.Enabled)
                    .ToList();
            }
            catch (Exception ex)
            {
                // Only format errors and the types IsKnownType accepts are logged and ignored; any
                // other error propagates to LoadViewsAsync.
                if (!(ex is FormatException) && !MilestoneExceptions.IsKnownType(ex)) throw;

                Log.Error($"Get input devices from camera '{cameraItem.Name}' failed. {ex.Message}");

                return new List<Item>();
            }
        }

        Item GetCameraFromViewItem(Item viewItem)
        {
            Guid id;

            // CameraId is checked before EmbeddedCameraFQID. A malformed CameraId makes Guid.Parse
            // throw.
            if (viewItem.Properties.TryGetValue("CameraId", out var cameraId))
            {
                id = Guid.Parse(cameraId);
            }
            else if (viewItem.Properties.TryGetValue("EmbeddedCameraFQID", out var embeddedCameraFQID))
            {
                id = new FQID(embeddedCameraFQID).ObjectId;
            }
            else
            {
                return null;
            }

            // Returns whatever GetItem returns; GetOperatorViews drops null results.
            return Configuration.Instance.GetItem(id, Kind.Camera);
        }
    }
}
