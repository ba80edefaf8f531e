using Telvonex.EventExplorer.Properties;

namespace Telvonex.EventExplorer.Dashboard.DataProviders.Metadata.Sensor
{
    /// <summary>
    /// Handles instantiating the data provider for air-quality monitoring information.
    /// </summary>
    internal class AirQualityDataProviderSource : BaseDataProviderSource<AirQualityDataProvider>
    {
        /// <summary>
        /// No further configuration is passed; the base class creates the provider.
        /// </summary>
        public AirQualityDataProviderSource() : base(Resources.DataProviderSourceAirQuality, null)
        {
        }
    }
}
