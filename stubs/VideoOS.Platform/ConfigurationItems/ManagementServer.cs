// Stand-in for the video management host's client SDK: only the members this plug-in calls.
using System.Collections.Generic;
using System.Linq;
using VideoOS.Platform.StandIn;

namespace VideoOS.Platform.ConfigurationItems
{
    /// <summary>
    /// The site's management server: every server of the site records.
    /// </summary>
    public class ManagementServer
    {
        public ManagementServer(ServerId serverId)
        {
            var servers = SiteFolder.Site.Servers.Select(s => new RecordingServer(s.Name, "RecordingServer[" + s.FQID.ObjectId + "]"));
            RecordingServerFolder = new RecordingServerFolder(servers.ToList());
        }

        public RecordingServerFolder RecordingServerFolder { get; }
    }

    public class RecordingServerFolder
    {
        internal RecordingServerFolder(ICollection<RecordingServer> recordingServers)
        {
            RecordingServers = recordingServers;
        }

        public ICollection<RecordingServer> RecordingServers { get; }
    }

    /// <summary>
    /// A recording server; Path is its configuration API path.
    /// </summary>
    public class RecordingServer
    {
        internal RecordingServer(string displayName, string path)
        {
            DisplayName = displayName;
            Path = path;
        }

        public string DisplayName { get; }

        public string Path { get; }
    }
}
