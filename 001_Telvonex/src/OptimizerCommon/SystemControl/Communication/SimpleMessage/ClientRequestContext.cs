using System;
using System.Linq;
using System.Threading;
using System.Runtime.Serialization;
using System.Collections.Concurrent;
using System.Collections.Generic;
using VideoOS.Platform;
using System.Threading.Tasks;
using System.ComponentModel;
using System.Security.Permissions;

namespace Telvonex.OptimizerCommon.SystemControl.Communication.SimpleMessage
{
    /// <summary>
    /// Collects replies from each source for one request. Direct requests finish when all listed
    /// servers are complete or one fails; broadcasts always wait the full timeout.
    /// </summary>
    class ClientRequestContext : IDisposable
    {
        private readonly SemaphoreSlim semaphore;
        private readonly bool isBroadcast;
        private readonly ConcurrentDictionary<FQID, SourceInfo> sourceMap = new ConcurrentDictionary<FQID, SourceInfo>();

        public ClientRequestContext(bool isBroadcast, IEnumerable<FQID> serverList = null)
        {
            this.isBroadcast = isBroadcast;
            // Max count 1: a second release after completion throws SemaphoreFullException, which
            // is ignored below.
            semaphore = new SemaphoreSlim(0, 1);
            // Servers that have not answered yet are waited for as well.
            foreach (var server in serverList ?? Enumerable.Empty<FQID>())
            {
                GetSourceInfo(server);
            }
        }

        public void Dispose()
        {
            semaphore.Dispose();
        }

        public void ReportResponse(FQID source, SimpleMessageHeader header)
        {
            var sourceInfo = GetSourceInfo(source);
            sourceInfo.ReportResponse(header);

            // Answer from all? Then signal out
            if (!isBroadcast && sourceMap.Values.All(s => s.IsAllResponsesReceived)) // All servers did answer
            {
                SignalComplete();
            }
        }

        public void ReportError(FQID source, Exception ex)
        {
            var sourceInfo = GetSourceInfo(source);
            sourceInfo.Exception = ex;

            if (!isBroadcast)
            {
                SignalComplete();
            }
        }

        public async Task WaitForResponsesAsync(TimeSpan timeout, CancellationToken ct = default(CancellationToken))
        {
            bool timedOut;
            if (isBroadcast)
            {
                // Broadcasts never report a timeout; cancellation throws TaskCanceledException
                // before any errors are checked.
                await Task.Delay(timeout, ct);
                timedOut = false;
            }
            else
            {
                timedOut = !await semaphore.WaitAsync(timeout, ct);
            }

            // Errors take precedence over timeout. The exception carries every source seen, with
            // null for those that succeeded.
            if (sourceMap.Values.Any(s => s.Exception != null))
            {
                throw new SimpleMessageClientException("At least one server caused an error.", sourceMap.ToDictionary(s => s.Key, s => s.Value.Exception));
            }

            if (timedOut)
            {
                throw new TimeoutException();
            }
        }

        private SourceInfo GetSourceInfo(FQID source)
        {
            if (source == null)
                throw new ArgumentException("Source FQID is not set", nameof(source));

            // A null FQID throws, since a reply with no source cannot be tracked.
            return sourceMap.GetOrAdd(source, s => new SourceInfo());
        }

        private void SignalComplete()
        {
            // Semaphore may already have been disposed if client was disposed while waiting.
            // In that case we ignore the trying to release.
            try
            {
                semaphore.Release();
            }
            catch (ObjectDisposedException)
            {

            }
            catch (SemaphoreFullException)
            {
                // Already signalled; the waiter will observe completion once.
            }
        }
    }

    [Serializable]
    [Localizable(false)]
    public class SimpleMessageClientException : Exception
    {
        public Dictionary<FQID, Exception> SourceExceptions { get; set; } = new Dictionary<FQID, Exception>();

        public SimpleMessageClientException()
        {
        }

        public SimpleMessageClientException(string message) : base(message)
        {
        }

        public SimpleMessageClientException(string message, Dictionary<FQID, Exception> sourceExceptions) : base(message)
        {
            SourceExceptions = sourceExceptions;
        }

        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            if (info == null)
            {
                throw new ArgumentNullException(nameof(info));
            }

            info.AddValue("SourceExceptions", this.SourceExceptions);
            base.GetObjectData(info, context);
        }
    }
}
