/*
 * Range filter that keeps the value handling of NumericRangeFilter but hands out a
 * SectorFilterConfiguration, so the edit control differs while the defaults and the empty check
 * stay the same.
 */
using VideoOS.Platform.Search.FilterConfigurations;

namespace Telvonex.SearchAgents.Filters
{
    /// <summary>
    /// A search filter for searching 1d sectors, e.g. 10% to 95%.
    /// </summary>
    internal class SectorFilter : NumericRangeFilter
    {
        private readonly SectorFilterConfiguration filterConfiguration;

        public SectorFilter(
            double defaultLowValue,
            double defaultHighValue,
            double minimum = 0,
            double maximum = 100,
            double stepSize = 1)
            : base(defaultLowValue, defaultHighValue, minimum, maximum, stepSize)
        {
            // The base constructor also builds a range slider configuration from the same bounds.
            // This override makes sure only the sector configuration is returned.
            filterConfiguration = new SectorFilterConfiguration
            {
                Minimum = minimum,
                Maximum = maximum,
                StepSize = stepSize
            };
        }

        public override FilterConfigurationBase GetFilterConfiguration()
        {
            return filterConfiguration;
        }
    }
}
