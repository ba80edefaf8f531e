/*
 * Contract for a cancellable metadata search: StartAsync yields the searched ranges, and
 * OnMetadata carries metadata events.
 */
using System.Threading;
using System.Threading.Tasks;

namespace Telvonex.OptimizerCommon.Metadata.Source
{
	internal interface IMetadataReader
	{
		event System.EventHandler<MetadataEventArgs> OnMetadata;
		Task<SearchedRangeCollection> StartAsync(SearchParameters searchParameters, CancellationToken ct = default);
	}
}
