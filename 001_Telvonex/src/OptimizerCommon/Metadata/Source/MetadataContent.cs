/*
 * Holds the counts one metadata parse produces and lets them be summed per device. The + operator
 * adds every count of b into a and returns a itself, so a += b changes the left instance in place.
 */
namespace Telvonex.OptimizerCommon.Metadata.Source
{
    internal class MetadataContent
    {
        public int PacketCount { get; set; }
        public int ErrorCount { get; set; }
        public int EventCount { get; set; }
        public int AnalyticsCount { get; set; }
        public int AnalyticsFrameCount { get; set; }
        public int AnalyticsObjectTreeCount { get; set; }
        public string LastError { get; set; }

        public static MetadataContent operator +(MetadataContent a, MetadataContent b)
        {
            a.PacketCount += b.PacketCount;
            a.ErrorCount += b.ErrorCount;
            a.EventCount += b.EventCount;
            a.AnalyticsCount += b.AnalyticsCount;
            a.AnalyticsFrameCount += b.AnalyticsFrameCount;
            a.AnalyticsObjectTreeCount += b.AnalyticsObjectTreeCount;

            // LastError is replaced only by a non-empty message, so the latest real error survives
            // later packets that parsed cleanly.
            if (!string.IsNullOrEmpty(b.LastError))
            {
                a.LastError = b.LastError;
            }

            return a;
        }
    }
}
