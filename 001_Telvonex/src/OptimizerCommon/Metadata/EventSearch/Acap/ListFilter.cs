/*
 * Converters turn raw filter values into display text, by unit conversion, by a lookup table or by
 * sentence case.
 */
using System.Collections.Generic;
using System.Globalization;

namespace Telvonex.OptimizerCommon.Metadata.EventSearch.Acap
{
    public class UnitConverter : IFilterValueConverter
    {
        /// <summary>
        /// The raw value is multiplied by this factor to give the display value, and a display
        /// value is divided by it to get the raw value back.
        /// </summary>
        private double conversionFactor;
        private double decimals;

        public UnitConverter(string displayUnit, double conversionFactor, double decimals = 0d)
        {
            this.DisplayUnit = displayUnit;
            this.conversionFactor = conversionFactor;
            this.decimals = decimals;
        }

        public string DisplayUnit { get; }

        public string GetValue(string value)
        {
            // The value is parsed with the invariant culture, and text that does not parse is
            // returned unchanged. For example, "10" with factor 3.6 and decimals 1 gives the
            // format F1 and the result "36.0".
            if (double.TryParse(value, NumberStyles.Any, CultureInfo.InvariantCulture, out var doubleValue))
            {
                return (doubleValue * conversionFactor).ToString(string.Format("F{0}", decimals));
            }

            return value;
        }

        /// <summary>
        /// Reverses GetValue without rounding: 36 with factor 3.6 gives back 10.
        /// </summary>
        public double ConvertFromDisplayValue(double displayValue)
        {
            return displayValue / conversionFactor;
        }
    }

    public class ListFilterValueConverter : IFilterValueConverter
    {
        private Dictionary<string, string> valueList;

        public ListFilterValueConverter(Dictionary<string, string> valueList)
        {
            this.valueList = valueList;
        }

        /// <summary>
        /// A value missing from the table gives an empty string, not the raw value.
        /// </summary>
        public string GetValue(string value)
        {
            if (valueList.ContainsKey(value))
            {
                return valueList[value];
            }

            return string.Empty;
        }
    }

    public class SentenceCaseFilterValueConverter : IFilterValueConverter
    {
        public string GetValue(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return string.Empty;
            }

            // The first character becomes upper case and the rest lower case, so "hELLO" gives
            // "Hello" and "a" gives "A".
            return value.Substring(0, 1).ToUpper() + value.Substring(1, value.Length - 1).ToLower();
        }
    }
}
