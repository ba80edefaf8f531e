// Stand-in for the video management host's client SDK: only the members this plug-in calls.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using VideoOS.Platform;
using VideoOS.Platform.StandIn;

namespace VideoOS.ConfigurationAPI
{
    /// <summary>
    /// The configuration API over the site's devices. Paths:
    /// <code>
    /// /CameraGroupFolder (and Microphone, Speaker, Metadata, InputEvent, Output)  all devices of the kind
    /// RecordingServer[server id]                  the hardware on the server, one per camera
    /// Hardware[camera id]                         CameraFolder, MicrophoneFolder, ... OutputFolder
    /// Hardware[camera id]/CameraFolder            the hardware's devices of that kind
    /// Camera[id] (and Microphone[id], ...)        a device; its Properties hold "Id"; its one child
    ///                                             is its settings ("Settings")
    /// /RoleFolder                                 the roles; Properties hold "Name"
    /// Role[name]/UserFolder                       the role's users; Properties hold "Identity"
    /// </code>
    /// </summary>
    public class ConfigApiClient
    {
        private static readonly string[] deviceTypes = { "Camera", "Microphone", "Speaker", "Metadata", "InputEvent", "Output" };

        private static readonly Guid[] deviceKinds = { Kind.Camera, Kind.Microphone, Kind.Speaker, Kind.Metadata, Kind.InputEvent, Kind.Output };

        private static readonly Regex pathPattern = new Regex(@"^/?(\w+?)(\[(.*)\])?(/(\w+))?$");

        public string ServerAddress { get; set; }

        public int Serverport { get; set; }

        public void Initialize()
        {
        }

        public void Close()
        {
        }

        public ConfigurationItem GetItem(string path)
        {
            var match = pathPattern.Match(path);
            var type = match.Groups[5].Success ? match.Groups[5].Value : match.Groups[1].Value;
            if (deviceTypes.Contains(type) && !match.Groups[5].Success)
            {
                return new ConfigurationItem(path, type, new Property("Id", match.Groups[3].Value));
            }
            return new ConfigurationItem(path, type);
        }

        public ConfigurationItem[] GetChildItems(string path)
        {
            var site = SiteFolder.Site;
            var match = pathPattern.Match(path);
            var type = match.Groups[1].Value;
            var id = match.Groups[3].Value;
            var folder = match.Groups[5].Value;
            if (path.StartsWith("/") && type.EndsWith("GroupFolder"))
            {
                return Devices(site.GetItemsByKind(KindOf(type.Replace("GroupFolder", ""))));
            }
            if (type == "RecordingServer")
            {
                return site.Cameras
                    .Where(c => c.FQID.ServerId.Id == Guid.Parse(id))
                    .Select(c => new ConfigurationItem("Hardware[" + c.FQID.ObjectId + "]", "Hardware"))
                    .ToArray();
            }
            if (type == "Hardware" && folder == string.Empty)
            {
                return deviceTypes.Select(t => new ConfigurationItem(path + "/" + t + "Folder", t + "Folder")).ToArray();
            }
            if (type == "Hardware" && site.Hardware.TryGetValue(Guid.Parse(id), out var devices))
            {
                var kind = KindOf(folder.Replace("Folder", ""));
                return Devices(devices.Where(d => d.FQID.Kind == kind));
            }
            if (path == "/RoleFolder")
            {
                return site.Roles.Keys.Select(r => new ConfigurationItem("Role[" + r + "]", "Role", new Property("Name", r))).ToArray();
            }
            if (type == "Role" && site.Roles.TryGetValue(id, out var identities))
            {
                return identities.Select(i => new ConfigurationItem(path + "/User[" + i + "]", "User", new Property("Identity", i))).ToArray();
            }
            if (deviceTypes.Contains(type) && folder == string.Empty)
            {
                return new[] { new ConfigurationItem(path + "/Settings", "Settings") };
            }
            return new ConfigurationItem[0];
        }

        /// <summary>
        /// The item at the path, with the children of the listed types filled in below it.
        /// </summary>
        public ConfigurationItem[] GetChildItemsHierarchy(string path, string[] itemTypes, ItemFilter[] itemFilters)
        {
            var root = GetItem(path);
            Fill(root, itemTypes);
            return new[] { root };
        }

        private void Fill(ConfigurationItem item, string[] itemTypes)
        {
            item.Children = GetChildItems(item.Path).Where(c => itemTypes.Contains(c.ItemType)).ToArray();
            item.ChildrenFilled = true;
            foreach (var child in item.Children)
            {
                Fill(child, itemTypes);
            }
        }

        private static ConfigurationItem[] Devices(IEnumerable<Item> devices)
        {
            return devices
                .Select(d => new ConfigurationItem(TypeOf(d.FQID.Kind) + "[" + d.FQID.ObjectId + "]", TypeOf(d.FQID.Kind), new Property("Id", d.FQID.ObjectId.ToString())))
                .ToArray();
        }

        private static Guid KindOf(string type)
        {
            return deviceKinds[Array.IndexOf(deviceTypes, type)];
        }

        private static string TypeOf(Guid kind)
        {
            return deviceTypes[Array.IndexOf(deviceKinds, kind)];
        }
    }
}
