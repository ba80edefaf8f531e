using System;
using System.ComponentModel;
using VideoOS.Platform.Search.FilterConfigurations;
using VideoOS.Platform.Search.FilterValues;

namespace Telvonex.SearchAgents.Filters
{
    /// <summary>
    /// A free text filter for searching literal or part of textual values.
    /// </summary>
    public class TextSearchFilter : CustomSearchFilter
    {
        /// <summary>
        /// Reset puts this text back into the value; it is empty unless set.
        /// </summary>
        public string DefaultValue { get; set; } = string.Empty;

        /// <summary>
        /// Create new TextSearchFilter. No multiple allowed by default.
        /// </summary>
        public TextSearchFilter()
        {
            // Free text holds one value only.
            MultipleValuesAllowed = false;
        }

        /// <summary>
        /// Watermark text displayed as placeholder in search filter search field.
        /// </summary>
        public string Watermark { get; set; }

        /// <summary>
        /// Creates new FreeTextSearchFilter FilterValueBase object.
        /// </summary>
        /// <returns>The new StringFilterValue.</returns>
        public override FilterValueBase CreateValue()
        {
            FilterValueBase value = new StringFilterValue();
            ResetValue(value);
            return value;
        }

        [Localizable(false)]
        public override void ResetValue(FilterValueBase value)
        {
            // Only StringFilterValue is accepted. Any other value type throws ArgumentException.
            if (!(value is StringFilterValue))
            {
                throw new ArgumentException("Does not match expected type: " + typeof(StringFilterValue).Name,
                    nameof(value));
            }

            ((StringFilterValue) value).Text = DefaultValue;
        }

        /// <summary>
        /// Returns the configuration editor for this filter. Called from eg. SearchCriteria.GetEffectiveFilterConfiguration.
        /// </summary>
        /// <returns>The configuration editor.</returns>
        public override FilterConfigurationBase GetFilterConfiguration()
        {
            // A new configuration is made per call, picking up the current Watermark.
            return new TextBoxFilterConfiguration {Watermark = Watermark};
        }
    }
}
