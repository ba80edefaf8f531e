using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Telvonex.OptimizerCommon.Network;

namespace Telvonex.EventExplorer.Dashboard.DataSources.Aoa.Api
{
    /// <summary>
    /// Include methods for calling api methods aod/aoa/aoi.
    /// </summary>
    internal interface IApiService
    {
        /// <summary>
        /// Get active scenarios for a device asynchronously.
        /// </summary>
        /// <param name="driver">A SOAP driver.</param>
        /// <param name="ct">Cancellation token</param>
        /// <returns>A list of scenarios for a device.</returns>
        Task<IList<AoaScenario>> RequestScenariosAsync(IDeviceDriver driver, CancellationToken ct);
    }
}
