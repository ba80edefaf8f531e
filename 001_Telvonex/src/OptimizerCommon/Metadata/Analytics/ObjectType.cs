/*
 * Enumerates the kinds of detected object, with None as the zero default.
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
