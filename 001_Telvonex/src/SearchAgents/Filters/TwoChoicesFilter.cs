using System;
using System.Collections.Generic;
using System.Linq;
using VideoOS.Platform.Search.FilterConfigurations;

namespace Telvonex.SearchAgents.Filters
{
    /// <summary>
    /// Search filter with two choices. Only allows one choice since custom filter acap logic is not capable of doing boolean logic between filters.
    /// </summary>
    public class TwoChoicesFilter : SelectionFilter
    {
        public TwoChoicesFilter(FilterOption optionA, FilterOption optionB) : base(new List<FilterOption> { optionA, optionB })
        {
            // Only one choice at a time, because acap filter logic cannot combine the two with
            // boolean logic.
            AllowMultipleValues = false;
        }

        /// <inheritdoc/>
        public override List<FilterOption> GetSelectedOptions(IReadOnlyCollection<Guid> selectedGuids)
        {
            // Both choices or none selected give no options, so the filter adds no query string.
            if (selectedGuids.Count == 1)
            {
                return Options.Where(o => o.Id == selectedGuids.First()).ToList();
            }
            else
            {
                return new List<FilterOption>();
            }
        }

        /// <summary>
        /// Returns the configuration editor for this filter.
        /// </summary>
        /// <returns>The configuration editor.</returns>
        public override FilterConfigurationBase GetFilterConfiguration()
        {
            // Lists both options for the editor, keyed by Id.
            var listConfiguration = new ListSelectionFilterConfiguration();
            foreach (var option in Options)
            {
                listConfiguration.Items.Add(option.Id, option.Description);
            }

            return listConfiguration;
        }
    }
}
