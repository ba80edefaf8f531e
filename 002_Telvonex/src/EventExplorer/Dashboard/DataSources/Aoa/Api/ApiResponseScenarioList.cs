/*
 * Payload of the getConfiguration reply; Scenarios is null when the JSON has no "scenarios" key,
 * which ApiService reports as a failure.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Telvonex.EventExplorer.Dashboard.DataSources.Aoa.Api
{
    internal class ApiResponseScenarioList
    {
        [JsonProperty(PropertyName = "scenarios")]
        public IList<ApiResponseScenario> Scenarios { get; set; }
    }
}
