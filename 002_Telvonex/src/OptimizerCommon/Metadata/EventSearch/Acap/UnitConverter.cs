/*
 * Converts raw filter values to a display unit by multiplying by a factor, and converts display
 * values back by dividing by it.
 */
using System.ComponentModel;
using System.Globalization;

namespace Telvonex.OptimizerCommon.Metadata.EventSearch.Acap
{
    [Localizable(false)]
    public class UnitConverter : IFilterValueConverter
    {
        private double conversionFactor;
        private double decimals;

        public UnitConverter(string displayUnit, double conversionFactor, double decimals = 0d)
        {
            DisplayUnit = displayUnit;
            this.conversionFactor = conversionFactor;
            this.decimals = decimals;
        }

        public string DisplayUnit { get; }

        public string GetValue(string value)
        {
            // Parsing uses the invariant culture, so "1.5" reads the same on any machine; text
            // that does not parse is returned unchanged.
            if (double.TryParse(value, NumberStyles.Any,
                                CultureInfo.InvariantCulture, out var realValue))
                return (realValue * conversionFactor).ToString($"F{decimals}");

            return value;
        }

        public double ConvertFromDisplayValue(double displayValue)
        {
            return displayValue / conversionFactor;
        }
    }
}
