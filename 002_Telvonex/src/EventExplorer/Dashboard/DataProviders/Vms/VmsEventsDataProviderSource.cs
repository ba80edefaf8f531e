/*
 * Exposes VmsEventsDataProvider as a data provider source with a localized name.
 */
using Telvonex.EventExplorer.Properties;

namespace Telvonex.EventExplorer.Dashboard.DataProviders.Vms
{
	internal class VmsEventsDataProviderSource : BaseDataProviderSource<VmsEventsDataProvider>
	{
        public VmsEventsDataProviderSource()
			: base(Resources.DataProviderSourceVmsEvents)
		{
		}
	}
}
