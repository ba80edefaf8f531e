/*
 * Describes an ACAP filter by its type and metadata key and passes values through unchanged.
 * Converter is never assigned, so it is null.
 */
using Telvonex.OptimizerCommon.Metadata.EventSearch.Acap;

namespace Telvonex.EventExplorer.LpTab
{
    public class SimpleAcapFilterDefinition : IAcapFilterDefinition
    {
        public SimpleAcapFilterDefinition(AcapFilterType acapFilterType, string metadataKey)
        {
            AcapFilterType = acapFilterType;
            MetadataKey = metadataKey;
        }

        public AcapFilterType AcapFilterType { get; }
        public string MetadataKey { get; }
        public IFilterValueConverter Converter { get; }
        /// <summary>
        /// Returns the input as is; for example, "ABC123" stays "ABC123".
        /// </summary>
        public string GetValue(string value)
        {
            return value;
        }
    }
}
