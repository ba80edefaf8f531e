/*
 * Exposes SdCardHealthProvider through the generic provider-source base under a localized name,
 * passing null as the second argument.
 */
using Telvonex.EventExplorer.Dashboard.Data;

namespace Telvonex.EventExplorer.Dashboard.DataProviders.Device
{
    internal class SdCardHealthProviderSource : BaseDataProviderSource<SdCardHealthProvider>
    {
        public SdCardHealthProviderSource()
            : base(Properties.Resources.DataProviderSourceSdCardHealth, null)
        {

        }
    }
}
