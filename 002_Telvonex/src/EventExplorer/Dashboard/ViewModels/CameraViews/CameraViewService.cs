/*
 * Builds the dashboard's camera views: one view for all cameras, plus one for each operator view
 * found by walking the client's view group tree. The loading task is cached in a static field, so
 * all instances and concurrent callers share one load until it faults or a refresh is requested.
 * GetViewAsync maps a window item to one of those views through the id of the window's first
 * child. The load also seeds the shared camera data cache from the operator views when the cache
 * comes back empty. Failures are rethrown, and the connection-type and not-logged-on ones are
 * wrapped in CameraViewLoadException.
 */
using Telvonex.EventExplorer.Dashboard.DataSources.Camera;
using Telvonex.EventExplorer.Properties;
using Telvonex.LoggerRegistryConfig;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net.Http;
using System.ServiceModel;
using System.Threading.Tasks;
using VideoOS.Platform;
using VideoOS.Platform.Client;

namespace Telvonex.EventExplorer.Dashboard.ViewModels.CameraViews
{
    internal class CameraViewService : ICameraViewService
    {
        private static readonly Guid AllCamerasViewId = new Guid("06507207-4D4D-4252-9EC3-D2B13B3F14F5");
        /// <summary>
        /// Shared by every instance, so a refresh from one caller replaces the views seen by all
        /// callers.
        /// </summary>
        private static Task<List<CameraView>> getViewTask;

        public Task<List<CameraView>> GetAllViewsAsync(bool refresh = false)
        {
            // A canceled task does not count as faulted, so it stays cached until a refresh is
            // requested.
            if ((getViewTask == null || getViewTask.IsFaulted) || refresh)
            {
                getViewTask = LoadViewsAsync();
            }
            return getViewTask;
        }

        public async Task<CameraView> GetViewAsync(Item window, bool refresh = false)
        {
            // Only the window's first child is examined. A window whose first child is not a view
            // layout, or whose layout id matches no loaded view, yields null.
            if (window.GetChildren().FirstOrDefault() is ViewAndLayoutItem viewLayout)
            {
                var allViews = await GetAllViewsAsync(refresh);
                return allViews.FirstOrDefault(v => v.Id == viewLayout.FQID.ObjectId);
            }
            return null;
        }

        private async Task<List<CameraView>> LoadViewsAsync()
        {
            try
            {
                Stopwatch stopWatch = Stopwatch.StartNew();

                IList<CameraView> operatorViews = GetOperatorViews(ClientControl.Instance.GetViewGroupItems());
                await CameraDataCache.Instance.InitAsync();

                // Example: if operator views V1 {A, B} and V2 {B, C} are found, the cache becomes
                // [A, B, C], keeping the first item for each object id.
                if (CameraDataCache.Instance.AllCameras.Count() == 0)
                {
                    // Set the AllCameras if we got them from the operator views
                    CameraDataCache.Instance.AllCameras = operatorViews.SelectMany(v => v.Cameras).GroupBy(c => c.FQID.ObjectId).Select(g => g.First()).ToList();
                }

                // The all-cameras view always comes first and has an empty path; the operator
                // views follow in tree-walk order.
                var views = new List<CameraView>
                {
                    new CameraView(AllCamerasViewId, Resources.DashboardAllCamerasView, string.Empty, CameraViewType.AllCamerasView, CameraDataCache.Instance.AllCameras.ToList())
                };

                views.AddRange(operatorViews);

                Log.Debug(string.Format("Dashboard camera views loaded. ({0:0.0} s)", stopWatch.Elapsed.TotalSeconds));

                return views;
            }
            catch (Exception e)
            {
                // Only one level of AggregateException is unwrapped. Cancellation passes through
                // unchanged.
                if (e is AggregateException) e = e.InnerException;
                if (e is TaskCanceledException) throw e;
                if (e is CommunicationException ||
                    e is MIPException ||
                    e is TimeoutException ||
                    e is ObjectDisposedException ||
                    e is HttpRequestException)
                {
                    throw new CameraViewLoadException("Failed to load camera views. " + e.Message, e);
                }

                if (!EnvironmentManager.Instance.ApplicationLoggedOn)
                {
                    throw new CameraViewLoadException("Could not load camera views. Not logged on.");
                }

                // A bare throw rethrows the originally caught exception, not the unwrapped inner
                // one.
                throw;
            }
        }

        /// <summary>
        /// Walks the view group tree depth-first. A node that has any view-item children is treated
        /// as a view and is not descended into; any other node with children is searched with its
        /// name added to the path. For example, Site &gt; Floor1 &gt; Lobby, where Lobby holds the
        /// view items, gives Lobby the path "Site/Floor1".
        /// </summary>
        private IList<CameraView> GetOperatorViews(IList<Item> parents, List<string> path = null)
        {
            List<CameraView> views = new List<CameraView>();

            if (path == null)
            {
                path = new List<string>();
            }

            foreach (var p in parents)
            {
                List<Item> children = p.GetChildren();
                IEnumerable<Item> viewItems = children.Where(c => c.FQID.Kind.Equals(Kind.ViewItemInstance));

                if (viewItems.Any())
                {
                    // View items that do not resolve to a camera, disabled cameras, duplicate ids
                    // and the empty Guid are dropped. A view left with no cameras is omitted
                    // entirely.
                    List<Item> cameras = viewItems
                        .Select(c => GetCameraFromViewItem(c))
                        .Where(c => c is object)
                        .Where(c => c.Enabled)
                        .GroupBy(c => c.FQID.ObjectId)
                        .Where(g => g.Key != default(Guid))
                        .Select(g => g.First())
                        .ToList();

                    if (cameras.Any())
                    {
                        views.Add(new CameraView(p.FQID.ObjectId, p.Name, string.Join("/", path), CameraViewType.OperatorView, cameras.ToList()));
                    }
                }
                else if (children.Any())
                {
                    views.AddRange(GetOperatorViews(children, path.Concat(new[] { p.Name }).ToList()));
                }
            }
            return views;
        }

        /// <summary>
        /// The CameraId property takes precedence over EmbeddedCameraFQID, and an item with neither
        /// property gives null. Guid.Parse throws FormatException on text that is not a Guid.
        /// </summary>
        private Item GetCameraFromViewItem(Item viewItem)
        {
            Guid cameraId;
            if (viewItem.Properties.TryGetValue("CameraId", out string id))
            {
                cameraId = Guid.Parse(id);
            }
            else if (viewItem.Properties.TryGetValue("EmbeddedCameraFQID", out string fqid))
            {
                cameraId = new FQID(fqid).ObjectId;
            }
            else
            {
                return null;
            }
            return Configuration.Instance.GetItem(cameraId, Kind.Camera);
        }
    }
}
