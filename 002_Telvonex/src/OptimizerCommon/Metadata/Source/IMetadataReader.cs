using System;
using System.Threading;
using System.Threading.Tasks;

namespace Telvonex.OptimizerCommon.Metadata.Source
{
    /// <summary>
    /// Reads metadata and raises OnMetadata for each entry found.
    /// </summary>
    internal interface IMetadataReader
    {
        event EventHandler<MetadataEventArgs> OnMetadata;

        /// <summary>
        /// Raised as the devices of a read complete, with the share done.
        /// </summary>
        event EventHandler<MetadataProgressEventArgs> OnProgress;

        /// <summary>
        /// The time ranges the last completed read searched.
        /// </summary>
        SearchedRangeCollection SearchedRanges { get; }

        /// <summary>
        /// Completes with the time ranges actually searched, which may be fewer than requested if
        /// cancelled.
        /// </summary>
        Task<SearchedRangeCollection> StartAsync(SearchParameters searchParameters, CancellationToken ct = default(CancellationToken));
    }
}
