/*
 * JSON body for one camera API call: the method name, a fixed context string and an optional
 * apiVersion. The apiVersion is omitted from the JSON when null, as in the version query.
 */
using Newtonsoft.Json;
using System.ComponentModel;

namespace Telvonex.EventExplorer.Dashboard.DataSources.Aoa.Api
{
    [System.ComponentModel.Localizable(false)]
    internal class ApiRequestData
    {
        public ApiRequestData(string method, string apiVersion = null)
        {
            Method = method;
            ApiVersion = apiVersion;
        }

        [JsonProperty(PropertyName = "apiVersion", NullValueHandling = NullValueHandling.Ignore)]
        public string ApiVersion { get; }

        [JsonProperty(PropertyName = "context")]
        public string Context => "TELVONEX Optimizer";

        [JsonProperty(PropertyName = "method")]
        public string Method { get; }
    }
}
