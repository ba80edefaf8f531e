/*
 * Holds one analytics scenario as returned by ApiService.RequestScenariosAsync: its name, device
 * id, scenario id and type. All four are set once in the constructor and are read-only afterwards.
 */
namespace Telvonex.EventExplorer.Dashboard.DataSources.Aoa
{
    internal class AoaScenario
    {
        public AoaScenario(string name, int deviceId, int scenarioId, ScenarioType scenarioType)
        {
            Name = name;
            DeviceId = deviceId;
            ScenarioId = scenarioId;
            ScenarioType = scenarioType;
        }

        public string Name { get; }

        public int DeviceId { get; }

        public int ScenarioId { get; }

        public ScenarioType ScenarioType { get; }
    }
}
