// Stand-in for the video management host's client SDK: stand-in only, the site it serves.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using VideoOS.Platform.Login;
using VideoOS.Platform.Proxy.Alarm;

namespace VideoOS.Platform.StandIn
{
    /// <summary>
    /// The site read from site.json. Every key is optional; ids are Guids, times are ISO 8601
    /// (UTC unless an offset is given), "enabled" defaults to true.
    /// <code>
    /// {
    ///   "servers":     [ { "id", "name", "hostname", "type" } ],
    ///   "cameras":     [ { "id", "name", "server", "enabled", "state", "properties": { "key": "value" } } ],
    ///   "metadata":    [ { "id", "name", "camera", "enabled", "properties" } ],
    ///   "microphones", "speakers", "inputs", "outputs": same shape as "metadata",
    ///   "views":       [ { "id", "name", "children": [ ...groups or views... ] }     (a view group)
    ///                    { "id", "name", "items": [ "camera id", { "key": "value" } ] } ], (a view)
    ///   "windows":     [ { "id", "name", "view" } ],
    ///   "users":       [ { "name", "fullName", "identity", "roles": [ "role name" ] } ],
    ///   "alarms":      [ { "time", "source", "name", "priority", "state", "category",
    ///                      "assignedTo", "location", "modified" } ],
    ///   "events":      [ { "time", "source", "name", "message", "type" } ]
    /// }
    /// </code>
    /// A camera's "state" is what its server reports for it ("Responding" by default, or "Not
    /// Responding"). A camera's server defaults to the first server; with no servers there is one, "localhost".
    /// A device names its camera: the two are related (GetRelated) and stand on one hardware
    /// (ConfigurationItems, ConfigurationAPI); inputs are found through the hardware only.
    /// A view item given as a string is { "CameraId": string }. Ids left out of views are derived
    /// from the names. With no windows there is one main window (id Kind.Window) showing the first
    /// view. The first user is the one logged on to every server. "source" is a device id.
    /// </summary>
    internal class Site
    {
        private readonly object sync = new object();
        private readonly Dictionary<(Guid, Guid), Item> items = new Dictionary<(Guid, Guid), Item>();
        private readonly List<Item> allItems = new List<Item>();

        public Site(string folder)
        {
            var file = Path.Combine(folder, "site.json");
            var root = new JObject();
            if (File.Exists(file))
            {
                using (var reader = new JsonTextReader(new StringReader(File.ReadAllText(file))) { DateParseHandling = DateParseHandling.None })
                {
                    root = JObject.Load(reader);
                }
            }
            ReadServers(root);
            ReadDevices(root);
            ReadViews(root);
            ReadWindows(root);
            ReadUsers(root);
            ReadAlarmsAndEvents(root);
        }

        public List<Item> Servers { get; } = new List<Item>();

        public List<Item> Cameras { get; } = new List<Item>();

        // The state each camera's server reports for it, by camera id.
        public Dictionary<Guid, string> CameraStates { get; } = new Dictionary<Guid, string>();

        // Every device on a camera's hardware, the camera included, by camera id.
        public Dictionary<Guid, List<Item>> Hardware { get; } = new Dictionary<Guid, List<Item>>();

        public List<Item> ViewGroups { get; } = new List<Item>();

        public List<LoginSettings> LoginSettings { get; } = new List<LoginSettings>();

        // The identities of the users in each role, by role name.
        public Dictionary<string, List<string>> Roles { get; } = new Dictionary<string, List<string>>();

        public List<AlarmLine> Alarms { get; } = new List<AlarmLine>();

        public List<EventLine> Events { get; } = new List<EventLine>();

        public ServerId MasterServerId => Servers[0].FQID.ServerId;

        public Item GetItem(Guid id, Guid kind)
        {
            lock (sync)
            {
                return items.TryGetValue((id, kind), out var item) ? item : null;
            }
        }

        public List<Item> GetItemsByKind(Guid kind)
        {
            lock (sync)
            {
                return allItems.Where(i => i.FQID.Kind == kind).ToList();
            }
        }

        public void Add(Item item)
        {
            lock (sync)
            {
                items[(item.FQID.ObjectId, item.FQID.Kind)] = item;
                allItems.Add(item);
            }
        }

        public static Guid NameGuid(string text)
        {
            using (var md5 = MD5.Create())
            {
                return new Guid(md5.ComputeHash(Encoding.UTF8.GetBytes(text)));
            }
        }

        private void ReadServers(JObject root)
        {
            foreach (var entry in Entries(root, "servers"))
            {
                var id = (Guid)entry["id"];
                var hostname = (string)entry["hostname"] ?? "localhost";
                var serverId = new ServerId(id, hostname, (string)entry["type"] ?? "Server");
                AddServer(new Item(new FQID(serverId, id, Kind.Server), (string)entry["name"] ?? hostname));
            }
            if (Servers.Count == 0)
            {
                var id = NameGuid("server/localhost");
                AddServer(new Item(new FQID(new ServerId(id, "localhost", "Server"), id, Kind.Server), "localhost"));
            }
        }

        private void AddServer(Item server)
        {
            Servers.Add(server);
            Add(server);
        }

