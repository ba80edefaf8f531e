/*
 * Collects per-device search results into a report keyed by DeviceId. Its text summary gives the
 * total match count, followed by each device's range, matches and events, and whether analytics
 * were found.
 */
using System.Collections.Generic;
using System.Linq;
using VideoOS.Platform;

namespace Telvonex.OptimizerCommon.Metadata.EventSearch
{
    [System.ComponentModel.Localizable(false)]
    internal class SearchReport
    {
        public SearchReport()
        {
        }

        public SearchReport(IEnumerable<Item> devices)
        {
            foreach (var device in devices)
            {
                // Because this uses indexer assignment, two devices with the same DeviceId leave a
                // single report, with the later one replacing the earlier.
                DeviceReports[new DeviceId(device)] = new DeviceReport(device.Name);
            }
        }

        public Dictionary<DeviceId, DeviceReport> DeviceReports { get; } = new Dictionary<DeviceId, DeviceReport>();

        public override string ToString()
        {
            return $"Total matches: {DeviceReports.Values.Sum(d => d.MatchCount)}. "
                   + string.Join(" | ", DeviceReports.Values.Select(d=>d.ToString()));
        }
    }

    [System.ComponentModel.Localizable(false)]
    internal class DeviceReport
    {
        public DeviceReport(string deviceName)
        {
            DeviceName = deviceName;
            // Starts with an empty range, so a device whose read returns nothing still has a range
            // to print.
            SearchedRange = TimeRange.Empty;
        }

        public string DeviceName { get; }
        public TimeRange SearchedRange { get; set; }
        public int MatchCount { get; set; }
        public bool FoundAnalytics { get; set; }
        public int EventCount { get; set; }

        public override string ToString()
        {
            return $"{DeviceName} [{SearchedRange}] - "
                   + $"Matches: {MatchCount} Events: {EventCount} Analytics: {FoundAnalytics})";
        }
    }
}
