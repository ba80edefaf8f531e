/*
 * Payload of the getSupportedVersions reply: the version strings the camera offers, which
 * ApiService compares against 1.2.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Telvonex.EventExplorer.Dashboard.DataSources.Aoa.Api
{
    internal class ApiResponseVersions
    {
        [JsonProperty(PropertyName = "apiVersions")]
        public IList<string> Versions { get; set; }
    }
}
