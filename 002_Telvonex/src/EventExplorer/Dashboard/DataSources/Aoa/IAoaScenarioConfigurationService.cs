/*
 * Declares an asynchronous, cancellable lookup of the AoaScenario entries for a camera data
 * source.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Telvonex.EventExplorer.Dashboard.DataSources.Aoa
{
    internal interface IAoaScenarioConfigurationService
    {
        Task<IEnumerable<AoaScenario>> GetScenarioDataSourcesAsync(IDataSource cameraDataSource, CancellationToken ct);
    }
}
