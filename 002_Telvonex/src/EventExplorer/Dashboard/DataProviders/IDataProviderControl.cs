using System.Threading;
using System.Threading.Tasks;
using Telvonex.EventExplorer.Dashboard.DataSources;

namespace Telvonex.EventExplorer.Dashboard.DataProviders
{
    /// <summary>
    /// A control managing how and from what sources of data a data provider should retrieve information.
    /// </summary>
    internal interface IDataProviderControl
    {
        /// <summary>
        /// Gets a value indicating the progress of the current fetch operation.
        /// </summary>
        double Progress { get; }

        /// <summary>
        /// Start an asynchronous fetch operation.
        /// </summary>
        /// <param name="dataScope">The search scope where to retrieve data.</param>
        /// <param name="options">Specify different options for the fetch operation.</param>
        /// <param name="ct">Cancellation token</param>
        /// <returns>A task reflecting the promise of finishing the fetch operation.</returns>
        Task FetchAsync(IDataScope dataScope, DataProviderOptions options, CancellationToken ct);
    }
}
