/*
 * Generic envelope for a camera API JSON reply, with the method-specific payload under "data"
 * typed by T.
 */
using System;
using Newtonsoft.Json;

namespace Telvonex.EventExplorer.Dashboard.DataSources.Aoa.Api
{
    internal class ApiResponseData<T>
    {
        [JsonProperty(PropertyName = "apiVersion")]
        public Version ApiVersion { get; set; }

        [JsonProperty(PropertyName = "context")]
        public string Context { get; set; }

        [JsonProperty(PropertyName = "method")]
        public string Method { get; set; }

        [JsonProperty(PropertyName = "data")]
        public T Data { get; set; }
    }
}
