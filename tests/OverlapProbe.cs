using System;
using System.Threading;

namespace Telvonex.Tests
{
    /// <summary>
    /// Tells whether calls overlap: each call to Hold waits up to two seconds for another call to
    /// come in while it is still inside.
    /// </summary>
    internal class OverlapProbe
    {
        private int inside;

        public bool Overlapped { get; private set; }

        public void Hold()
        {
            Interlocked.Increment(ref inside);
            if (SpinWait.SpinUntil(() => Volatile.Read(ref inside) > 1, TimeSpan.FromSeconds(2)))
            {
                Overlapped = true;
            }
            Interlocked.Decrement(ref inside);
        }
    }
}
