/*
 * Shares one host receiver per message id through a reference count kept in a static dictionary.
 * Create and Release both lock that dictionary, so registration, counting and removal do not
 * interleave. Every Create needs a matching Release with the same id. Messages arriving at
 * OnMessage are raised as OnNewMessage on the shared instance, so each subscriber of an id sees
 * every message for it.
 */
using System;
using System.Collections.Generic;
using VideoOS.Platform;
using VideoOS.Platform.Messaging;

namespace Telvonex.OptimizerCommon.SystemControl.Communication
{
    /// <summary>
    /// One host message receiver per message id, shared by all who Create it; the receiver is
    /// unregistered when the last of them Releases it.
    /// </summary>
    internal class MessageListener
    {
        private static readonly Dictionary<string, MessageListener> listeners = new Dictionary<string, MessageListener>();

        private readonly object receiver;
        private int useCount;

        private MessageListener(string messageId)
        {
            receiver = EnvironmentManager.Instance.RegisterReceiver(OnMessage, new MessageIdFilter(messageId));
        }

        public event EventHandler<NewMessageEventArgs> OnNewMessage;

        public static MessageListener Create(string messageId)
        {
            lock (listeners)
            {
                if (!listeners.TryGetValue(messageId, out MessageListener listener))
                {
                    listener = new MessageListener(messageId);
                    listeners.Add(messageId, listener);
                }
                listener.useCount++;
                return listener;
            }
        }

        public static void Release(string messageId)
        {
            lock (listeners)
            {
                // An unknown or already released id does nothing. At zero the receiver is
                // unregistered and the entry removed, so a later Create registers anew.
                if (listeners.TryGetValue(messageId, out MessageListener listener) && --listener.useCount == 0)
                {
                    EnvironmentManager.Instance.UnRegisterReceiver(listener.receiver);
                    listeners.Remove(messageId);
                }
            }
        }

        private object OnMessage(Message message, FQID destination, FQID sender)
        {
            OnNewMessage?.Invoke(this, new NewMessageEventArgs(message));
            return null;
        }
    }
}
