/*
 * Links custom search filters to ACAP filter definitions. It checks whether an ACAP supports every
 * active filter, finds the definition for a filter type, and turns a filter's current value into
 * the strings the ACAP search uses. Definitions are cast to ExtendedAcapFilterDefinition to read
 * their filter type.
 */
using Telvonex.OptimizerCommon.Metadata.EventSearch.Acap;
using Telvonex.SearchAgents.Filters;
using System.Collections.Generic;
using System.Linq;
using VideoOS.Platform.Search;
using VideoOS.Platform.Search.FilterValues;

namespace Telvonex.SearchAgents.Metadata
{
    public class FilterService : IFilterService
    {
        /// <summary>
        /// Every active filter must match some definition by FilterType. An empty list of active
        /// filters is compatible with any ACAP. Each definition is expected to be an
        /// ExtendedAcapFilterDefinition, because the as cast gives null otherwise.
        /// </summary>
        public bool IsAcapCompatible(AcapDefinition acap, List<CustomSearchFilter> activeFilters)
        {
            return activeFilters
                .All(f => acap.FilterDefinitions
                .Any(af => f.FilterType == (af as ExtendedAcapFilterDefinition).FilterType)
            );
        }
        public IAcapFilterDefinition GetAcapFilterDefinition(AcapDefinition acap, SearchFilterType type)
        {
            // First throws when no definition has the type, so call this only for types confirmed
            // by IsAcapCompatible.
            return acap.FilterDefinitions.First(f => (f as ExtendedAcapFilterDefinition).FilterType == type);
        }

        public List<string> GetFilterStringValues(SearchCriteria searchCriteria, CustomSearchFilter filter, AcapType acap)
        {
            // Only the first value of the filter is used, and a missing value becomes null.
            var filterValue = searchCriteria.GetFilterValues(filter)?.FirstOrDefault();
            if (filterValue is StringFilterValue stringValue)
            {
                // A text value always gives a single string, even when the text is empty.
                return new List<string> { stringValue.Text };
            }
            else if (filter is SelectionFilter selectionFilter)
            {
                // This direct cast throws if a selection filter holds some other kind of value. A
                // null value yields an empty list.
                var selectionValue = (SelectionFilterValue)filterValue;
                if (selectionValue == null)
                {
                    return new List<string>();
                }
                var selectedGuids = selectionValue.SelectedIds;
                // Each filter decides which options count. TwoChoicesFilter returns nothing unless
                // exactly one option is selected.
                var selectionOptions = selectionFilter.GetSelectedOptions(selectedGuids);
                return selectionOptions.Select(o => GetStringFromOption(o, acap)).ToList();
            }

            // All filters should have been handled. This point should never be reached.
            return new List<string>();
        }

        private string GetStringFromOption(FilterOption option, AcapType acap)
        {
            if (option is StringFilterOption singleStringOption)
            {
                return singleStringOption.Value;
            }
            if (option is MultiAcapFilterOption multiAcapOption)
            {
                // The dictionary indexer throws KeyNotFoundException when the option has no text
                // for this ACAP type.
                return multiAcapOption.Values[acap];
            }

            // All options must have been handled. This point should never be reached.
            return option.Description;
        }
    }
}
