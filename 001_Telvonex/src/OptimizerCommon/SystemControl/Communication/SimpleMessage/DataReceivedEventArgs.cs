using System;
using System.Threading;
using VideoOS.Platform;

namespace Telvonex.OptimizerCommon.SystemControl.Communication.SimpleMessage
{
    /// <summary>
    /// Carries one decoded request payload to the handler together with the sender's identity.
    /// </summary>
    class DataReceivedEventArgs<T> : EventArgs
    {
        public DataReceivedEventArgs(T data, FQID source, string cookie, CancellationToken ct = default(CancellationToken))
        {
            this.Data = data;
            Source = source;
            Cookie = cookie;
            CancellationToken = ct;
        }
        /// <summary>
        /// Data received
        /// </summary>
        public T Data { get; }
        /// <summary>
        /// Who sent the data
        /// </summary>
        public FQID Source { get; }
        /// <summary>
        /// Session cookie that was set when the session was established
        /// </summary>
        public string Cookie { get; }
        /// <summary>
        /// A cancellation token that signals the Client has requested cancellation
        /// </summary>
        public CancellationToken CancellationToken { get; }
    }
}
