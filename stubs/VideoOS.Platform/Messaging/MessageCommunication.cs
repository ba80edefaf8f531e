// Stand-in for the video management host's client SDK: only the members this plug-in calls.
using System;
using System.Collections.Concurrent;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using VideoOS.Platform.StandIn;

namespace VideoOS.Platform.Messaging
{
    /// <summary>
    /// One server's message bus. A transmitted message reaches every filter registered for its id
    /// (or none when it is addressed to another end point), on one delivery thread, in the order
    /// sent. The server answers MessageCommunication.WhoAreOnlineRequest (with this process as
    /// the one end point) and MessageCommunication.ProvideCurrentStateRequest (every server
    /// responding, and this server's cameras in their site state). It is always connected.
    /// </summary>
    public class MessageCommunication
    {
        private static readonly BlockingCollection<Action> deliveries = StartDelivery();

        private readonly ServerId serverId;
        private readonly Receivers receivers = new Receivers();

        internal MessageCommunication(ServerId serverId)
        {
            this.serverId = serverId;
        }

        public event EventHandler ConnectionStateChangedEvent;

        public bool IsConnected => true;

        public object RegisterCommunicationFilter(MessageReceiver receiver, CommunicationIdFilter filter, FQID fqid, EndPointType endPointType) =>
            receivers.Add(receiver, filter.MessageId);

        public void UnRegisterCommunicationFilter(object obj) => receivers.Remove(obj);

        public void TransmitMessage(Message message, FQID destinationEndpoint, FQID destinationObject, FQID sender)
        {
            if (destinationEndpoint != null && !destinationEndpoint.Equals(MessageCommunicationManager.EndPointFQID))
            {
                return;
            }
            deliveries.Add(() => Deliver(message, destinationEndpoint, sender));
            if (message.MessageId == "MessageCommunication.WhoAreOnlineRequest")
            {
                var endPoints = new Collection<EndPointIdentityData>
                {
                    new EndPointIdentityData
                    {
                        EndPointFQID = MessageCommunicationManager.EndPointFQID,
                        IdentityName = SiteFolder.Site.LoginSettings[0].UserName
                    }
                };
                Reply(new Message("MessageCommunication.WhoAreOnlineResponse", endPoints), sender);
            }
            else if (message.MessageId == "MessageCommunication.ProvideCurrentStateRequest")
            {
                var states = new Collection<ItemState>(SiteFolder.Site.Servers.Select(s => new ItemState { FQID = s.FQID, State = "Server Responding" })
                    .Concat(SiteFolder.Site.Cameras.Where(c => c.FQID.ServerId.Equals(serverId)).Select(c => new ItemState { FQID = c.FQID, State = SiteFolder.Site.CameraStates[c.FQID.ObjectId] }))
                    .ToList());
                Reply(new Message("MessageCommunication.ProvideCurrentStateResponse", states), sender);
            }
        }

        private void Reply(Message message, FQID destination)
        {
            var server = SiteFolder.Site.GetItem(serverId.Id, Kind.Server)?.FQID;
            deliveries.Add(() => Deliver(message, destination, server));
        }

        private void Deliver(Message message, FQID destination, FQID sender)
        {
            foreach (var receiver in receivers.For(message.MessageId))
            {
                try
                {
                    receiver(message, destination, sender);
                }
                catch (Exception)
                {
                    // A failing receiver does not keep the message from the others.
                }
            }
        }

        private static BlockingCollection<Action> StartDelivery()
        {
            var queue = new BlockingCollection<Action>();
            var thread = new Thread(() =>
            {
                foreach (var delivery in queue.GetConsumingEnumerable())
                {
                    delivery();
                }
            });
            thread.IsBackground = true;
            thread.Name = "Message delivery";
            thread.Start();
            return queue;
        }
    }
}
