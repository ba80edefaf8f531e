using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using VideoOS.Platform;
using Telvonex.OptimizerCommon.Util.Data;

namespace Telvonex.OptimizerCommon.Metadata.Source
{
    /// <summary>
    /// Abstract base class for metadata readers
    /// </summary>
    internal abstract class MetadataReader : IMetadataReader
    {

        /// <summary>
        /// Captures metadata for the specified <see cref="DeviceParameters"/>. Time ranges can overlap with existing results.
        /// This method blocks until the operation is complete.
        /// </summary>
        /// <param name="deviceParameters">Parameters for metadata search (device, search time range(s))</param>
        /// <param name="ascendingOrder">If <code>true</code>, metadata search will start at earliest time and progress forward in time</param>
        /// <param name="cookie">Object to pass to the event args when the <see cref="OnMetadata"/> event fires.
        /// <code>null</code> is a legal value.</param>
        /// <param name="ct">Use <see cref="CancellationTokenSource"/> to cancel the task after it has started </param>
        /// <returns>Time ranges of metadata content that was examined</returns>
        protected abstract Task<TimeRangeCollection> ReadDeviceMetadataAsync(DeviceParameters deviceParameters, bool ascendingOrder, object cookie, CancellationToken ct);


        /// <summary>
        /// Starts asynchronous read by examining each device separately.
        /// </summary>
        public virtual async Task<SearchedRangeCollection> StartAsync(SearchParameters searchParameters, CancellationToken ct = default)
        {

            // Create internal mapping between tasks (read operations) and their corresponding search parameters
            var taskMap = new Dictionary<DeviceParameters, Task<TimeRangeCollection>>();
            // Entries whose Device is null are skipped and have no entry in the result.
            foreach (var deviceParams in searchParameters.DeviceParameters)
            {
                if (deviceParams.Device != null)
                {
                    // All device reads start at once and run at the same time. A DeviceParameters
                    // seen twice makes Add throw.
                    taskMap.Add(deviceParams, ReadDeviceMetadataAsync(deviceParams, searchParameters.AscendingOrder, searchParameters.Cookie, ct));
                }
            }

            int completedCount = 0;
            foreach (var task in taskMap.Values)
            {
                _ = task.ContinueWith(t => OnProgress?.Invoke(this, new MetadataProgressEventArgs((double)Interlocked.Increment(ref completedCount) / taskMap.Count)),
                    TaskContinuationOptions.ExecuteSynchronously);
            }

            // If any read faults, this rethrows and no partial result is returned.
            await Task.WhenAll(taskMap.Values);

            var searchedRangeCollection = new SearchedRangeCollection();
            foreach (var pair in taskMap)
            {
                // The tasks are already finished, so this await only picks up each result. A
                // DeviceId appearing twice keeps the last result.
                searchedRangeCollection[pair.Key.DeviceId] = await pair.Value;
            }
            SearchedRanges = searchedRangeCollection;
            return searchedRangeCollection;
        }



        /// <summary>
        /// This event is fired for every metadata package that is received.
        /// </summary>
        public event EventHandler<MetadataEventArgs> OnMetadata;

        public event EventHandler<MetadataProgressEventArgs> OnProgress;

        public virtual SearchedRangeCollection SearchedRanges { get; private set; } = new SearchedRangeCollection();


        /// <summary>
        /// Use this method to send the metadata event to the consumer.
        /// </summary>
        protected void FireMetadataEvent(MetadataEventArgs args)
        {
            // Raised synchronously on whichever thread delivered the data, which is a pool thread
            // in playback.
            OnMetadata?.Invoke(this, args);
        }

    }
}
