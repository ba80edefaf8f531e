/*
 * Describes one filter of an ACAP definition as a filter type, the metadata key used to find the
 * value, and an optional converter applied when that value is shown.
 */
using Telvonex.OptimizerCommon.Metadata.EventSearch.Acap;
using Telvonex.SearchAgents.Filters;

namespace Telvonex.SearchAgents.Metadata
{
    public class ExtendedAcapFilterDefinition: IAcapFilterDefinition
    {
        public ExtendedAcapFilterDefinition(SearchFilterType filterType, string metadataKey, IFilterValueConverter converter = null)
        {
            FilterType = filterType;
            MetadataKey = metadataKey;
            Converter = converter;
        }

        public SearchFilterType FilterType { get; }

        public string MetadataKey { get; }

        public IFilterValueConverter Converter { get; }

        /// <inheritdoc/>
        public string GetValue(string value)
        {
            // Without a converter the raw metadata string is returned unchanged.
            if (Converter != null)
            {
                return Converter.GetValue(value);
            }
            else
            {
                return value;
            }
        }
    }
}
