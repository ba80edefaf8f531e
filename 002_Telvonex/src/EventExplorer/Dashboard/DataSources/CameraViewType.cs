/*
 * Enumerates two camera view kinds: an operator view and an all-cameras view.
 */
using VideoOS.Platform;

namespace Telvonex.EventExplorer.Dashboard.DataSources
{
    public enum CameraViewType
    {
        OperatorView,
        AllCamerasView
    }
}
