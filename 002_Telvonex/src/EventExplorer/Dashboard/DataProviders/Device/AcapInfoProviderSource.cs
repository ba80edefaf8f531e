/*
 * Exposes AcapInfoProvider as a data provider source with a localized name.
 */
using Telvonex.EventExplorer.Properties;

namespace Telvonex.EventExplorer.Dashboard.DataProviders.Device
{
	internal class AcapInfoProviderSource : BaseDataProviderSource<AcapInfoProvider>
	{
        public AcapInfoProviderSource()
			: base(Resources.DataProviderSourceAcapInfo)
		{
		}
	}
}
