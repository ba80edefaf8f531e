/*
 * Ties VmsAlarmDataProvider to the provider source base with a localized source name.
 */
using Telvonex.EventExplorer.Properties;

namespace Telvonex.EventExplorer.Dashboard.DataProviders.Vms;

internal class VmsAlarmDataProviderSource: BaseDataProviderSource<VmsAlarmDataProvider>
{
    public VmsAlarmDataProviderSource(): base(Resources.DataProviderSourceVmsAlarm) { }
}
