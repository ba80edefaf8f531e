using System;
using System.Threading;
using VideoOS.Platform;

namespace Telvonex.OptimizerCommon.SystemControl.Communication.SimpleMessage
{
    /// <summary>
    /// Per-request state kept on the responding side; the token is cancelled through CancelRequest.
    /// </summary>
    class ServerRequestContext : IDisposable
    {
        readonly CancellationTokenSource cts;

        public ServerRequestContext(FQID client)
        {
            Client = client;
            Timestamp = DateTime.Now;
            cts = new CancellationTokenSource();
        }

        /// <summary>
        /// The client that made the request
        /// </summary>
        public FQID Client { get; }
        /// <summary>
        /// The timestamp of the request
        /// </summary>
        public DateTime Timestamp { get; }

        /// <summary>
        /// A cancellation token that signals the Client has requested cancellation
        /// </summary>
        public CancellationToken CancellationToken { get { return cts.Token; } }
        /// <summary>
        /// Used by the server to cancel the request from the client
        /// </summary>
        public void CancelRequest()
        {
            // Throws ObjectDisposedException if called after Dispose.
            cts.Cancel();
        }

        public void Dispose()
        {
            cts.Dispose();
        }
    }
}
