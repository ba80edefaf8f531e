/*
 * Contract for asynchronously loading camera views, either all of them or one for a given window
 * item, with an optional refresh.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using VideoOS.Platform;

namespace Telvonex.EventExplorer.Dashboard.DataSources
{
    internal interface ICameraViewService
    {
        Task<List<CameraView>> GetAllViewsAsync(bool refresh = false);
        Task<CameraView> GetViewAsync(Item window, bool refresh = false);
    }
}