        private void ReadDevices(JObject root)
        {
            foreach (var entry in Entries(root, "cameras"))
            {
                var serverGuid = (Guid?)entry["server"];
                var server = Servers.FirstOrDefault(s => s.FQID.ObjectId == serverGuid) ?? Servers[0];
                var camera = NewDevice(entry, server, Kind.Camera);
                Cameras.Add(camera);
                CameraStates[camera.FQID.ObjectId] = (string)entry["state"] ?? "Responding";
                Hardware[camera.FQID.ObjectId] = new List<Item> { camera };
            }
            var relatedKinds = new[]
            {
                ("metadata", Kind.Metadata),
                ("microphones", Kind.Microphone),
                ("speakers", Kind.Speaker),
                ("inputs", Kind.InputEvent),
                ("outputs", Kind.Output)
            };
            foreach (var (key, kind) in relatedKinds)
            {
                foreach (var entry in Entries(root, key))
                {
                    var cameraGuid = (Guid?)entry["camera"];
                    var camera = Cameras.FirstOrDefault(c => c.FQID.ObjectId == cameraGuid);
                    var server = camera == null ? Servers[0] : Servers.First(s => s.FQID.ServerId.Equals(camera.FQID.ServerId));
                    var device = NewDevice(entry, server, kind);
                    if (camera != null)
                    {
                        Hardware[cameraGuid.Value].Add(device);
                        device.Related.Add(camera);
                        if (kind != Kind.InputEvent)
                        {
                            camera.Related.Add(device);
                        }
                    }
                }
            }
        }

        private Item NewDevice(JObject entry, Item server, Guid kind)
        {
            var device = new Item(new FQID(server.FQID.ServerId, (Guid)entry["id"], kind), (string)entry["name"])
            {
                Enabled = (bool?)entry["enabled"] ?? true,
                Properties = entry["properties"]?.ToObject<Dictionary<string, string>>() ?? new Dictionary<string, string>()
            };
            server.Children.Add(device);
            Add(device);
            return device;
        }

        private void ReadViews(JObject root)
        {
            foreach (var entry in Entries(root, "views"))
            {
                ViewGroups.Add(ReadView(entry, ""));
            }
        }

        private Item ReadView(JObject entry, string parentPath)
        {
            var name = (string)entry["name"];
            var path = parentPath + "/" + name;
            var fqid = new FQID(MasterServerId, (Guid?)entry["id"] ?? NameGuid("view" + path), Kind.View);
            ConfigItem view;
            if (entry["items"] is JArray viewItems)
            {
                view = new ViewAndLayoutItem(fqid, name);
                for (int i = 0; i < viewItems.Count; i++)
                {
                    var properties = viewItems[i] is JValue cameraId
                        ? new Dictionary<string, string> { { "CameraId", (string)cameraId } }
                        : viewItems[i].ToObject<Dictionary<string, string>>();
                    var viewItemFqid = new FQID(MasterServerId, NameGuid(fqid.ObjectId + "/" + i), Kind.ViewItemInstance);
                    var viewItem = new Item(viewItemFqid, name + " " + (i + 1)) { Properties = properties };
                    view.Children.Add(viewItem);
                    Add(viewItem);
                }
            }
            else
            {
                view = new ConfigItem(fqid, name);
                foreach (var child in Entries(entry, "children"))
                {
                    view.Children.Add(ReadView(child, path));
                }
            }
            Add(view);
            return view;
        }

        private void ReadWindows(JObject root)
        {
            foreach (var entry in Entries(root, "windows"))
            {
                var window = new Item(new FQID(MasterServerId, (Guid)entry["id"], Kind.Window), (string)entry["name"]);
                var viewId = (Guid?)entry["view"];
                var view = viewId == null ? null : GetItem(viewId.Value, Kind.View);
                if (view != null)
                {
                    window.Children.Add(view);
                }
                Add(window);
            }
            if (!GetItemsByKind(Kind.Window).Any())
            {
                var window = new Item(new FQID(MasterServerId, Kind.Window, Kind.Window), "Main window");
                var firstView = GetItemsByKind(Kind.View).OfType<ViewAndLayoutItem>().FirstOrDefault();
                if (firstView != null)
                {
                    window.Children.Add(firstView);
                }
                Add(window);
            }
        }

        private void ReadUsers(JObject root)
        {
            var user = Entries(root, "users").FirstOrDefault() ?? new JObject { { "name", Environment.UserName } };
            var name = (string)user["name"];
            foreach (var server in Servers)
            {
                LoginSettings.Add(new LoginSettings
                {
                    ServerId = server.FQID.ServerId,
                    UserName = name,
                    FullyQualifiedUserName = (string)user["fullName"] ?? name,
                    UserIdentity = (string)user["identity"] ?? NameGuid("user/" + name).ToString()
                });
            }
            foreach (var role in (user["roles"] as JArray ?? new JArray()).Select(r => (string)r))
            {
                Roles[role] = LoginSettings.Select(l => l.UserIdentity).Distinct().ToList();
            }
        }

        private void ReadAlarmsAndEvents(JObject root)
        {
            foreach (var entry in Entries(root, "alarms"))
            {
                var time = Time((string)entry["time"]);
                Alarms.Add(new AlarmLine
                {
                    Timestamp = time,
                    Modified = entry["modified"] == null ? time : Time((string)entry["modified"]),
                    SourceId = (Guid?)entry["source"] ?? Guid.Empty,
                    Name = (string)entry["name"],
                    PriorityName = (string)entry["priority"],
                    StateName = (string)entry["state"],
                    CategoryName = (string)entry["category"],
                    AssignedTo = (string)entry["assignedTo"],
                    Location = (string)entry["location"]
                });
            }
            foreach (var entry in Entries(root, "events"))
            {
                Events.Add(new EventLine
                {
                    Timestamp = Time((string)entry["time"]),
                    SourceId = (Guid?)entry["source"] ?? Guid.Empty,
                    Name = (string)entry["name"],
                    Message = (string)entry["message"],
                    Type = (string)entry["type"]
                });
            }
        }

        internal static DateTime Time(string text)
        {
            return DateTime.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal);
        }

        private static IEnumerable<JObject> Entries(JObject parent, string key)
        {
            return (parent[key] as JArray)?.OfType<JObject>() ?? Enumerable.Empty<JObject>();
        }
    }
}
