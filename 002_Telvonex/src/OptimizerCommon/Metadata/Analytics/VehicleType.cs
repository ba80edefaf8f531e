/*
 * Names vehicle kinds; Unknown comes first, so it is the default value.
 */
namespace Telvonex.OptimizerCommon.Metadata.Analytics
{
    public enum VehicleType
    {
        Unknown,
        Bus,
        Car,
        Truck,
        Bicycle,
        Motorcycle,
        Bike
    }
}
