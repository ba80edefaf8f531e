using Telvonex.EventExplorer.Properties;

namespace Telvonex.EventExplorer.Dashboard.DataProviders.Metadata.Aoa
{
    /// <summary>
    /// Handles instantiating the data provider for ACAP event scenario count diff information.
    /// </summary>
    /// <remarks>
    /// This is used for event-based diff counters.
    /// </remarks>
    internal class AoaOccupancyCountProviderSource : BaseDataProviderSource<AoaOccupancyCountProvider>
    {
        /// <summary>
        /// Shares its display name resource with the crossline source, so the two may show the same
        /// name.
        /// </summary>
        public AoaOccupancyCountProviderSource() : base(Resources.DataProviderSourceAoaScenarioName, null)
        { }
    }
}
