/*
 * Gathers every enabled device of one kind across all sites and pairs each with the full list of
 * enabled items on its hardware. LoadAllAsync walks the sites from SiteFinder and points the
 * shared static ConfigApiClient at each site's login host. It then lists that site's recording
 * servers and loads each server's configuration subtree, restricted to folder and device types.
 * GetDevicesFromItemTree descends through folders to Hardware nodes, where
 * GetItemsFromHardwareTree collects the enabled items resolved through the platform Configuration.
 * Because the client is static and replaced per site, Init must run before any tree load for that
 * site.
 */
using Telvonex.OptimizerCommon.Tracking;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Telvonex.OptimizerCommon.Administration.MipSdk;
using Telvonex.OptimizerCommon.Util;
using Telvonex.LoggerRegistryConfig;
using VideoOS.ConfigurationAPI;
using VideoOS.Platform;
using VideoOS.Platform.ConfigurationItems;

namespace Telvonex.EventExplorer.Dashboard.DataSources.Camera
{
    [System.ComponentModel.Localizable(false)]
    internal class AllDeviceItemsFinder
    {
        /// <summary>
        /// Container node types that are descended into; Hardware also marks where one device group
        /// begins.
        /// </summary>
        private readonly List<string> parentTypes = new List<string>
        {
            "Hardware",
            "CameraFolder",
            "MicrophoneFolder",
            "SpeakerFolder",
            "MetadataFolder",
            "InputEventFolder",
            "OutputFolder"
        };

        /// <summary>
        /// Leaf node types resolved to platform items; each has a matching case in GetDeviceKind.
        /// </summary>
        private readonly List<string> itemTypes = new List<string>
        {
            "Camera",
            "Microphone",
            "Speaker",
            "Metadata",
            "InputEvent",
            "Output"
        };

        /// <summary>
        /// Shared by all instances and replaced on each Init, so it refers to the site most
        /// recently passed to Init.
        /// </summary>
        private static ConfigApiClient client;

        /// <summary>
        /// Returns one pair per matching device: the key is the device and the value lists every
        /// enabled item on its hardware, the key included. Example: hardware with a camera and a
        /// microphone, asked for Kind.Camera, yields one pair whose value holds both items.
        /// </summary>
        public async Task<List<KeyValuePair<Item, IEnumerable<Item>>>> LoadAllAsync(Guid deviceKind,
            CancellationToken ct = default(CancellationToken)) {
            try {
                // In offline mode, an empty list is returned before any server or client call.
                if(EnvironmentManager.Instance.SmartClientInOfflineMode) {
                    Log.Warn("Cannot load device items in offline mode");
                    return new List<KeyValuePair<Item, IEnumerable<Item>>>();
                }

                Stopwatch sw = Stopwatch.StartNew();
                List<KeyValuePair<Item, IEnumerable<Item>>> allDevices = new List<KeyValuePair<Item, IEnumerable<Item>>>();

                List<SiteData> sites = new SiteFinder().FindAll().ToList();

                foreach(var site in sites) {
                    var siteLoadStartTime = sw.Elapsed;
                    // Must precede the tree loads below, which query through the static client.
                    Init(site.LoginHost, site.LoginPort);

                    var recordingServers = await GetRecordingServersAsync(site);
                    Log.Info(
                        $"Found {recordingServers.Count} recording servers on " +
                        $"{site.SiteId.ServerHostname} in {(sw.Elapsed - siteLoadStartTime).TotalSeconds}s");

                    foreach(RecordingServer recServer in recordingServers) {
                        // Cancellation is checked between recording servers; the recording server
                        // list fetch takes no token.
                        ct.ThrowIfCancellationRequested();

                        var deviceLoadStartTime = sw.Elapsed;
                        List<KeyValuePair<Item, IEnumerable<Item>>> devices =
                            await GetDevicesFromRecordingServerAsync(site, recServer, deviceKind, ct);
                        Log.Info($"Loaded {devices.Count} devices from '{recServer.DisplayName}' " +
                                 $"in {(sw.Elapsed - deviceLoadStartTime).TotalSeconds}s");
                        allDevices.AddRange(devices);
                    }
                }

                Log.Info($"Total devices loaded: {allDevices.Count} ({sw.Elapsed.TotalSeconds}s)");
                return allDevices;
            } catch(Exception ex) {
                // A NullReferenceException while not logged on yields an empty result; any other
                // exception is rethrown unchanged.
                if(ex is NullReferenceException && !EnvironmentManager.Instance.ApplicationLoggedOn)
                    return new List<KeyValuePair<Item, IEnumerable<Item>>>();
                throw;
            }
        }

        private void Init(string hostName, int serverPort) {
            // Closes the previous site's client before connecting to the next one.
            if (client != null) {
                client.Close();
                client = null;
            }

            client = new ConfigApiClient {
                ServerAddress = hostName,
                Serverport = serverPort
            };
            client.Initialize();
        }

        private Task<ICollection<RecordingServer>> GetRecordingServersAsync(SiteData site) {
            // Runs the blocking management server query on the thread pool so the caller can await
            // it.
            return Task.Run(() => new ManagementServer(site.SiteId).RecordingServerFolder.RecordingServers);
        }

