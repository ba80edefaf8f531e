/*
 * Client side of a request/response exchange over MIP Communicator messages. Each send wraps a
 * JSON-encoded T in a SimpleMessageHeader carrying a cookie. When asked to wait, it registers a
 * filter on every communicator, stores a ClientRequestContext under the cookie, and awaits that
 * context. OnMessage matches server headers to contexts by cookie and passes them to
 * HandleResponse, which raises OnResponseReceived for data and reports to the context. The filter
 * and context are removed when the send finishes.
 */
using Telvonex.LoggerRegistryConfig;
using Telvonex.OptimizerCommon.Tracking;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using VideoOS.Platform;
using VideoOS.Platform.Messaging;

namespace Telvonex.OptimizerCommon.SystemControl.Communication.SimpleMessage
{
    internal class SimpleMessageClient<T>
    {
        /// <summary>
        /// Uses only the master site's server.
        /// </summary>
        public SimpleMessageClient(string messageId)
            : this(messageId, new List<ServerId>() { EnvironmentManager.Instance.MasterSite.ServerId })
        {
        }

        public SimpleMessageClient(string messageId, List<ServerId> serverIdList)
        {
            if (string.IsNullOrWhiteSpace(messageId))
            {
                throw new ArgumentException($"{nameof(messageId)} must not be null or whitespace", nameof(messageId));
            }

            this.messageId = messageId;

            // Gets one Communicator per server id. All sends and filters apply to every one of
            // them.
            foreach (var s in serverIdList)
            {
                Communicator communicatorInstance = Communicator.GetInstance(s);
                communicatorList.Add(communicatorInstance);
            }
        }

        private readonly List<Communicator> communicatorList = new List<Communicator>();
        private readonly string messageId;
        private readonly SimpleMessagePayloadCoder<T> payloadCoder = new SimpleMessagePayloadCoder<T>();
        private readonly ConcurrentDictionary<string, ClientRequestContext> requestContextMap = new ConcurrentDictionary<string, ClientRequestContext>();
        /// <summary>
        /// Set after the first handler error is sent to the tracker. Later errors are only logged.
        /// </summary>
        private bool trackedError;

        public event EventHandler<DataReceivedEventArgs<T>> OnResponseReceived;

        public async Task SendMessageAsync(T data, IEnumerable<FQID> serverList = null, bool waitForResponses = false, int timeoutSec = int.MaxValue, string cookie = null, CancellationToken ct = default(CancellationToken))
        {
            // Caps the timeout at int.MaxValue / 1000 = 2,147,483 seconds, so that value in
            // milliseconds, 2,147,483,000, still fits in an int.
            timeoutSec = Math.Min(timeoutSec, (int.MaxValue / 1000));
            // Each call without a cookie gets a fresh Guid string. A caller-supplied cookie must
            // not match a request still being waited on.
            cookie = cookie ?? Guid.NewGuid().ToString();

            // Only waiting sends enter the map, so this check catches only cookies of in-flight
            // waiting requests.
            if (requestContextMap.ContainsKey(cookie))
            {
                throw new ArgumentException("Cookie already in use");
            }

            try
            {
                if (waitForResponses)
                {
                    // The filter and context are set up before transmitting, so a response that
                    // arrives immediately still finds them.
                    communicatorList.ForEach(c => c.AddFilter(messageId, OnMessage));

                    // A null or empty server list means the context expects answers from any
                    // server.
                    var sendToAll = serverList == null || serverList.Count() == 0;

                    requestContextMap[cookie] = new ClientRequestContext(sendToAll, serverList);
                }

                TransmitMessage(CreateDataHeader(data, cookie), serverList);

                if (waitForResponses)
                {
                    var timeout = TimeSpan.FromSeconds(timeoutSec);
                    // Completion, timeout and error reporting all belong to the request context.
                    // Exceptions other than cancellation leave this method after the finally block
                    // runs.
                    await requestContextMap[cookie].WaitForResponsesAsync(timeout, ct);
                }
            }
            catch (OperationCanceledException)
            {
                // On cancellation a Cancel header with the same cookie goes to the same targets.
                // The exception is not rethrown, so the caller's task completes normally.
                TransmitMessage(new SimpleMessageHeader(SimpleMessageOrigin.Client, SimpleMessageSignal.Cancel, cookie), serverList);
            }
            finally
            {
                if (waitForResponses)
                {
                    // Removed only when it was added, so the adds and removes stay paired per
                    // call.
                    communicatorList.ForEach(c => c.RemoveFilter(messageId, OnMessage));
                }

                // TryRemove ensures the context is disposed once. It finds nothing for non-waiting
                // sends.
                if (requestContextMap.TryRemove(cookie, out var requestContext))
                {
                    requestContext.Dispose();
                }
            }
        }

        private SimpleMessageHeader CreateDataHeader(T data, string cookie)
        {
            return new SimpleMessageHeader(SimpleMessageOrigin.Client, SimpleMessageSignal.Data, cookie, payloadCoder.EncodePayload(data));
        }

        /// <summary>
        /// A null or empty list sends one broadcast per communicator; otherwise each communicator
        /// sends a copy to each listed server.
        /// </summary>
        private void TransmitMessage(SimpleMessageHeader header, IEnumerable<FQID> serverList)
        {
            // One broadcast goes out per communicator with a null destination.
            if (serverList == null || !serverList.Any())
            {
                communicatorList.ForEach(c => c.TransmitMessage(new Message(messageId, header), null));
            }
            else
            {
                // Each communicator sends to each listed server. For example, two communicators
                // and three servers make six transmissions.
                communicatorList.ForEach(c => serverList.ToList().ForEach(s => c.TransmitMessage(new Message(messageId, header), s)));
            }
        }

        private void HandleResponse(FQID source, ClientRequestContext context, SimpleMessageHeader header)
        {
            try
            {
                switch (header.Signal)
                {
                    case SimpleMessageSignal.Data:
                        {
                            // The event is raised before the response is reported, so handlers see
                            // the payload before the context can mark the request complete.
                            var eventArgs = new DataReceivedEventArgs<T>(payloadCoder.DecodePayload(header.Payload), source, header.Cookie);
                            OnResponseReceived?.Invoke(this, eventArgs);
                        }
                        context.ReportResponse(source, header);
                        break;

                    case SimpleMessageSignal.Cancel:
                        // A server-side cancel becomes an error for that source on the context.
                        throw new OperationCanceledException("Server canceled request");

                    case SimpleMessageSignal.Error:
                        // The Error payload is the server's exception message. A null payload
                        // becomes an empty message.
                        throw new Exception(header.Payload ?? "");

                    default:
                        throw new Exception($"Unknown message signal: {header.Signal}");
                }
            }
            catch (Exception ex)
            {
                // Decoding failures, exceptions from event handlers and the server's Cancel and
                // Error signals all become errors for this source on the context.
                context.ReportError(source, ex);
            }
        }

        // This code must not throw, or any software that sends messages gets a fatal error.
        private object OnMessage(Message message, FQID dest, FQID source)
        {
            try
            {
                // Only this client's message id is handled.
                if (message.MessageId == messageId)
                {
                    if (!(message.Data is SimpleMessageHeader header))
                    {
                        throw new Exception("Message data does not contain expected data type");
                    }

                    // Headers from clients, and responses whose cookie is no longer in the map,
                    // are dropped silently.
                    if ((header.Origin == SimpleMessageOrigin.Server) && requestContextMap.TryGetValue(header.Cookie, out var context))
                    {
                        HandleResponse(source, context, header);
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

            // Always returns null to the communicator.
            return null;
        }
    }
}
