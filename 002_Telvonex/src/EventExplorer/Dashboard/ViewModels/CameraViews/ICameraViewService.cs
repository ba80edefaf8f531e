using System.Collections.Generic;
using System.Threading.Tasks;
using VideoOS.Platform;

namespace Telvonex.EventExplorer.Dashboard.ViewModels.CameraViews
{
    /// <summary>
    /// Returns available camera views
    /// </summary>
    internal interface ICameraViewService
    {
        /// <summary>
        /// Gets all available camera views.
        /// </summary>
        /// <param name="refresh">Force refresh of values async; otherwise get values from memory.</param>
        /// <returns>List of available camera views.</returns>
        Task<List<CameraView>> GetAllViewsAsync(bool refresh = false);

        /// <summary>
        /// Gets specific camera view.
        /// </summary>
        /// <param name="window">A VideoOS item.</param>
        /// <param name="refresh">Force refresh of value async; otherwise get value from memory.</param>
        /// <returns>Specific camera view.</returns>
        Task<CameraView> GetViewAsync(Item window, bool refresh = false);
    }
}
