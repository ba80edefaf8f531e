/*
 * Enumerates Acap kinds used by event search, with Unknown as the zero default.
 */
namespace Telvonex.OptimizerCommon.Metadata.EventSearch.Acap
{
    public enum AcapType
    {
        Unknown,
        Alpv,
        FfGroup,
        FfGroupCammra,
        Vaxtor,
        VaxtorContainer,
        SpeedMonitor
    }
}
