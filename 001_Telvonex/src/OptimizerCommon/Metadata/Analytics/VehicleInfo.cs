/*
 * Holds a vehicle type guess with its likelihood.
 */
namespace Telvonex.OptimizerCommon.Metadata.Analytics
{
    public class VehicleInfo
    {
        public StringLikelihood<VehicleType> Type { get; set; }
    }
}
