/*
 * Kinds of search filter. The members take implicit values from zero in declaration order, so
 * inserting a member renumbers every member after it.
 */
namespace Telvonex.SearchAgents.Filters
{
	public enum SearchFilterType
	{
		LicensePlate,
		Country,
		VehicleColor,
		Brand,
		Model,
		Direction,
		VehicleType,
		ContainerCode,
		Owner,
		OwnerCode,
		Size,
		SizeCode,
		CityCountry,
		Validation,
		TimeOfDay,
		MinTimeInScene,
		ObjectWidth,
		ObjectHeight,
		ObjectAvgSpeed,
		SwayingObjects,
		ObjectType,
		Region,
		ZoneMaxSpeed,
		SpeedZoneName,
	}
}
