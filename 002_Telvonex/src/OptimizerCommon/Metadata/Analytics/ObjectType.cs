/*
 * Enumerates the kinds of object analytics metadata can describe; None is zero.
 */
namespace Telvonex.OptimizerCommon.Metadata.Analytics
{
    public enum ObjectType
    {
        None,
        Animal,
        HumanFace,
        Human,
        Bicycle,
        Vehicle,
        LicensePlate,
        Bike
    }
}
