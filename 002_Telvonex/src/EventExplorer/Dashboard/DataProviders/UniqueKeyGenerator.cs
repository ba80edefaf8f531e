/*
 * Hands out long keys that are not already in use, while also letting callers claim their own
 * keys.
 */
using System.Collections.Concurrent;
using System.Threading;

namespace Telvonex.EventExplorer.Dashboard.DataProviders
{
    internal class UniqueKeyGenerator
    {
        private readonly ConcurrentDictionary<long, byte> keys = new ConcurrentDictionary<long, byte>();

        private const byte NotUsed = 0;

        private int lastGeneratedIndex = 0;

        public bool TryAdd(long key)
        {
            // False when the key was already claimed or generated.
            return keys.TryAdd(key, NotUsed);
        }

        /// <summary>
        /// Counts up from the last generated index, skipping claimed keys; after TryAdd(1) and
        /// TryAdd(2), the first Generate returns 3.
        /// </summary>
        public long Generate()
        {
            int index;

            do
            {
                index = Interlocked.Increment(ref lastGeneratedIndex);
            }
            while (!keys.TryAdd(index, NotUsed));

            return index;
        }

        /// <summary>
        /// Forgets all keys, so generation starts again at 1.
        /// </summary>
        public void Clear()
        {
            keys.Clear();
            lastGeneratedIndex = 0;
        }
    }
}
