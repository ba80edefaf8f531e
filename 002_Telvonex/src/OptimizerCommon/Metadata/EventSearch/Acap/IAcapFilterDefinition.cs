/*
 * Pairs a metadata key with a value converter and maps a filter value to a string.
 */
namespace Telvonex.OptimizerCommon.Metadata.EventSearch.Acap
{
    public interface IAcapFilterDefinition
    {
        string MetadataKey { get; }
        IFilterValueConverter Converter { get; }

        string GetValue(string value);
    }
}
