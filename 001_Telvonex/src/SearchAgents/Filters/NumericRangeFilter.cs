/*
 * Range slider filter. The constructor fixes the default low and high ends and the slider bounds.
 * CreateValue and ResetValue set a DoubleRangeFilterValue to those defaults. IsEmptyValue treats a
 * value as empty while it still equals the defaults, so an untouched range adds no constraint. The
 * configuration instance is shared across calls.
 */
using System;
using System.ComponentModel;
using VideoOS.Platform.Search.FilterConfigurations;
using VideoOS.Platform.Search.FilterValues;

namespace Telvonex.SearchAgents.Filters
{
    /// <summary>
    /// A search filter for searching 1d sectors, e.g. 10 to 20 or 20 to 55.
    /// </summary>
    internal class NumericRangeFilter : CustomSearchFilter
    {
        private readonly double defaultLowValue;
        private readonly RangeSliderFilterConfiguration rangeSliderFilterConfiguration;
        /// <summary>
        /// The constructor always assigns this field, so the initializer value of 100 is replaced
        /// on every construction.
        /// </summary>
        private readonly double defaultHighValue = 100;

        public NumericRangeFilter(
            double defaultLowValue,
            double defaultHighValue,
            double minimum = 0,
            double maximum = 100,
            double stepSize = 1)
        {
            this.defaultLowValue = defaultLowValue;
            this.defaultHighValue = defaultHighValue;
            rangeSliderFilterConfiguration = new RangeSliderFilterConfiguration
            {
                Minimum = minimum,
                Maximum = maximum,
                StepSize = stepSize
            };
        }

        public override FilterValueBase CreateValue()
        {
            var value = new DoubleRangeFilterValue();
            ResetValue(value);
            return value;
        }

        [Localizable(false)]
        public override void ResetValue(FilterValueBase value)
        {
            // A value of the wrong type throws here, whereas IsEmptyValue reports it as empty.
            if (!(value is DoubleRangeFilterValue filterValue))
            {
                throw new ArgumentException("Does not match expected type: " + typeof(DoubleRangeFilterValue).Name,
                    nameof(value));
            }

            filterValue.Low = defaultLowValue;
            filterValue.High = defaultHighValue;
        }

        /// <summary>
        /// The check uses exact double equality against the defaults. For example, with defaults 0
        /// and 100, Low 0 and High 100 is empty, but Low 10 and High 100 is not.
        /// </summary>
        public override bool IsEmptyValue(FilterValueBase value)
        {
            if (!(value is DoubleRangeFilterValue filterValue))
            {
                // A value that is not a range, including null, counts as empty instead of
                // throwing.
                return true;
            }
            else
            {
                return filterValue.Low == defaultLowValue && filterValue.High == defaultHighValue;
            }
        }

        public override FilterConfigurationBase GetFilterConfiguration()
        {
            return rangeSliderFilterConfiguration;
        }
    }
}
