/*
 * Contract for a cancellable video object search: OnObjectsFound reports found objects, and
 * StartAsync completes with a SearchReport.
 */
using System.Threading;
using System.Threading.Tasks;

namespace Telvonex.OptimizerCommon.Metadata.VideoObjectSearch
{
	internal interface IVideoObjectSource
	{
		event System.EventHandler<VideoObjectsFoundEventArgs> OnObjectsFound;
		Task<SearchReport> StartAsync(SearchParameters searchParameters, CancellationToken ct = default);
	}
}
