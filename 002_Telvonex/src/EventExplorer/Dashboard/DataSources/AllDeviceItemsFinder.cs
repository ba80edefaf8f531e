/*
 * Collects the enabled device items of one kind from every site by walking each site's
 * configuration tree through a Configuration API client. LoadAllAsync loops over the sites on a
 * pool thread; for each site, Init replaces the static client, and GetDevices recurses from that
 * kind's group folder. GetItemChildren fetches or reuses each node's children, IsDevice picks out
 * device nodes, and TryGetItem resolves them to platform Items. Because the client is one static
 * field, each site's walk must finish before the next Init closes it.
 */
using Telvonex.LoggerRegistryConfig;
using Telvonex.OptimizerCommon.Administration.MipSdk;
using Telvonex.OptimizerCommon.Util;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using VideoOS.ConfigurationAPI;
using VideoOS.Platform;

namespace Telvonex.EventExplorer.Dashboard.DataSources
{
    [System.ComponentModel.Localizable(false)]
    internal class AllDeviceItemsFinder
    {
        /// <summary>
        /// Shared by all instances; holds the connection to the site being walked and is closed and
        /// replaced by each Init call.
        /// </summary>
        private static ConfigApiClient client;

        /// <summary>
        /// In offline mode this returns an empty list without starting work. Cancellation surfaces
        /// as the OperationCanceledException thrown from GetDevices, not as an empty list, because
        /// only ObjectDisposedException is caught.
        /// </summary>
        public Task<List<Item>> LoadAllAsync(Guid deviceKind, CancellationToken ct = default)
        {
            if (EnvironmentManager.Instance.SmartClientInOfflineMode)
            {
                Log.Warn("Cannot load device items in offline mode");
                return Task.FromResult(new List<Item>());
            }
            return Task.Run(() =>
            {
                try
                {
                    List<Item> data = new List<Item>();
                    foreach (var site in new SiteFinder().FindAll().ToList())
                    {
                        // Must run before the path lookup below, since GetItem and every later
                        // child fetch go through the static client.
                        Init(site.LoginHost, site.LoginPort);
                        // For example, Kind.Camera gives "/CameraGroupFolder"; any other kind
                        // makes GetDeviceGroupFolderName throw NotImplementedException, which is
                        // not caught here.
                        var path = "/" + GetDeviceGroupFolderName(deviceKind);
                        // Grouping by FQID keeps the first item per FQID, so a device found under
                        // several groups counts once per site; duplicates across sites are not
                        // merged because this runs per site.
                        var items = GetDevices(client.GetItem(path), deviceKind, ct)
                            .Where(c => c.Enabled) // Only include enabled devices
                            .GroupBy(c => c.FQID) // Filter out duplicates
                            .Select(g => g.First()).ToList();
                        data.AddRange(items);
                    }
                    return data;
                }
                catch (ObjectDisposedException)
                {
                    // Items already gathered from earlier sites are discarded; the caller gets an
                    // empty list.
                    return new List<Item>();
                }
            });
        }

        /// <summary>
        /// The old client is closed before the new one is built, so only one connection is open at
        /// a time.
        /// </summary>
        private void Init(string hostName, int serverPort)
        {
            if (client != null)
            {
                client.Close();
                client = null;
            }
            client = new ConfigApiClient
            {
                ServerAddress = hostName,
                Serverport = serverPort
            };
            client.Initialize();
        }

        /// <summary>
        /// Depth-first search; cancellation is checked on entry and before each child, so a large
        /// tree can stop midway.
        /// </summary>
        private List<Item> GetDevices(ConfigurationItem configurationItem, Guid deviceKind, CancellationToken ct)
        {
            ct.ThrowIfCancellationRequested();
            var items = new List<Item>();
            foreach (var child in GetItemChildren(configurationItem))
            {
                ct.ThrowIfCancellationRequested();
                // Device children are added; other children are searched recursively.
                if (IsDevice(child))
                {
                    // Device nodes are never descended into, and ones that fail to resolve are
                    // dropped.
                    if (TryGetItem(child, deviceKind, out var item))
                    {
                        items.Add(item);
                    }
                }
                else
                {
                    items.AddRange(GetDevices(child, deviceKind, ct));
                }
            }
            return items;
        }

        /// <summary>
        /// Reads the node's "Id" property; a value that is not a GUID makes new Guid throw
        /// FormatException. The lookup uses the requested kind, which filters out devices of other
        /// kinds.
        /// </summary>
        private bool TryGetItem(ConfigurationItem configurationItem, Guid deviceKind, out Item item)
        {
            var id = configurationItem.Properties.FirstOrDefault(p => p.Key == "Id")?.Value;
            if (!string.IsNullOrEmpty(id))
            {
                item = Configuration.Instance.GetItem(new Guid(id), deviceKind);
                return item != null;
            }
            item = null;
            return false;
        }

        /// <summary>
        /// Ignores the requested kind; any of these six types counts as a device, and TryGetItem
        /// does the kind filtering.
        /// </summary>
        private bool IsDevice(ConfigurationItem configurationItem)
        {
            return configurationItem.ItemType == "Camera"
                || configurationItem.ItemType == "Microphone"
                || configurationItem.ItemType == "Speaker"
                || configurationItem.ItemType == "Metadata"
                || configurationItem.ItemType == "InputEvent"
                || configurationItem.ItemType == "Output";
        }

        private string GetDeviceGroupFolderName(Guid deviceKind)
        {
            if (deviceKind == Kind.Camera)
            {
                return "CameraGroupFolder";
            }
            if (deviceKind == Kind.Microphone)
            {
                return "MicrophoneGroupFolder";
            }
            if (deviceKind == Kind.Speaker)
            {
                return "SpeakerGroupFolder";
            }
            if (deviceKind == Kind.Metadata)
            {
                return "MetadataGroupFolder";
            }
            if (deviceKind == Kind.InputEvent)
            {
                return "InputEventGroupFolder";
            }
            if (deviceKind == Kind.Output)
            {
                return "OutputGroupFolder";
            }

            throw new NotImplementedException();
        }

        /// <summary>
        /// Caches the fetched children on the node so a later visit skips the server call; a null
        /// result is stored too and returned as an empty list.
        /// </summary>
        private IEnumerable<ConfigurationItem> GetItemChildren(ConfigurationItem item)
        {
            var children = item.ChildrenFilled ? item.Children : client.GetChildItems(item.Path);
            item.ChildrenFilled = true;
            item.Children = children;
            return children ?? (IEnumerable<ConfigurationItem>)new List<ConfigurationItem>();
        }
    }
}
