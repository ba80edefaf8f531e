/*
 * One scenario entry from the getConfiguration reply. Newtonsoft fills the JSON-mapped properties
 * through their private setters. The OnDeserialized hook then converts the raw type text into the
 * ScenarioType enum, which is never read from JSON directly.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace Telvonex.EventExplorer.Dashboard.DataSources.Aoa.Api
{
    [System.ComponentModel.Localizable(false)]
    internal class ApiResponseScenario
    {
        [JsonProperty(PropertyName = "id")]
        public int Id { get; private set; }

        [JsonProperty(PropertyName = "name")]
        public string Name { get; private set; }

        [JsonProperty(PropertyName = "type")]
        public string TypeString { get; private set; }

        [JsonIgnore]
        public ScenarioType Type { get; private set; }

        [JsonProperty(PropertyName = "devices")]
        public List<ScenarioDevice> Devices { get; private set; }

        [OnDeserialized]
        private void ParseScenarioType(StreamingContext context)
        {
            // Matching is exact and case-sensitive. For example, "crosslinecounting" gives
            // CrosslineCounting, while "Motion" or any unlisted string gives None.
            switch (TypeString)
            {
                case "crosslinecounting":
                    Type = ScenarioType.CrosslineCounting;
                    break;
                case "occupancyInArea":
                    Type = ScenarioType.Occupancy;
                    break;
                case "motion":
                    Type = ScenarioType.Motion;
                    break;
                case "fence":
                    Type = ScenarioType.Fence;
                    break;
                default:
                    Type = ScenarioType.None;
                    break;
            }
        }
    }
}
