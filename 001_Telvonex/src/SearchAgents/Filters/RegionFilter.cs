/*
 * Region filter built on RegionSelectionFilterValue. Resetting clears all selections. A value
 * counts as empty when it has no selections or when every selection's mask consists only of '1'
 * characters. The configuration instance is created once and shared.
 */
using System;
using System.ComponentModel;
using System.Linq;
using VideoOS.Platform.Search.FilterConfigurations;
using VideoOS.Platform.Search.FilterValues;

namespace Telvonex.SearchAgents.Filters
{
    /// <summary>
    /// A search filter for band based region selection.
    /// </summary>
    internal class RegionFilter : CustomSearchFilter
    {
        private readonly RegionSelectionFilterConfiguration regionSelectionFilterConfiguration;

        public RegionFilter()
        {
            regionSelectionFilterConfiguration = new RegionSelectionFilterConfiguration();
        }

        public override FilterValueBase CreateValue()
        {
            FilterValueBase value = new RegionSelectionFilterValue();
            ResetValue(value);
            return value;
        }

        [Localizable(false)]
        public override void ResetValue(FilterValueBase value)
        {
            if (!(value is RegionSelectionFilterValue filterValue))
            {
                throw new ArgumentException("Does not match expected type: " + typeof(RegionSelectionFilterValue).Name,
                    nameof(value));
            }

            // After clearing there are no selections, which IsEmptyValue reports as empty.
            filterValue.Selections.Clear();
        }

        public override bool IsEmptyValue(FilterValueBase value)
        {
            if (!(value is RegionSelectionFilterValue filterValue))
            {
                return true;
            }
            
            // All returns true on an empty collection, so a value with no selections is empty. A
            // mask "111" counts as empty and a mask "101" does not, so only a partial mask is
            // treated as a real constraint.
            return filterValue.Selections.All(s => s.Mask.All(c => c == '1'));
        }

        public override FilterConfigurationBase GetFilterConfiguration()
        {
            return regionSelectionFilterConfiguration;
        }
    }
}
