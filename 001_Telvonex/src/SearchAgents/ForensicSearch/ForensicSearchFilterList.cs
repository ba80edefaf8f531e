/*
 * Builds the fixed catalog of forensic search filters that the search agent offers. Static Guid
 * constants identify each selectable option, and GetList pairs those ids with localized labels in
 * three option lists. It then wraps them in selection, region, sector, numeric and numeric-range
 * filters, each with its own fixed id and a display name taken from its filter type. A feature
 * flag can drop the vehicle color filter before the remaining filters get sequential number
 * prefixes in their names. IsVehicleTypeId reuses the object type constants so callers can test a
 * classification without repeating the Guids.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Telvonex.OptimizerCommon;
using Telvonex.SearchAgents.Filters;
using Telvonex.SearchAgents.Properties;

namespace Telvonex.SearchAgents.ForensicSearch
{
	class ForensicSearchFilterList
	{
		/// <summary>
		/// Each constant is the id of one selectable option. GetList pairs it with a localized
		/// label, and callers compare incoming option ids against these fields, so a value here
		/// must match wherever the same option is identified.
		/// </summary>
		public static readonly Guid ObjectTypeHumanId = new Guid("A1EEB1AE-7D82-4E9E-AE7E-83C3D8B869E6");
		public static readonly Guid ObjectTypeVehicleId = new Guid("693ABFF0-2EE9-4286-BF5A-16DD84938DB9");
		public static readonly Guid ObjectTypeBusId = new Guid("021A82C5-48DB-4C85-95D7-2632AD05FD1F");
		public static readonly Guid ObjectTypeCarId = new Guid("00E0F534-E590-4795-8038-C7BFCD33ED83");
		public static readonly Guid ObjectTypeTruckId = new Guid("0895A73F-F935-4A0E-9BAD-C411F583741B");
		public static readonly Guid ObjectTypeBikeId = new Guid("6DFDDEF1-8864-44AE-8303-8ADEB6FD240B");
		public static readonly Guid DayPartNightId = new Guid("B073EDF0-1F32-4DF9-B309-C7F73572A727");
		public static readonly Guid DayPartMorningId = new Guid("BD8EFAB1-2246-4660-98E7-DF20DA9533CB");
		public static readonly Guid DayPartAfternoonId = new Guid("F999CB64-885E-43C2-84C5-00677BB4D143");
		public static readonly Guid DayPartEveningId = new Guid("0B729634-D285-41E7-9681-D05415FAEBFC");
		public static readonly Guid DirectionRightId = new Guid("5DE826CF-073C-4A78-8900-3D876479149C");
		public static readonly Guid DirectionLeftId = new Guid("E8867A64-7F76-453C-B52F-33523ED85CC4");
		public static readonly Guid DirectionDownId = new Guid("DF31BBE1-E9D0-4D58-BD0B-EEABB2820D90");
		public static readonly Guid DirectionUpId = new Guid("71252884-B4BE-4FA3-8377-78E946B73B67");
		public static readonly Guid ColorWhiteId = new Guid("1BF15E66-54F3-4A25-9FC1-18C2E6577074");
		public static readonly Guid ColorBlackId = new Guid("5BCCA53B-79AA-46B8-AD87-27D036DF7953");
		public static readonly Guid ColorGrayId = new Guid("3A91CFD1-AD57-49B5-A402-7C8E731F8326");
		public static readonly Guid ColorRedId = new Guid("5C3F73A8-5778-4F7B-A2CE-BA81A3055DDB");
		public static readonly Guid ColorBlueId = new Guid("41F5B799-ABF5-4708-9F58-FE3E21242601");
		public static readonly Guid ColorGreenId = new Guid("6DC81D91-37FB-45FB-B449-37F92B4E74EC");
		public static readonly Guid ColorYellowId = new Guid("9F3FCE0B-5E8F-477B-B0A6-0DAD19CA8EC3");

		/// <summary>
		/// Check if object type is vehicle type (bus, car, bike or truck).
		/// </summary>
		/// <param name="objectTypeId">Object type guid</param>
		/// <returns>True if object type is some vehicle type and false otherwise.</returns>
		public static bool IsVehicleTypeId(Guid objectTypeId)
		{
			// Only the four vehicle subtype ids match. ObjectTypeVehicleId itself returns false,
			// as does the human id.
			return objectTypeId == ObjectTypeBusId || 
			       objectTypeId == ObjectTypeCarId || 
			       objectTypeId == ObjectTypeTruckId ||
			       objectTypeId == ObjectTypeBikeId;
		}

		/// <summary>
		/// Builds new filter and option instances on every call. Because of that, the number
		/// prefixes added below are applied exactly once per returned list and never accumulate
		/// across calls. Callers may also mutate the returned filters without affecting later
		/// calls.
		/// </summary>
		public static List<CustomSearchFilter> GetList()
		{
			// filter options
			var objectTypeFilterOptions = new List<FilterOption>
			{
				new FilterOption(ObjectTypeHumanId, Resources.FsFilterOptionHuman),
				new FilterOption(ObjectTypeVehicleId, Resources.FsFilterOptionVehicle),
                new FilterOption(ObjectTypeBikeId, Resources.FsFilterOptionBike),
                new FilterOption(ObjectTypeBusId, Resources.FsFilterOptionBus),
                new FilterOption(ObjectTypeCarId, Resources.FsFilterOptionCar),
                new FilterOption(ObjectTypeTruckId, Resources.FsFilterOptionTruck),
            };

			// The four direction options are exposed through a multi-select filter, so a search
			// can ask for several directions at once.
			var directionFilterOptions = new List<FilterOption>
			{
				new FilterOption(DirectionRightId, Resources.FsFilterOptionDirRight),
				new FilterOption(DirectionLeftId, Resources.FsFilterOptionDirLeft),
				new FilterOption(DirectionDownId, Resources.FsFilterOptionDirDown),
				new FilterOption(DirectionUpId, Resources.FsFilterOptionDirUp),
			};

			// This color list is only reachable through the VehicleColor filter, which is removed
			// when the feature flag is off.
			var colorFilterOptions = new List<FilterOption>
			{
				new FilterOption(ColorWhiteId, Resources.FsFilterOptionColorWhite),
				new FilterOption(ColorBlackId, Resources.FsFilterOptionColorBlack),
				new FilterOption(ColorGrayId, Resources.FsFilterOptionColorGray),
				new FilterOption(ColorRedId, Resources.FsFilterOptionColorRed),
				new FilterOption(ColorBlueId, Resources.FsFilterOptionColorBlue),
				new FilterOption(ColorGreenId, Resources.FsFilterOptionColorGreen),
				new FilterOption(ColorYellowId, Resources.FsFilterOptionColorYellow),
			};

			// custom filters
			var filters = new List<CustomSearchFilter>
			{
				new RegionFilter
				{
					// The region filter takes no option list. Like every filter here, it gets an
					// empty description and a name derived from its FilterType, so renaming a
					// filter means changing the enum's display string.
					Id = new Guid("B896E1F9-C133-4C56-AA65-34BE8DE6D21C"),
					FilterType = SearchFilterType.Region,
					Name = SearchFilterType.Region.AsDisplayString(),
					Description = string.Empty,
				},
				new SelectionFilter(directionFilterOptions)
				{
					Id = new Guid("03C03DD0-D47B-4171-B2E1-033DCD37DF5A"),
					FilterType = SearchFilterType.Direction,
					Name = SearchFilterType.Direction.AsDisplayString(),
					Description = string.Empty,
					AllowMultipleValues = true,
				},
				new SelectionFilter(objectTypeFilterOptions)
				{
					Id = new Guid("AEE3DB7B-1FC9-40BF-9F76-67718DE7E9C1"),
					FilterType = SearchFilterType.ObjectType,
					Name = SearchFilterType.ObjectType.AsDisplayString(),
					Description = string.Empty,
					AllowMultipleValues = true
				},
				new SelectionFilter(colorFilterOptions)
				{
					Id = new Guid("4DB5E01A-D510-4188-BE23-68D71700485D"),
					FilterType = SearchFilterType.VehicleColor,
					Name = SearchFilterType.VehicleColor.AsDisplayString(),
					Description = string.Empty,
					AllowMultipleValues = true
				},
				new SectorFilter(0, 24, 0, 24, 1)
				{
					Id = new Guid("A73EFED9-87E4-4C51-B929-77B021805672"),
					FilterType = SearchFilterType.TimeOfDay,
					Name = SearchFilterType.TimeOfDay.AsDisplayString(),
					Description = string.Empty
				},
				new NumericFilter(1,0,300,1)
				{
					Id = new Guid("A574DC35-5254-4D14-90C6-D19FA3EC3086"),
					FilterType = SearchFilterType.MinTimeInScene,
					Name = SearchFilterType.MinTimeInScene.AsDisplayString(),
					Description = string.Empty
				},
				new NumericRangeFilter(5, 100, 0, 100, 1)
				{
					Id = new Guid("4F6962AE-35B6-4971-8C28-EC75F9C15FD5"),
					FilterType = SearchFilterType.SwayingObjects,
					Name = SearchFilterType.SwayingObjects.AsDisplayString(),
					Description = string.Empty,
				}
			};

			// If vehicle color feature is turned off, remove the color filter
			if (!FeatureFlags.VehicleColor)
			{
				// Removal happens before numbering so the prefixes stay contiguous. With the flag
				// on, the seven filters are numbered 1 to 7 and time of day is "5. ...". With it
				// off, six remain and time of day becomes "4. ...".
				filters.RemoveAll(f => f.FilterType == SearchFilterType.VehicleColor);
			}

			// add numbering in names, these start at index 1, e.g. "1. xx", "2. xx", "3. xx" etc.
			for (int i = 0; i < filters.Count(); i++)
			{
				// Overwrites Name in place with a one-based prefix. For example, the first
				// filter's display string "X" becomes "1. X". Code that matches filters by name
				// must therefore expect the prefix; matching by Id or FilterType avoids this.
				filters[i].Name = string.Format("{0}. {1}", i + 1, filters[i].Name);
			}

			// The order of the list is the order set in the initializer, minus any removed
			// entries.
			return filters;
		}
	}
}
