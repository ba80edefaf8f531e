/*
 * Holds one DeviceReport per device, keyed by DeviceId, and renders all of them as a single
 * summary line led by the total object count.
 */
using System.Collections.Generic;
using System.Linq;
using VideoOS.Platform;

namespace Telvonex.OptimizerCommon.Metadata.VideoObjectSearch
{
    internal class SearchReport
    {
        public Dictionary<DeviceId, DeviceReport> DeviceReports { get; }
                                = new Dictionary<DeviceId, DeviceReport>();

        public SearchReport() { }
        public SearchReport(IEnumerable<Item> devices)
        {
            foreach (var device in devices)
            {
                // Assigning through the indexer means a device listed twice keeps a single entry,
                // taken from its later occurrence.
                DeviceReports[new DeviceId(device)] = new DeviceReport(device.Name);
            }
        }

        public override string ToString()
        {
            var deviceReports = new List<string>();

            foreach (var deviceReport in DeviceReports)
            {
                // Uses the id when the report carries no name.
                var deviceName = (string.IsNullOrEmpty(deviceReport.Value.DeviceName))
                    ? deviceReport.Key.Id
                    : deviceReport.Value.DeviceName;

                // A device renders like "Cam1 [ranges] - Objects: 3 (Analytics data: Yes, but with
                // 2 gap(s): 0.01:30:00)". The gap part appears only when DataRanges.Gaps is not
                // empty.
                deviceReports.Add($"{deviceName} [{deviceReport.Value.SearchedRanges}] - " +
                    $"Objects: {deviceReport.Value.ObjectCount} " +
                    "(Analytics data: " +
                    $"{(!deviceReport.Value.DataRanges.IsEmpty ? "Yes" : "No")}" +
                    $"{(!deviceReport.Value.DataRanges.Gaps.IsEmpty ? $", but with {deviceReport.Value.DataRanges.Gaps.Items.Count} gap(s): {deviceReport.Value.DataRanges.Gaps.Duration:d\\.hh\\:mm\\:ss}" : string.Empty)}" +
                    ")");
            }

            // The total sums ObjectCount over every device, and the device entries are joined with
            // " | " in dictionary enumeration order.
            return $"Total objects: {DeviceReports.Values.Sum(d => d.ObjectCount)} | " + string.Join(" | ", deviceReports);
        }
    }
}
