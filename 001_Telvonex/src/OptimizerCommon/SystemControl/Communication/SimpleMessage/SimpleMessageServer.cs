/*
 * Server side of the SimpleMessage exchange. It registers a filter for the message id on each
 * communicator at construction and decodes client Data headers. For each one it raises
 * OnMessageReceived with a cancellation token tied to the cookie. Handlers answer through
 * SendResponse or SendError, which route to the client that sent the request. A
 * ServerRequestContext per cookie is created on the first client message, removed when the last
 * part is sent, or purged when more than a minute old. Dispose unregisters the handlers and
 * disposes the open contexts.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Telvonex.LoggerRegistryConfig;
using Telvonex.OptimizerCommon.Tracking;
using VideoOS.Platform;
using VideoOS.Platform.Messaging;

namespace Telvonex.OptimizerCommon.SystemControl.Communication.SimpleMessage
{
    internal class SimpleMessageServer<T> : IDisposable
    {
        public SimpleMessageServer(string messageId)
            : this(messageId, new List<ServerId>() { EnvironmentManager.Instance.MasterSite.ServerId })
        {
        }

        /// <summary>
        /// From here until Dispose the server receives every message with this id on every listed
        /// communicator.
        /// </summary>
        public SimpleMessageServer(string messageId, List<ServerId> serverIdList)
        {
            if (string.IsNullOrWhiteSpace(messageId))
            {
                throw new ArgumentException($"{nameof(messageId)} must not be null or whitespace", nameof(messageId));
            }

            this.messageId = messageId;

            foreach (var s in serverIdList)
            {
                var communicatorInstance = Communicator.GetInstance(s);
                communicatorInstance.OnConnectedStateChanged += Communicator_OnConnectedStateChanged;
                communicatorList.Add(communicatorInstance);
                communicatorInstance.AddFilter(messageId, OnMessage);
            }
        }

        private readonly List<Communicator> communicatorList = new List<Communicator>();
        private readonly SimpleMessagePayloadCoder<T> payloadCoder = new SimpleMessagePayloadCoder<T>();
        private readonly ConcurrentDictionary<string, ServerRequestContext> requestContextMap = new ConcurrentDictionary<string, ServerRequestContext>();
        private readonly string messageId;
        /// <summary>
        /// Shared by all communicators. Once any communicator has connected, every later disconnect
        /// triggers filter re-registration.
        /// </summary>
        private bool hasBeenConnected;
        private bool trackedError;

        public event EventHandler<DataReceivedEventArgs<T>> OnMessageReceived;

        /// <summary>
        /// Lets a result be split into parts. For example, three parts go out with indexes 0, 1 and
        /// 2, and isLastPart is true only on index 2. The context stays alive until that last part.
        /// </summary>
        public void SendResponse(T data, string cookie, int partIndex = 0, bool isLastPart = true)
        {
            var header = new SimpleMessageHeader(SimpleMessageOrigin.Server, SimpleMessageSignal.Data, cookie, payloadCoder.EncodePayload(data), partIndex, isLastPart);
            SendResponse(header, cookie, isLastPart);
        }

        public void SendError(Exception exception, string cookie)
        {
            // Sends only the exception's message text. It always ends the request.
            var header = new SimpleMessageHeader(SimpleMessageOrigin.Server, SimpleMessageSignal.Error, cookie, exception.Message);
            SendResponse(header, cookie, isLastPart: true);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                communicatorList.ForEach(c => c.OnConnectedStateChanged -= Communicator_OnConnectedStateChanged);
                communicatorList.ForEach(c => c.RemoveFilter(messageId, OnMessage));
                // The ToList snapshot is disposed without removing entries from the map.
                requestContextMap.Values.ToList().ForEach(r => r.Dispose());
            }
        }

        private void SendResponse(SimpleMessageHeader header, string cookie, bool isLastPart)
        {
            // Throws when the cookie was never received, its last part was already sent, or it was
            // purged after a minute.
            if (!requestContextMap.TryGetValue(cookie, out var context))
            {
                Log.Error("Could not find request context. Responses must be sent in chronological order");
                throw new ArgumentException("Cookie not known");
            }

            // The destination is the FQID of the client that sent the request, recorded when its
            // context was created.
            var destination = context.Client;
            communicatorList.ForEach(c => c.TransmitMessage(new Message(messageId, header), destination));

            // After the last part the cookie is forgotten, so any further response with it throws.
            if (isLastPart && requestContextMap.TryRemove(cookie, out context))
            {
                context.Dispose();
            }
        }

        private ServerRequestContext GetRequestContext(string cookie, FQID source)
        {
            // The first message for a cookie records its source as the reply destination. A Cancel
            // arriving before any Data also creates a context.
            return requestContextMap.GetOrAdd(cookie, a => new ServerRequestContext(source));
        }

        private void PurgeRequestContexts()
        {
            // Selects contexts whose Timestamp is more than one minute old. The query is lazy, and
            // ConcurrentDictionary tolerates removals during its enumeration.
            var purgeCookieList = requestContextMap.Where(r => (DateTime.Now - r.Value.Timestamp) > TimeSpan.FromMinutes(1)).Select(r => r.Key);

            foreach (var c in purgeCookieList)
            {
                if (requestContextMap.TryRemove(c, out var context))
                {
                    context.Dispose();
                }
            }
        }

        // This code must not throw, or any software that sends messages gets a fatal error.
        private object OnMessage(Message message, FQID dest, FQID source)
        {
            try
            {
                if (message.MessageId == messageId)
                {
                    if (!(message.Data is SimpleMessageHeader header))
                    {
                        throw new Exception("Message data does not contain expected data type");
                    }

                    // Purging happens only when a message with this id arrives. While no messages
                    // arrive, old contexts stay in the map.
                    PurgeRequestContexts();

                    // A header from a newer protocol version is only logged. The client gets no
                    // reply.
                    if (header.Version > SimpleMessageHeader.CurrentVersion)
                    {
                        Log.Warn($"Received simple message request with unsupported version: {header.Version}");
                        return null;
                    }

                    // Server-origin headers, including other servers' responses on the same id,
                    // are ignored.
                    if (header.Origin == SimpleMessageOrigin.Client)
                    {
                        if (!header.IsLastPart)
                        {
                            // Multi-part requests are rejected as a handling error, and the client
                            // receives no reply.
                            throw new Exception("Fragmented requests are not supported");
                        }

                        if (header.Signal == SimpleMessageSignal.Cancel)
                        {
                            GetRequestContext(header.Cookie, source).CancelRequest();
                        }
                        else if (header.Signal == SimpleMessageSignal.Data)
                        {
                            // The handler receives the context's token, so a later Cancel with the
                            // same cookie can signal the running work.
                            var ct = GetRequestContext(header.Cookie, source).CancellationToken;
                            var msgData = payloadCoder.DecodePayload(header.Payload);
                            // Handlers run synchronously on the message thread. Their exceptions
                            // reach the catch below and are not sent back to the client.
                            OnMessageReceived?.Invoke(this, new DataReceivedEventArgs<T>(msgData, source, header.Cookie, ct));
                        }
                        else
                        {
                            throw new Exception($"Unknown message signal: {header.Signal}");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // No exceptions must occur in message receiver across application boundaries.
                if (!trackedError)
                {
                    trackedError = true;
                    Tracker.Instance.TrackError("Simple Message Handling Error", ex);
                }
                else
                {
                    Log.Error("Error when handling SimpleMessage: " + ex.Message);
                }
            }

            return null;
        }

        private void Communicator_OnConnectedStateChanged(object sender, EventArgs e)
        {
            Communicator communicator = null;

            try
            {
                communicator = (Communicator)sender;

                // The first connected event arms re-registration. Disconnects before any
                // connection do nothing.
                if (communicator.IsConnected)
                {
                    hasBeenConnected = true;
                }
                else if (hasBeenConnected)
                {
                    // After a lost connection, a thread-pool task waits 5 seconds, removes this
                    // filter, waits 1 second and adds it again.
                    Task.Run(() =>
                    {
                        Thread.Sleep(5000);

                        communicator.RemoveFilter(messageId, OnMessage);

                        Thread.Sleep(1000);

                        communicator.AddFilter(messageId, OnMessage);
                    });
                }
            }
            catch (Exception ex)
            {
                // Only exceptions thrown before the task starts land here, for example an invalid
                // sender cast.
                Tracker.Instance.TrackError("CommunicationLost Handler Error", ex);
            }
        }
    }
}
