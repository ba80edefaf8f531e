// Stand-in for the video management host's client SDK: only the members this plug-in calls.
using System;
using System.Linq;
using VideoOS.Platform.Search.FilterConfigurations;
using VideoOS.Platform.Search.FilterValues;

namespace VideoOS.Platform.Search
{
    /// <summary>
    /// One filter a search agent offers. The host makes its values with CreateValue and edits
    /// them with a control chosen by GetFilterConfiguration.
    /// </summary>
    public abstract class SearchFilter
    {
        public Guid Id { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        public bool MultipleValuesAllowed { get; set; }

        public abstract FilterValueBase CreateValue();

        public abstract void ResetValue(FilterValueBase value);

        public abstract FilterConfigurationBase GetFilterConfiguration();

        /// <summary>
        /// True for no text, no selected ids or no regions.
        /// </summary>
        public virtual bool IsEmptyValue(FilterValueBase value)
        {
            switch (value)
            {
                case StringFilterValue text:
                    return string.IsNullOrEmpty(text.Text);
                case SelectionFilterValue selection:
                    return selection.SelectedIds.Count == 0;
                case RegionSelectionFilterValue regions:
                    return regions.Selections.Count == 0;
                default:
                    return value == null;
            }
        }

        /// <summary>
        /// A short text for the value, e.g. "3 selected".
        /// </summary>
        public virtual string GetDisplayValue(FilterValueBase value)
        {
            switch (value)
            {
                case StringFilterValue text:
                    return text.Text ?? string.Empty;
                case DoubleFilterValue number:
                    return number.Value.ToString();
                case DoubleRangeFilterValue range:
                    return range.Low + " - " + range.High;
                case SelectionFilterValue selection:
                    return selection.SelectedIds.Count + " selected";
                case RegionSelectionFilterValue regions:
                    return regions.Selections.Count(s => s.Mask != null && s.Mask.Contains('1')) + " regions";
                default:
                    return string.Empty;
            }
        }
    }
}
