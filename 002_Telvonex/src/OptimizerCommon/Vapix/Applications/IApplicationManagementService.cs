/*
 * Fetches the list of ApplicationInfo entries asynchronously, with optional cancellation through
 * the token.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Telvonex.OptimizerCommon.Vapix.Applications
{
    internal interface IApplicationManagementService
    {
        Task<IEnumerable<ApplicationInfo>> ListAsync(CancellationToken ct = default(CancellationToken));
    }
}
