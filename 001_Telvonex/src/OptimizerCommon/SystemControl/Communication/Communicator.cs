/*
 * Wraps the per-server MessageCommunication so that many receivers can share one platform
 * communication filter per message id. GetInstance keeps one Communicator per ServerId, and its
 * constructor starts messaging for that server and forwards connection-state changes. AddFilter
 * registers a platform filter the first time a message id is seen and then appends receivers.
 * RemoveFilter unregisters that filter when the id's last receiver leaves. Incoming messages reach
 * HandleMessage, which calls the receivers while holding the same lock that guards the filter map.
 */
using Telvonex.LoggerRegistryConfig;
using Telvonex.OptimizerCommon.Tracking;
using System;
using System.Collections.Generic;
using VideoOS.Platform;
using VideoOS.Platform.Messaging;

namespace Telvonex.OptimizerCommon.SystemControl.Communication
{
    /// <summary>
    /// Pairs the handle returned by RegisterCommunicationFilter with every receiver subscribed to
    /// one message id; RemoveFilter later passes that handle to UnRegisterCommunicationFilter.
    /// </summary>
    class MessageFilterInfo
    {
        public MessageFilterInfo(object communicationObjectFilter)
        {
            CommunicationObjectFilter = communicationObjectFilter;
            MessageReceivers = new List<MessageReceiver>();
        }
        public object CommunicationObjectFilter { get; }
        public List<MessageReceiver> MessageReceivers { get; }
    }

    class Communicator
    {
        #region Private fields

        private static object instanceLock = new object();
        /// <summary>
        /// Guarded by instanceLock, so concurrent GetInstance calls for one ServerId share a single
        /// instance and start messaging for that server only once.
        /// </summary>
        private static Dictionary<ServerId, Communicator> instanceMap = new Dictionary<ServerId, Communicator>();

        private ServerId serverId;
        private object messageFilterLock = new object();
        /// <summary>
        /// Keyed by message id. An entry exists from the first successful AddFilter for an id until
        /// RemoveFilter takes away its last receiver.
        /// </summary>
        private Dictionary<string, MessageFilterInfo> messageFilterMap = new Dictionary<string, MessageFilterInfo>();

        #endregion

        #region Public properties
        public event EventHandler OnConnectedStateChanged;

        public bool IsConnected { get { return MessageCommunication != null && MessageCommunication.IsConnected; } }

        /// <summary>
        /// Looked up through MessageCommunicationManager on every access, so it reflects whatever
        /// the manager holds for this server at that moment and may be null.
        /// </summary>
        VideoOS.Platform.Messaging.MessageCommunication MessageCommunication { get { return MessageCommunicationManager.Get(serverId); } }
        #endregion

        #region Public methods

        public static Communicator GetInstance(ServerId serverId)
        {
            lock (instanceLock)
            {
                Communicator instance;
                if (!instanceMap.TryGetValue(serverId, out instance))
                {
                    instance = new Communicator(serverId);
                    instanceMap[serverId] = instance;
                }
                return instance;
            }
        }

        public void AddFilter(string messageId, MessageReceiver messageReceiver)
        {
            // With no communication for this server, the receiver is dropped without an error and
            // is never called.
            if (MessageCommunication == null)
                return;
            lock (messageFilterLock)
            {
                MessageFilterInfo messageFilterInfo;
                // Only the first receiver for an id registers a platform filter; later ones share
                // it. For example, two AddFilter calls for HelloResponse make one registration and
                // a list of two receivers.
                if (!messageFilterMap.TryGetValue(messageId, out messageFilterInfo))
                {
                    var communicationObjectFilter = MessageCommunication.RegisterCommunicationFilter(
                        HandleMessage,
                        new VideoOS.Platform.Messaging.CommunicationIdFilter(messageId),
                        null,
                        VideoOS.Platform.Messaging.EndPointType.Any);
                    messageFilterMap.Add(messageId, new MessageFilterInfo(communicationObjectFilter));
                }
                // Duplicates are kept: the same delegate added twice is called twice per message
                // and needs two RemoveFilter calls.
                messageFilterMap[messageId].MessageReceivers.Add(messageReceiver);
            }
        }

        public void RemoveFilter(string messageId, MessageReceiver messageReceiver)
        {
            lock (messageFilterLock)
            {
                MessageFilterInfo messageFilterInfo;
                if (messageFilterMap.TryGetValue(messageId, out messageFilterInfo))
                {
                    messageFilterInfo.MessageReceivers.Remove(messageReceiver);
                    // The map entry is removed even when the communication is gone, so a later
                    // AddFilter registers a fresh filter.
                    if (messageFilterInfo.MessageReceivers.Count == 0)
                    {
                        if (MessageCommunication != null)
                            MessageCommunication.UnRegisterCommunicationFilter(messageFilterInfo.CommunicationObjectFilter);
                        messageFilterMap.Remove(messageId);
                    }
                }
            }
        }

        /// <summary>
        /// Messages are sent with MessageCommunicationManager.EndPointFQID as the sender. They are
        /// silently not sent while no communication exists for this server.
        /// </summary>
        public void TransmitMessage(VideoOS.Platform.Messaging.Message message, FQID destinationEndPoint = null)
        {
            if (MessageCommunication != null)
                MessageCommunication.TransmitMessage(message, destinationEndPoint, null, MessageCommunicationManager.EndPointFQID);
        }
        #endregion

        #region Private methods

        /// <summary>
        /// Reached only through GetInstance. Start is called before the MessageCommunication getter
        /// is used for the event subscription.
        /// </summary>
        Communicator(ServerId serverId)
        {
            this.serverId = serverId;
            MessageCommunicationManager.Start(serverId);
            MessageCommunication.ConnectionStateChangedEvent += MessageCommunication_ConnectionStateChangedEvent;
        }

        /// <summary>
        /// Called for every message that matches a registered id, and calls that id's receivers in
        /// list order. An exception from one receiver skips the rest and is logged. Returns null in
        /// every case.
        /// </summary>
        object HandleMessage(VideoOS.Platform.Messaging.Message message, FQID destination, FQID sender)
        {
            try
            {
                lock (messageFilterLock)
                {
                    MessageFilterInfo messageFilterInfo;
                    if (messageFilterMap.TryGetValue(message.MessageId, out messageFilterInfo))
                    {
                        foreach (var messageReceiver in messageFilterInfo.MessageReceivers)
                        {
                            messageReceiver(message, destination, sender);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error("Error handling message. " + ex.Message);
            }
            return null;
        }

        /// <summary>
        /// Raises OnConnectedStateChanged for every change, whether the connection was gained or
        /// lost; subscribers read IsConnected to tell which.
        /// </summary>
        private void MessageCommunication_ConnectionStateChangedEvent(object sender, EventArgs e)
        {
            try
            {
                var host = serverId.ServerHostname;
                if (MessageCommunication != null && !MessageCommunication.IsConnected)
                {
                    OnConnectedStateChanged?.Invoke(this, EventArgs.Empty);
                }
                else
                {
                    OnConnectedStateChanged?.Invoke(this, EventArgs.Empty);
                }
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackError("ConnectionStateChangedEvent Failed", ex);
            }
        }
        #endregion
    }
}
