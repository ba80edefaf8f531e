/*
 * Per-device search results keyed by DeviceId, created empty for each searched device and filled
 * in by EventSearcher.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using VideoOS.Platform;

namespace Telvonex.OptimizerCommon.Metadata.EventSearch
{
    [Localizable(false)]
    internal class SearchReport
    {
        public SearchReport() { }

        /// <summary>
        /// A device listed twice keeps a single entry, the later one.
        /// </summary>
        public SearchReport(IEnumerable<Item> devices)
        {
            foreach (var d in devices)
                DeviceReports[new DeviceId(d)] = new DeviceReport(d.Name);
        }

        public Dictionary<DeviceId, DeviceReport> DeviceReports { get; } =
            new Dictionary<DeviceId, DeviceReport>();

        public override string ToString()
        {
            // Gives the match total over all devices, followed by each device's own text separated
            // by pipes.
            return $"Total matches: {DeviceReports.Values.Sum(d => d.MatchCount)}. " +
                   string.Join(" | ", DeviceReports.Values.Select(d => d.ToString()));
        }
    }
}
