/*
 * Carries one metadata packet from a reader's OnMetadata event: its VMS time in UTC, the source
 * device item, the raw metadata string and the caller's cookie, all fixed at construction.
 */
using System;
using VideoOS.Platform;

namespace Telvonex.OptimizerCommon.Metadata.Source
{
    /// <summary>
    /// <see cref="EventArgs"/> object for the  <see cref="MetadataReader.OnMetadata"/> event.
    /// </summary>
    internal class MetadataEventArgs : EventArgs
    {

        public MetadataEventArgs(DateTime vmsUtcTime, Item device, string data, object cookie)
        {
            VmsUtcTime = vmsUtcTime;
            Device = device;
            Data = data;
            Cookie = cookie;
        }

        public DateTime VmsUtcTime { get; }
        public Item Device { get; }
        public string Data { get; }
        public object Cookie { get; }
    }
}
