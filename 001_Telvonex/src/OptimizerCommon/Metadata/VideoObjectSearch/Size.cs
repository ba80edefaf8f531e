/*
 * Pair of doubles serialized as X and Y and printed to three decimals in the current culture. Both
 * values are stored as given, with no range check.
 */
using Newtonsoft.Json;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace Telvonex.OptimizerCommon.Metadata.VideoObjectSearch
{
    [DataContract, Localizable(false)]
    internal class Size
    {
        [JsonConstructor]
        public Size(double x, double y)
        {
            X = x;
            Y = y;
        }

        [DataMember(Name = "X")]
        public double X { get; set; }

        [DataMember(Name = "Y")]
        public double Y { get; set; }

        public override string ToString()
        {
#pragma warning disable CA1305
            return string.Format("X: {0:0.000}, Y: {1:0.000}", X, Y);
#pragma warning restore CA1305
        }
    }
}
