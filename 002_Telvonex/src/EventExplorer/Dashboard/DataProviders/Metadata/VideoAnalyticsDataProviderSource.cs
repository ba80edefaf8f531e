/*
 * Registers the video analytics provider source under its localized name, with the video analytics
 * report provider as its only attached provider.
 */
using Telvonex.EventExplorer.Properties;
using System.Collections.Generic;

namespace Telvonex.EventExplorer.Dashboard.DataProviders.Metadata
{
    class VideoAnalyticsDataProviderSource : BaseDataProviderSource<VideoAnalyticsProvider>
    {
        public VideoAnalyticsDataProviderSource() : base(Resources.DataProviderSourceVideoAnalytics, new List<IAttachedDataProvider<VideoAnalyticsProvider>>() { new VideoAnalyticsReportProvider() })
        { }
    }
}
