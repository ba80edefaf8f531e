// Stand-in for the video management host's client SDK: only the members this plug-in calls.
using System;
using System.Collections.Generic;
using System.Linq;
using VideoOS.Platform.Client;
using VideoOS.Platform.Messaging;
using VideoOS.Platform.StandIn;

namespace VideoOS.Platform
{
    /// <summary>
    /// The client's views, workspaces and video parts. Video parts are blank controls. A playback
    /// controller's time follows the SmartClient.PlaybackCommand "Goto" messages sent to it.
    /// </summary>
    public class ClientControl
    {
        public static readonly Guid LiveBuildInWorkSpaceId = new Guid("803c88ae-9612-4b10-a4ac-cf7bff86f342");
        public static readonly Guid PlaybackBuildInWorkSpaceId = new Guid("055e5196-4414-485e-920a-12c4368d5bcf");

        private readonly Dictionary<FQID, PlaybackController> playbackControllers = new Dictionary<FQID, PlaybackController>();
        private object playbackCommandReceiver;

        private ClientControl()
        {
        }

        public static ClientControl Instance { get; } = new ClientControl();

        public ClientTheme Theme { get; } = new ClientTheme();

        /// <summary>
        /// The site's view groups; a view's children are its view items.
        /// </summary>
        public List<Item> GetViewGroupItems()
        {
            return new List<Item>(SiteFolder.Site.ViewGroups);
        }

        /// <summary>
        /// The Live and Playback workspaces, then one per workspace plug-in of the loaded
        /// definitions (its id and name).
        /// </summary>
        public List<Item> GetWorkSpaceItems()
        {
            var server = SiteFolder.Site.MasterServerId;
            var workSpaces = new List<Item>
            {
                new Item(new FQID(server, LiveBuildInWorkSpaceId, Kind.WorkSpace), "Live"),
                new Item(new FQID(server, PlaybackBuildInWorkSpaceId, Kind.WorkSpace), "Playback")
            };
            foreach (var workSpacePlugin in EnvironmentManager.Instance.AllPluginDefinitions.SelectMany(d => d.WorkSpacePlugins ?? new List<WorkSpacePlugin>()))
            {
                workSpaces.Add(new Item(new FQID(server, workSpacePlugin.Id, Kind.WorkSpace), workSpacePlugin.Name));
            }
            return workSpaces;
        }

        /// <summary>
        /// A view group for this session only; Configuration.GetItemsByKind(Kind.View) finds it.
        /// </summary>
        public ConfigItem CreateTemporaryGroupItem(string name)
        {
            var group = new ConfigItem(new FQID(SiteFolder.Site.MasterServerId, Guid.NewGuid(), Kind.View), name);
            SiteFolder.Site.Add(group);
            return group;
        }

        public ImageViewerControl GenerateImageViewerControl(WindowInformation windowInformation)
        {
            return new ImageViewerControl();
        }

        public PlaybackUserControl GeneratePlaybackUserControl(WindowInformation windowInformation)
        {
            return new PlaybackUserControl();
        }

        public FQID GeneratePlaybackController()
        {
            var fqid = new FQID(SiteFolder.Site.MasterServerId, Guid.NewGuid(), Kind.PlaybackController);
            lock (playbackControllers)
            {
                if (playbackCommandReceiver == null)
                {
                    playbackCommandReceiver = EnvironmentManager.Instance.RegisterReceiver(OnPlaybackCommand, new MessageIdFilter("SmartClient.PlaybackCommand"));
                }
                playbackControllers[fqid] = new PlaybackController { PlaybackTime = DateTime.Now };
            }
            return fqid;
        }

        /// <summary>
        /// Null for a controller not generated or already released.
        /// </summary>
        public PlaybackController GetPlaybackController(FQID fqid)
        {
            lock (playbackControllers)
            {
                return fqid != null && playbackControllers.TryGetValue(fqid, out var controller) ? controller : null;
            }
        }

        public void ReleasePlaybackController(FQID fqid)
        {
            lock (playbackControllers)
            {
                playbackControllers.Remove(fqid);
            }
        }

        /// <summary>
        /// Theming is the host's concern; nothing is done here.
        /// </summary>
        public void RegisterUIControlForAutoTheming(object control)
        {
        }

        private object OnPlaybackCommand(Message message, FQID destination, FQID sender)
        {
            if (message.Data is PlaybackCommandData data && data.Command == "Goto")
            {
                lock (playbackControllers)
                {
                    foreach (var controller in playbackControllers.Where(c => destination == null || c.Key.Equals(destination)))
                    {
                        controller.Value.PlaybackTime = data.DateTime;
                    }
                }
            }
            return null;
        }
    }
}
