/*
 * Data source for one scenario, identified by the camera id, device id, scenario id and a
 * one-letter suffix for the negative flag. The same scenario can therefore exist as two distinct
 * sources.
 */
using System.ComponentModel;

namespace Telvonex.EventExplorer.Dashboard.DataSources.Aoa
{
    [System.ComponentModel.Localizable(false)]
    internal class AoaScenarioDataSource : DataSource
    {
        public AoaScenarioDataSource(string name, string cameraId, int deviceId, int scenarioId, bool isNegative)
            : base(DataSourceTypeIds.AoaScenario, CreateUniqueId(cameraId, deviceId, scenarioId, isNegative), name)
        {

        }

        private static string CreateUniqueId(string cameraId, int deviceId, int scenarioId, bool isNegative)
        {
            // Example: camera "c1", device 1, scenario 3 and isNegative true give "{AoaScenario
            // type Guid}-c1-1-3-P".
            string prefix = isNegative ? "P" : "N";
            return $"{DataSourceTypeIds.AoaScenario}-{cameraId}-{deviceId}-{scenarioId}-{prefix}";
        }
    }
}
