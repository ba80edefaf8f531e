/*
 * Checks an Acap definition against the active filters, finds its filter definition for a filter
 * type, and gets a filter's string values for an Acap type.
 */
using Telvonex.OptimizerCommon.Metadata.EventSearch.Acap;
using Telvonex.SearchAgents.Filters;
using System.Collections.Generic;
using VideoOS.Platform.Search;

namespace Telvonex.SearchAgents.Metadata
{
	public interface IFilterService
	{
		bool IsAcapCompatible(AcapDefinition acap, List<CustomSearchFilter> activeFilters);
		IAcapFilterDefinition GetAcapFilterDefinition(AcapDefinition acap, SearchFilterType type);
		List<string> GetFilterStringValues(SearchCriteria searchCriteria, CustomSearchFilter filter, AcapType acap);
	}
}
