/*
 * Holds one device's event search outcome: the device name, the time range searched, match and
 * event counts, and whether analytics were found, and formats them on one line through ToString.
 */
using Telvonex.OptimizerCommon.Util.Data;

namespace Telvonex.OptimizerCommon.Metadata.EventSearch
{
    [System.ComponentModel.Localizable(false)]
    internal class DeviceReport
    {
        public DeviceReport(string deviceName)
        {
            DeviceName = deviceName;
            // Starts empty so a device that was never searched reports no range.
            SearchedRange = TimeRange.Empty;
        }

        public string DeviceName { get; }

        public TimeRange SearchedRange { get; set; }

        public int MatchCount { get; set; }

        public bool FoundAnalytics { get; set; }

        public int EventCount { get; set; }

        public override string ToString()
        {
            return $"{DeviceName} [{SearchedRange}] - " +
                   $"Matches: {MatchCount} Events: {EventCount} Analytics: {FoundAnalytics})";
        }


    }
}
