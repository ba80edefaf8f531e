/*
 * Extension methods that map an ObjectClassType, or a SafeEnum wrapping one, to a localized
 * display string in ResourcesCommon. The SafeEnum overload casts its value and reuses the same
 * switch.
 */
using Telvonex.OptimizerCommon.Metadata.VideoObjectSearch;
using Telvonex.OptimizerCommon.Util;

namespace Telvonex.OptimizerCommon.Metadata.VideoObjectSearch
{
    internal static class ObjectClassTypeDescription
    {
        public static string AsDisplayString(this ObjectClassType type)
        {
            switch (type)
            {
                case ObjectClassType.Animal:
                    return ResourcesCommon.ClassTypeAnimal;
                case ObjectClassType.Face:
                    return ResourcesCommon.ClassTypeFace;
                case ObjectClassType.Human:
                    return ResourcesCommon.ClassTypeHuman;
                case ObjectClassType.Vehicle:
                    return ResourcesCommon.ClassTypeVehicle;
                case ObjectClassType.LicensePlate:
                    return ResourcesCommon.ClassTypeLicensePlate;
                case ObjectClassType.Other:
                    return ResourcesCommon.ClassTypeOther;
                // Unknown and the subtypes Bus, Car, Truck and Bike read VehicleType resource
                // strings rather than ClassType ones, so Unknown shows the vehicle wording.
                case ObjectClassType.Unknown:
                    return ResourcesCommon.VehicleTypeUnknown;
                case ObjectClassType.Bus:
                    return ResourcesCommon.VehicleTypeBus;
                case ObjectClassType.Car:
                    return ResourcesCommon.VehicleTypeCar;
                case ObjectClassType.Truck:
                    return ResourcesCommon.VehicleTypeTruck;
                case ObjectClassType.Bike:
                    return ResourcesCommon.VehicleTypeBike;
                // A value with no case here, including any added to the enum later, is shown as
                // its raw enum name.
                default:
                    return type.ToString();
            }
        }

        public static string AsDisplayString(this SafeEnum<ObjectClassType> type)
        {
            return AsDisplayString((ObjectClassType)type);
        }
    }
}
