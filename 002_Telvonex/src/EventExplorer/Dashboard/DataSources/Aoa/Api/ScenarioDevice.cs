/*
 * One device entry of a scenario; only its numeric id is read.
 */
using Newtonsoft.Json;

namespace Telvonex.EventExplorer.Dashboard.DataSources.Aoa.Api
{
    internal class ScenarioDevice
    {
        [JsonProperty(PropertyName = "id")]
        public int Id { get; private set; }
    }
}
