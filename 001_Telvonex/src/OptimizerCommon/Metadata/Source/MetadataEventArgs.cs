/*
 * Carries one raw metadata packet: its time, source device item, text data and the caller's
 * cookie. The video object reader parses the text and passes the cookie on.
 */
using System;
using VideoOS.Platform;

namespace Telvonex.OptimizerCommon.Metadata.Source
{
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
