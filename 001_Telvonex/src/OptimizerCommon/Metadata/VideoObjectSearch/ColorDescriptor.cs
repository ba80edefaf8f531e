/*
 * Data-contract wrapper around one known color. The value is serialized under the name "Color" and
 * goes through the SafeEnum converter when read or written with Newtonsoft JSON.
 */
using Telvonex.OptimizerCommon.Util;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace Telvonex.OptimizerCommon.Metadata.VideoObjectSearch
{
    [DataContract, Localizable(false)]
    internal class ColorDescriptor
    {
        [Newtonsoft.Json.JsonConstructor]
        public ColorDescriptor(SafeEnum<KnownColor> knownColor)
        {
            this.KnownColor = knownColor;
        }

        [DataMember(Name = "Color"), Newtonsoft.Json.JsonConverter(typeof(Persistence.Json.SafeEnumConverter<KnownColor>))]
        public SafeEnum<KnownColor> KnownColor { get; set; }
    }
}
