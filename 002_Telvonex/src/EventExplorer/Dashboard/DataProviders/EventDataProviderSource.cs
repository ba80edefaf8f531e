/*
 * Binds VehicleEventDataProvider to a data provider source whose name comes from resources,
 * passing null as the second base argument.
 */
using Telvonex.EventExplorer.Dashboard.DataProviders.Metadata;
using Telvonex.EventExplorer.Properties;

namespace Telvonex.EventExplorer.Dashboard.DataProviders
{
    internal class EventDataProviderSource : BaseDataProviderSource<VehicleEventDataProvider>
    {
        public EventDataProviderSource() : base(Resources.DataProviderSourceEvent, null)
        {
        }
    }
}
