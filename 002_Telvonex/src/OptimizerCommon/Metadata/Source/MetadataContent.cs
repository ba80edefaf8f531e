/*
 * Accumulates counts from parsed metadata packets (events, analytics blocks, frames with objects,
 * object trees and parse errors) together with the latest error text.
 */
using System;

namespace Telvonex.OptimizerCommon.Metadata.Source
{
    /// <summary>
    /// Value object holding structured metadata statistics
    /// </summary>
    internal class MetadataContent
    {

        public int PacketCount { get; set; }
        public int ErrorCount { get; set; }
        public int EventCount { get; set; }
        public int AnalyticsCount { get; set; }
        public int AnalyticsFrameCount { get; set; }
        public int AnalyticsObjectTreeCount { get; set; }
        public string LastError { get; set; }

        /// <summary>
        /// Adds b into a in place and returns a itself, so sum = x + y also changes x; LastError
        /// keeps a's text unless b has a non-empty one, e.g. "A" plus null stays "A".
        /// </summary>
        public static MetadataContent operator +(MetadataContent a, MetadataContent b)
        {
            a.PacketCount += b.PacketCount;
            a.ErrorCount += b.ErrorCount;
            a.EventCount += b.EventCount;
            a.AnalyticsCount += b.AnalyticsCount;
            a.AnalyticsFrameCount += b.AnalyticsFrameCount;
            a.AnalyticsObjectTreeCount += b.AnalyticsObjectTreeCount;
            if (!String.IsNullOrEmpty(b.LastError))
            {
                a.LastError = b.LastError;
            }

            return a;
        }
    }
}
