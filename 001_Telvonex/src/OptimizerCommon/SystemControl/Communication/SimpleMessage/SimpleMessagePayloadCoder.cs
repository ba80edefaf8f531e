/*
 * JSON encoding of SimpleMessage payloads with Newtonsoft. Null properties are omitted on encode,
 * so the decoder leaves those members at their defaults.
 */
using Newtonsoft.Json;

namespace Telvonex.OptimizerCommon.SystemControl.Communication.SimpleMessage
{
    internal class SimpleMessagePayloadCoder<T>
    {
        public string EncodePayload(T data)
        {
            return JsonConvert.SerializeObject(data, Formatting.None, new JsonSerializerSettings() { NullValueHandling = NullValueHandling.Ignore });
        }

        public T DecodePayload(string payload)
        {
            return JsonConvert.DeserializeObject<T>(payload);
        }
    }
}
