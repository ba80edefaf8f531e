/*
 * Single-value slider filter. The constructor fixes a default value and a slider range.
 * CreateValue returns a DoubleFilterValue already set to that default, and ResetValue puts the
 * default back. Every GetFilterConfiguration call returns the same configuration instance.
 */
using System;
using System.ComponentModel;
using VideoOS.Platform.Search.FilterConfigurations;
using VideoOS.Platform.Search.FilterValues;

namespace Telvonex.SearchAgents.Filters
{
    /// <summary>
    /// A search filter for searching 1d numeric values.
    /// </summary>
    internal class NumericFilter : CustomSearchFilter
    {
        private readonly double defaultValue;
        private readonly SliderFilterConfiguration sliderFilterConfiguration;

        /// <summary>
        /// Without arguments the slider runs from 0 to 100 in steps of 1. The default value is not
        /// checked against that range.
        /// </summary>
        public NumericFilter(
            double defaultValue,
            double minimum = 0,
            double maximum = 100,
            double stepSize = 1)
        {
            this.defaultValue = defaultValue;
            sliderFilterConfiguration = new SliderFilterConfiguration
            {
                Minimum = minimum,
                Maximum = maximum,
                StepSize = stepSize
            };
        }

        public override FilterValueBase CreateValue()
        {
            FilterValueBase value = new DoubleFilterValue();
            // Resetting right after creation means a new value starts at the default rather than
            // at the type's own initial value.
            ResetValue(value);
            return value;
        }

        [Localizable(false)]
        public override void ResetValue(FilterValueBase value)
        {
            // Any other value type is rejected with an ArgumentException instead of being left
            // unchanged.
            if (!(value is DoubleFilterValue filterValue))
            {
                throw new ArgumentException("Does not match expected type: " + typeof(DoubleFilterValue).Name,
                    nameof(value));
            }

            filterValue.Value = defaultValue;
        }

        public override FilterConfigurationBase GetFilterConfiguration()
        {
            return sliderFilterConfiguration;
        }
    }
}
