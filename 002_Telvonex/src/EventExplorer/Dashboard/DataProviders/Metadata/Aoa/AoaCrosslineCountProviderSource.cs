using Telvonex.EventExplorer.Properties;

namespace Telvonex.EventExplorer.Dashboard.DataProviders.Metadata.Aoa
{
    /// <summary>
    /// Handles instantiating the data provider for ACAP scenario event information (crossline counter).
    /// </summary>
    internal class AoaCrosslineCountProviderSource : BaseDataProviderSource<AoaCrosslineCountProvider>
    {
        /// <summary>
        /// Creates the crossline count provider; the name resource is shared with the occupancy
        /// source.
        /// </summary>
        public AoaCrosslineCountProviderSource() : base(Resources.DataProviderSourceAoaScenarioName, null)
        { }
    }
}
