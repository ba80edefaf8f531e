using System;
using System.Collections.Generic;
using Telvonex.OptimizerCommon.Metadata.EventSearch.Acap;
using Telvonex.SearchAgents.Filters;
using Telvonex.SearchAgents.Metadata;
using Telvonex.SearchAgents.Properties;
using System.Linq;
using System.Globalization;

namespace Telvonex.SearchAgents.SpeedSearch
{
	class ZoneSpeedSearchData
	{

		//Guid's here are globally unique identifiers that identify different categories of objects to search for (used with both search and filtering)
		private static readonly Guid ObjectTypeHumanId = new Guid("F047B786-59A2-4AB1-A889-173CFA31EFD5");
		private static readonly Guid ObjectTypeVehicleId = new Guid("897DEC35-3C68-4058-BF24-7D9CD6301403");

		//Unit converters that calculate the value in metric and imperial units, and define the string used for respective system (km/h or mph).
		private static readonly UnitConverter SpeedConverter = RegionInfo.CurrentRegion.IsMetric ? new UnitConverter("km/h", 3.6, 0.0) : new UnitConverter("mph", 2.23693629, 0.0);

		//options for object type filter
		private static readonly List<FilterOption> ObjectTypes = new List<FilterOption>()
		{
			new FilterOption(ObjectTypeVehicleId, Resources.FsFilterOptionVehicle),
		};

		/// <summary>
		/// The upper bound of the speed range filter is set per region: 105 in metric regions and
		/// 65 otherwise, matching the unit chosen above.
		/// </summary>
		private static readonly double RegionalSpeedFilterMax = RegionInfo.CurrentRegion.IsMetric ? 105 : 65;

		//SearchFilter objects here define what search filters should be available in the search category for this SearchAgentPlugin and the data type for each filter,
		//the same type of filter (ex: string/numeric/selection) can be instantiated with different parameters - for example the definition of a numeric filter defines the unit of the value
		//if you need more information, please take a look at the IDKit Search Developer Guide documentation.
		private static readonly List<CustomSearchFilter> FilterDefinitions = new List<CustomSearchFilter>
		{
			new NumericRangeFilter(0, RegionalSpeedFilterMax, 0, RegionalSpeedFilterMax, 1)
			{
				Id = new Guid("53BF370E-F75B-4BF6-A2DD-97F6C72DD2D6"),
				FilterType = SearchFilterType.ZoneMaxSpeed,
				Name = SearchFilterType.ZoneMaxSpeed.AsDisplayString(SpeedConverter.DisplayUnit),
				Description = string.Empty,
			},
			new SelectionFilter(ObjectTypes)
			{
				Id = new Guid("E34BA857-7E2D-409D-A81D-A1A75BD97E36"),
				FilterType = SearchFilterType.ObjectType,
				Name = SearchFilterType.ObjectType.AsDisplayString(),
				Description = string.Empty,
				AllowMultipleValues = true,
			},
			new TextSearchFilter
			{
				Id = new Guid("5BEA48CE-5FE8-43AE-9FC1-0AE9D0258001"),
				FilterType = SearchFilterType.SpeedZoneName,
				Name = SearchFilterType.SpeedZoneName.AsDisplayString(),
				Description = string.Empty,
			},
		};

		/// <summary>
		/// Built lazily on first access; the names of the shared filter objects are changed in
		/// place, so the numbering must run only once.
		/// </summary>
		private static List<CustomSearchFilter> numberedfilterList = null;
		public static IReadOnlyList<CustomSearchFilter> FilterList
		{
			get
			{
				if (numberedfilterList == null)
				{
					numberedfilterList = FilterDefinitions.ToList();
					// The prefix fixes the display order, for example "1. " for speed, "2. " for
					// object type and "3. " for zone name.
					for (int index = 0; index < numberedfilterList.Count(); index++)
					{
						numberedfilterList[index].Name = $"{index + 1}. {numberedfilterList[index].Name}";
					}
				}
				return numberedfilterList;
			}
		}
		//This AC-API is used when reading events and translating to its metadata elements. Definition is defined below in AcapDefinition, please see C-API documentation for
		//more details as needed.
		public static AcapDefinition AcapDefinition { get; } = new AcapDefinition(AcapType.SpeedMonitor, "tnsaxis:CameraApplicationPlatform/SpeedMonitor/TrackExitedZone", new List<IAcapFilterDefinition>
		{
			new ExtendedAcapFilterDefinition(SearchFilterType.ZoneMaxSpeed, "max_speed", SpeedConverter),
			new ExtendedAcapFilterDefinition(SearchFilterType.ObjectType, "classification"),
			new ExtendedAcapFilterDefinition(SearchFilterType.SpeedZoneName, "profile_id")
		});
	}
}
