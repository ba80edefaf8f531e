/*
 * Extension method that turns a SearchFilterType into its label text from the project resources.
 * AcapSearchResultData uses the result as the key of a result property. Each listed type maps to
 * one resource string. Only ZoneMaxSpeed uses the optional unit, and any type without a case
 * throws, so adding an enum value needs a new case here.
 */
using Telvonex.SearchAgents.Properties;
using System;

namespace Telvonex.SearchAgents.Filters
{
    internal static class SearchFilterTypeDescription
    {
        /// <summary>
        /// The unit parameter is ignored by every case except ZoneMaxSpeed.
        /// </summary>
        public static string AsDisplayString(this SearchFilterType type, string unit = null)
        {
            switch (type)
            {
                // Each of these cases returns the resource text as it is, looked up through the
                // generated Resources class at call time.
                case SearchFilterType.Brand:
                    return Resources.SearchFilterTypeBrand;
                case SearchFilterType.CityCountry:
                    return Resources.SearchFilterTypeCityCountry;
                case SearchFilterType.VehicleColor:
                    return Resources.SearchFilterTypeVehicleColor;
                case SearchFilterType.ContainerCode:
                    return Resources.SearchFilterTypeContainerCode;
                case SearchFilterType.Country:
                    return Resources.SearchFilterTypeCountry;
                case SearchFilterType.Direction:
                    return Resources.SearchFilterTypeDirection;
                case SearchFilterType.LicensePlate:
                    return Resources.SearchFilterTypeLicensePlate;
                case SearchFilterType.MinTimeInScene:
                    return Resources.SearchFilterTypeMinTimeInScene;
                case SearchFilterType.Model:
                    return Resources.SearchFilterTypeModel;
                case SearchFilterType.ObjectAvgSpeed:
                    return Resources.SearchFilterTypeObjectAvgSpeed;
                case SearchFilterType.ObjectHeight:
                    return Resources.SearchFilterTypeObjectHeight;
                case SearchFilterType.ObjectWidth:
                    return Resources.SearchFilterTypeObjectWidth;
                case SearchFilterType.ObjectType:
                    return Resources.SearchFilterTypeObjectType;
                case SearchFilterType.Owner:
                    return Resources.SearchFilterTypeOwner;
                case SearchFilterType.OwnerCode:
                    return Resources.SearchFilterTypeOwnerCode;
                case SearchFilterType.Region:
                    return Resources.SearchFilterTypeRegion;
                case SearchFilterType.Size:
                    return Resources.SearchFilterTypeSize;
                case SearchFilterType.SizeCode:
                    return Resources.SearchFilterTypeSizeCode;
                case SearchFilterType.SwayingObjects:
                    return Resources.SearchFilterTypeSwayingObjects;
                case SearchFilterType.TimeOfDay:
                    return Resources.SearchFilterTypeTimeOfDay;
                case SearchFilterType.Validation:
                    return Resources.SearchFilterTypeValidation;
                case SearchFilterType.VehicleType:
                    return Resources.SearchFilterTypeVehicleType;
                case SearchFilterType.ZoneMaxSpeed:
                    // string.Format inserts the unit into the resource's format placeholder. A
                    // null unit formats as an empty string, so the label still builds when no unit
                    // converter is present.
                    return string.Format(Resources.SearchFilterTypeMaxSpeed, unit);
                case SearchFilterType.SpeedZoneName:
                    return Resources.SearchFilterTypeSpeedZoneName;
                default:
                    // Any SearchFilterType value without a case ends up here, including values
                    // added to the enum later. The exception stops processing rather than
                    // returning a fallback label.
                    throw new ArgumentOutOfRangeException($"SearchFilterType value {type.ToString()} not found");
            }
        }
    }
}
