// Stand-in for the video management host's client SDK: only the members this plug-in calls.
using System;
using System.Collections.Generic;
using VideoOS.Platform.StandIn;

namespace VideoOS.Platform.Messaging
{
    /// <summary>
    /// The server messaging of this process: one MessageCommunication per server once started.
    /// The process is the only end point.
    /// </summary>
    public static class MessageCommunicationManager
    {
        private static readonly Guid endPointId = Guid.NewGuid();
        private static readonly Dictionary<ServerId, MessageCommunication> started = new Dictionary<ServerId, MessageCommunication>();

        public static FQID EndPointFQID => new FQID(SiteFolder.Site.MasterServerId, endPointId, Kind.EndPoint);

        public static void Start(ServerId serverId)
        {
            lock (started)
            {
                if (!started.ContainsKey(serverId))
                {
                    started[serverId] = new MessageCommunication(serverId);
                }
            }
        }

        /// <summary>
        /// Null until Start has been called for the server.
        /// </summary>
        public static MessageCommunication Get(ServerId serverId)
        {
            lock (started)
            {
                return started.TryGetValue(serverId, out var communication) ? communication : null;
            }
        }
    }
}
