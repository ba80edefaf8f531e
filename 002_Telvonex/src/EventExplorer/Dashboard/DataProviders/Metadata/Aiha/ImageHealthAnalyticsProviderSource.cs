using Telvonex.EventExplorer.Properties;

namespace Telvonex.EventExplorer.Dashboard.DataProviders.Metadata.Aiha
{
    /// <summary>
    /// A data provider source that provides ImageHealthAnalytics information
    /// </summary>
    internal class ImageHealthAnalyticsProviderSource : BaseDataProviderSource<ImageHealthAnalyticsProvider>
    {
        /// <summary>
        /// Exposes the image health provider under its localized source name.
        /// </summary>
        public ImageHealthAnalyticsProviderSource() : base(Resources.DataProviderSourceImageHealthAnalytics)
        {
        }
    }
}