        private async Task<List<KeyValuePair<Item, IEnumerable<Item>>>> GetDevicesFromRecordingServerAsync(SiteData site,
            RecordingServer recServer, Guid deviceKind, CancellationToken ct) {
            try {
                // Requests only folder and device node types, so GetDevicesFromItemTree sees just
                // the nodes it handles.
                ConfigurationItem recServerChild = await LoadItemTreeAsync(recServer.Path,
                    parentTypes.Concat(itemTypes));
                return GetDevicesFromItemTree(site, recServerChild, deviceKind, ct);
            } catch (System.ServiceModel.FaultException<ConfigurationFaultException.ServerExceptionFault> ex) when (ex.Message.ToLowerInvariant().Contains("guid")) {
                // This try-catch is here to catch one specific problem, unrecognized guids.
                Log.Error("Failed to load devices from recording server. Unrecognized Guid format.");
            } catch (ObjectDisposedException) {
                // This happens sometimes if the environment is closed during the operation. It is swallowed silently,
                // and the same as if no devices were found.
            } catch (Exception ex) {
                Tracker.Instance.TrackError("Failed Load Devices From Recording Server", ex);
                // A general Exception is caught, to not crash the application and are instead tracked,
                // and the same as if no devices were found.
            }

            return new List<KeyValuePair<Item, IEnumerable<Item>>>();
        }

        private Task<ConfigurationItem> LoadItemTreeAsync(string path,
            IEnumerable<string> itemTypes) {
            var itemFilters = itemTypes.Select(t => new ItemFilter(t, new PropertyFilter[0])).ToList();
            // FirstOrDefault keeps the first returned root, or null when none comes back;
            // GetDevicesFromItemTree treats null as empty.
            return Task.Run(() => client.GetChildItemsHierarchy(path, itemTypes.ToArray(), itemFilters.ToArray()).FirstOrDefault());
        }

        private List<KeyValuePair<Item, IEnumerable<Item>>> GetDevicesFromItemTree(SiteData site,
            ConfigurationItem item, Guid deviceKind, CancellationToken ct) {
            // Checked at each recursion level, so deep folder trees stop soon after cancellation.
            ct.ThrowIfCancellationRequested();

            List<KeyValuePair<Item, IEnumerable<Item>>> result = new List<KeyValuePair<Item, IEnumerable<Item>>>();

            // Nodes whose children were not loaded contribute nothing.
            if(item != null && item.ChildrenFilled) {
                foreach(ConfigurationItem configurationItem in item.Children) {
                    if(configurationItem.ItemType == "Hardware") {
                        // The hardware's item list is built once and shared as the value of every
                        // pair from this hardware.
                        var itemList = GetItemsFromHardwareTree(site, configurationItem, ct).ToList();
                        result.AddRange(itemList.Where(c => c.FQID.Kind == deviceKind)
                            .Select(i => new KeyValuePair<Item, IEnumerable<Item>>(i, itemList)));
                    }
                    else if(parentTypes.Contains(configurationItem.ItemType)) {
                        // Non-hardware folders are searched recursively for nested Hardware nodes.
                        result.AddRange(GetDevicesFromItemTree(site, configurationItem, deviceKind, ct));
                    }
                }
            }

            return result;
        }

        private IEnumerable<Item> GetItemsFromHardwareTree(SiteData site, ConfigurationItem configurationItem, CancellationToken ct) {
            List<Item> result = new List<Item>();

            if(configurationItem != null && configurationItem.ChildrenFilled) {
                foreach(ConfigurationItem configItem in configurationItem.Children) {
                    // Inside one hardware, folders such as CameraFolder are flattened into a
                    // single item list.
                    if(parentTypes.Contains(configItem.ItemType)) {
                        result.AddRange(GetItemsFromHardwareTree(site, configItem, ct));
                    }
                    else if(itemTypes.Contains(configItem.ItemType)) {
                        var actualItem = GetItemOrDefault(configItem);

                        // Unresolvable or disabled items are left out, so they appear neither as
                        // keys nor in value lists.
                        if (actualItem != null && actualItem.Enabled)
                            result.Add(actualItem);
                    }
                }
            }

            return result;
        }

        private Item GetItemOrDefault(ConfigurationItem configurationItem) {
            // The node's "Id" property holds the item Guid; a missing or empty value yields null.
            string fqidId = configurationItem.Properties.FirstOrDefault(p => p.Key == "Id")?.Value;

            if (!string.IsNullOrEmpty(fqidId))
                return Configuration.Instance.GetItem(new Guid(fqidId), GetDeviceKind(configurationItem));

            return null;
        }

        private Guid GetDeviceKind(ConfigurationItem configurationItem) {
            // Only itemTypes entries reach this method from GetItemsFromHardwareTree, and all six
            // have a case here, so the default branch is not hit from that path.
            switch(configurationItem.ItemType) {
                case "Camera": return Kind.Camera;
                case "Microphone": return Kind.Microphone;
                case "Speaker": return Kind.Speaker;
                case "Metadata": return Kind.Metadata;
                case "InputEvent": return Kind.InputEvent;
                case "Output": return Kind.Output;
                default: throw new ArgumentOutOfRangeException(nameof(configurationItem));
            }
        }
    }
}
