/*
 * Ties CameraStatusProvider to the provider source base with a localized source name.
 */
using Telvonex.EventExplorer.Properties;

namespace Telvonex.EventExplorer.Dashboard.DataProviders.Vms;

internal class CameraStatusProviderSource: BaseDataProviderSource<CameraStatusProvider>
{
    public CameraStatusProviderSource(): base(Resources.DataProviderSourceCameraStatus){}
}
