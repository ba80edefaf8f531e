// Stand-in for the video management host's client SDK: only the members this plug-in calls.
using System.Collections.Generic;
using VideoOS.Platform.Messaging;
using VideoOS.Platform.StandIn;

namespace VideoOS.Platform
{
    /// <summary>
    /// The client's environment: the site (its first server), the logged-on state, the plug-in
    /// definitions the host loaded, and in-process messages. SendMessage calls the receivers
    /// registered for the message id on the calling thread, with a null sender.
    /// </summary>
    public class EnvironmentManager
    {
        private readonly Receivers receivers = new Receivers();

        private EnvironmentManager()
        {
        }

        public static EnvironmentManager Instance { get; } = new EnvironmentManager();

        public FQID MasterSite => SiteFolder.Site.Servers[0].FQID;

        public FQID CurrentSite => SiteFolder.Site.Servers[0].FQID;

        public bool SmartClientInOfflineMode => false;

        public bool ApplicationLoggedOn => true;

        /// <summary>
        /// The host adds each plug-in definition it loads.
        /// </summary>
        public List<PluginDefinition> AllPluginDefinitions { get; } = new List<PluginDefinition>();

        public object RegisterReceiver(MessageReceiver receiver, MessageIdFilter filter) => receivers.Add(receiver, filter.MessageId);

        public void UnRegisterReceiver(object obj) => receivers.Remove(obj);

        public void SendMessage(Message message)
        {
            SendMessage(message, null);
        }

        public void SendMessage(Message message, FQID destination)
        {
            foreach (var receiver in receivers.For(message.MessageId))
            {
                receiver(message, destination, null);
            }
        }
    }
}
