using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using VideoOS.Platform.Search.FilterConfigurations;
using VideoOS.Platform.Search.FilterValues;

namespace Telvonex.SearchAgents.Filters
{
    /// <summary>
    /// A search filter that allows to choose from existing options.
    /// </summary>
    public class SelectionFilter : CustomSearchFilter
    {
        public List<FilterOption> DefaultSelection { get; set; } = new List<FilterOption>();
        protected List<FilterOption> Options { get; private set; } = new List<FilterOption>();

        public SelectionFilter(List<FilterOption> options)
        {
            // Selections combine multiple values unless a subclass turns this off.
            AllowMultipleValues = true;
            Options = options;
        }

        /// <summary>
        /// Returns the selected options from the selection filter.
        /// </summary>
        /// <param name="selectedGuids">Selected option guids from the filter value.</param>
        /// <returns>Collection of found options.</returns>
        public virtual List<FilterOption> GetSelectedOptions(IReadOnlyCollection<Guid> selectedGuids)
        {
            // Keeps option order. Ids with no matching option are ignored, and an empty set gives
            // an empty list.
            return Options.Where(o => selectedGuids.Contains(o.Id)).ToList();
        }

        /// <summary>
        /// Creates new SelectionFilterValue FilterValueBase object.
        /// </summary>
        /// <returns>The new SelectionFilterValue.</returns>
        public override FilterValueBase CreateValue()
        {
            FilterValueBase value = new SelectionFilterValue();
            ResetValue(value);
            return value;
        }

        [Localizable(false)]
        public override void ResetValue(FilterValueBase value)
        {
            if (!(value is SelectionFilterValue setValue))
            {
                throw new ArgumentException("Does not match expected type: " + typeof(SelectionFilterValue).Name,
                    nameof(value));
            }

            // An empty DefaultSelection resets to nothing selected.
            setValue.SetSelectedIds(DefaultSelection.Select(s => s.Id));
        }

        /// <summary>
        /// Returns the configuration editor for this filter.
        /// </summary>
        /// <returns>The configuration editor.</returns>
        public override FilterConfigurationBase GetFilterConfiguration()
        {
            // Editor items are built from Options in their order, keyed by option Id.
            var listConfiguration = new ListSelectionFilterConfiguration();
            foreach (var option in Options)
            {
                listConfiguration.Items.Add(option.Id, option.Description);
            }
            return listConfiguration;
        }

        [Localizable(false)]
        public override string GetDisplayValue(FilterValueBase value)
        {
            if (!(value is SelectionFilterValue filterValue))
            {
                throw new ArgumentException("Does not match expected type: " + typeof(SelectionFilterValue).Name,
                    nameof(value));
            }

            var selectedValues = Options.Where(o => filterValue.SelectedIds.Contains(o.Id)).Select(v => v.Description);
            var res = string.Join(", ", selectedValues);
            // Joined descriptions under 40 characters are shown as is, for example "Red, Blue".
            // Longer text falls back to the base summary.
            if (res.Length < 40)
            {
                return res;
            }
            else
            {
                // In case the filter contains too many options the base GetDisplayValue() uses more user friendly display string
                return base.GetDisplayValue(value);
            }
        }
    }
}
