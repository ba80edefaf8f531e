// Stand-in for the video management host's client SDK: the receivers of its message buses.
using System.Collections.Generic;
using System.Linq;
using VideoOS.Platform.Messaging;

namespace VideoOS.Platform.StandIn
{
    /// <summary>
    /// The receivers registered on one message bus, each for one message id.
    /// </summary>
    internal class Receivers
    {
        private readonly List<Registration> registrations = new List<Registration>();

        public object Add(MessageReceiver receiver, string messageId)
        {
            var registration = new Registration { Receiver = receiver, MessageId = messageId };
            lock (registrations)
            {
                registrations.Add(registration);
            }
            return registration;
        }

        public void Remove(object registration)
        {
            lock (registrations)
            {
                registrations.Remove(registration as Registration);
            }
        }

        public List<MessageReceiver> For(string messageId)
        {
            lock (registrations)
            {
                return registrations.Where(r => r.MessageId == messageId).Select(r => r.Receiver).ToList();
            }
        }

        private class Registration
        {
            public MessageReceiver Receiver;
            public string MessageId;
        }
    }
}
