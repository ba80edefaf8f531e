/*
 * Lets several dashboard views that share an id run one combined metadata search instead of one
 * each, with separate pools for live and playback readers. Each GetReader call counts a
 * connection, and within a round every connection calls StartAsync once while the search
 * parameters are merged under a static lock. The call that completes the count runs the single
 * underlying read with the merged parameters and its own token. Earlier callers wait on a
 * semaphore and get the same result or exception. A round ends when the completed count matches
 * the started count, and the next StartAsync resets the state.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using Telvonex.OptimizerCommon.Metadata;
using Telvonex.OptimizerCommon.Metadata.Source;
using Telvonex.OptimizerCommon.Util.Data;

namespace Telvonex.EventExplorer.Dashboard.DataProviders
{
	internal class SharedMetadataReader : IMetadataReader, IDisposable
	{
		/// <summary>
		/// A single lock shared by every instance guards GetReader and the round bookkeeping in
		/// StartAsync, for all ids.
		/// </summary>
		private static readonly object ConnectionLock = new object();

		private static readonly ConcurrentDictionary<string, SharedMetadataReader> SharedPlaybackReaders = new ConcurrentDictionary<string, SharedMetadataReader>();
		private static readonly ConcurrentDictionary<string, SharedMetadataReader> SharedLiveReaders = new ConcurrentDictionary<string, SharedMetadataReader>();

		private IMetadataReader internalMetadataReader = null;
		/// <summary>
		/// Incremented on every GetReader call for this id and mode and never decreased, it is the
		/// divisor that decides when a round has all its calls.
		/// </summary>
		private int connectionCount = 0;
		private int startedRequestCount = 0;
		private int completedRequestCount = 0;
		/// <summary>
		/// It is recreated at each reset with count 0 and max 1; the read releases it once and each
		/// waiter passes the release on.
		/// </summary>
		private SemaphoreSlim semaphore;
		private string shareId;
		private SearchParameters sharedSearchParameters;
		private SearchedRangeCollection lastResult;
		/// <summary>
		/// Holds the token of a round's first caller, checked only to choose the error message for
		/// a call that arrives after the round has started.
		/// </summary>
		private CancellationToken lastCancellationToken;
		private Exception lastException;

		public SharedMetadataReader(string shareId, bool live)
		{
			this.shareId = shareId;
			internalMetadataReader = live ? (IMetadataReader)new MetadataLiveReader() : new MetadataPlaybackReader();
		}
		/// <summary>
		/// Subscriptions go straight to the underlying reader, so handlers added by any view see
		/// the events of the single combined read.
		/// </summary>
		public event EventHandler<MetadataEventArgs> OnMetadata
		{
			add { internalMetadataReader.OnMetadata += value; }
			remove { internalMetadataReader.OnMetadata -= value; }
		}
		public event EventHandler<MetadataProgressEventArgs> OnProgress
		{
			add { internalMetadataReader.OnProgress += value; }
			remove { internalMetadataReader.OnProgress -= value; }
		}

		public SearchedRangeCollection SearchedRanges
		{
			get { return internalMetadataReader.SearchedRanges; }
		}

		public static IMetadataReader GetPlaybackReader(string shareId)
		{
			return GetReader(shareId, false);
		}
		public static IMetadataReader GetLiveReader(string shareId)
		{
			return GetReader(shareId, true);
		}

		public async Task<SearchedRangeCollection> StartAsync(SearchParameters searchParameters, CancellationToken ct = default(CancellationToken))
		{
			bool callInternalStart;

			lock (ConnectionLock)
			{
				// Completed equals started at creation and after every caller of a round has
				// finished, so the first call of a new round resets the state.
				if (IsCompleted())
				{
					Reset(ct);
				}
				else if (IsStarted())
				{
					// All connections have already called and the round is still running, so this
					// call has no place in it.
					if (lastCancellationToken.IsCancellationRequested)
						throw new InvalidOperationException("All previous and canceled calls must first be awaited. (ID:" + shareId + ")");
					throw new InvalidOperationException("Too many calls. Already started. (ID:" + shareId + ")");
				}

				MergeSearchParameters(searchParameters);

				AddStartCount();

				// This is true only for the call that brings the start count to a multiple of the
				// connection count, for example the second of two connections.
				callInternalStart = IsStarted();
			}

			if (callInternalStart)
			{
				// sharedSearchParameters is read outside the lock; it can no longer change,
				// because any further StartAsync throws until the round completes.
				return await StartReadAsync(sharedSearchParameters, ct);
			}
			else
			{
				return await WaitForFinalReadRequestToCompleteAsync(ct);
			}
		}

		#region Private Methods

		private static IMetadataReader GetReader(string shareId, bool live)
		{
			lock (ConnectionLock)
			{
				ConcurrentDictionary<string, SharedMetadataReader> dict = live ? SharedLiveReaders : SharedPlaybackReaders;

				// A reader can be created or joined only between rounds or before its round has
				// all its calls, since joining a running round would change the divisor in
				// IsStarted.
				if (!dict.TryGetValue(shareId, out SharedMetadataReader sharedMetadataReader))
				{
					sharedMetadataReader = new SharedMetadataReader(shareId, live);
					dict.TryAdd(shareId, sharedMetadataReader);
				}
				else if (sharedMetadataReader.IsStarted() && !sharedMetadataReader.IsCompleted())
				{
					throw new InvalidOperationException("Shared reader already started. (ID:" + shareId + ")");
				}

				// Every caller counts as a connection, including one that receives an existing
				// reader.
				sharedMetadataReader.AddConnectionCount();
				return sharedMetadataReader;
			}
		}
		private void Reset(CancellationToken ct)
		{
			semaphore?.Dispose();
			// Starting at zero makes waiters block until the read releases it.
			semaphore = new SemaphoreSlim(0, 1);
			sharedSearchParameters = null;
			lastResult = null;
			lastException = null;
			lastCancellationToken = ct;
			// Each round counts from zero, so a view that joined between rounds is part of the
			// modulo in IsStarted.
			startedRequestCount = 0;
			completedRequestCount = 0;
		}

		private void MergeSearchParameters(SearchParameters newSearchParameters)
		{
			// A cookie cannot be merged across callers, so any non-null cookie is refused.
			if (newSearchParameters.Cookie != null)
			{
				throw new NotSupportedException("Cookie is not supported and must be set to null.");
			}

			if (sharedSearchParameters == null)
			{
				sharedSearchParameters = newSearchParameters;
			}
			else if (!sharedSearchParameters.Equals(newSearchParameters))
			{
				if (newSearchParameters.AscendingOrder != sharedSearchParameters.AscendingOrder)
				{
					throw new InvalidOperationException("Search parameters must use same AscendingOrder setting. (ID:" + shareId + ")");
				}

				// Device parameters from both sets are grouped by device id, and a device named by
				// several callers gets one entry covering all their time ranges.
				var mergedDeviceParameters = sharedSearchParameters.DeviceParameters.Concat(newSearchParameters.DeviceParameters)
					.GroupBy(p => p.DeviceId)
					.Select(g => g.Count() > 1 ? MergeDeviceParameters(g.AsEnumerable()) : g.First());

				sharedSearchParameters = new SearchParameters(mergedDeviceParameters.ToList(), sharedSearchParameters.AscendingOrder, sharedSearchParameters.Cookie);
			}
		}

		private DeviceParameters MergeDeviceParameters(System.Collections.Generic.IEnumerable<DeviceParameters> deviceParameters)
		{
			TimeRangeCollection mergedTimeRanges = new TimeRangeCollection();

			foreach (var p in deviceParameters)
			{
				mergedTimeRanges += p.TimeRanges;
			}
			// The first entry's device is kept, since the whole group shares one DeviceId.
			return new DeviceParameters(deviceParameters.First().Device, mergedTimeRanges);
		}

		private async Task<SearchedRangeCollection> StartReadAsync(SearchParameters searchParameters, CancellationToken ct)
		{
			try
			{
				// The result is stored before the finally block releases the semaphore, so waiters
				// woken by that release can read it.
				return lastResult = await internalMetadataReader.StartAsync(searchParameters, ct);
			}
			catch (Exception e)
			{
				lastException = e;
				throw;
			}
			finally
			{
				semaphore.Release();
				AddCompletedCount();
			}
		}

		private async Task<SearchedRangeCollection> WaitForFinalReadRequestToCompleteAsync(CancellationToken ct)
		{
			try
			{
				// Waits in 10-second slices; after a timeout, a round that still lacks calls
				// fails, while a round whose read has started keeps waiting.
				while (!await semaphore.WaitAsync(TimeSpan.FromSeconds(10), ct))
				{
					if (!IsStarted())
					{
						// Safety. If too few client connections access this shared reader then it will wait forever.
						throw new TimeoutException("Timeout while waiting for search to start. Too few calls? (ID:" + shareId + ")");
					}
				}

				// Release since this was the second request and is now completed.
				semaphore.Release();

				// The round's result and exception are read before the count below lets the next
				// round reset them.
				if (lastException != null)
					throw lastException;  // It will only throw if no timeout occured.
				return lastResult;
			}
			finally
			{
				// Counted even on failure or cancellation, so the round can still reach
				// completion.
				AddCompletedCount();
			}
		}


		private void AddConnectionCount()
		{
			Interlocked.Increment(ref connectionCount);
		}

		private void AddStartCount()
		{
			Interlocked.Increment(ref startedRequestCount);
		}

		private void AddCompletedCount()
		{
			Interlocked.Increment(ref completedRequestCount);
		}

		private bool IsStarted()
		{
			// Started means every connection has called in this round. With 2 connections, start
			// count 2 counts as started, while 1 does not.
			return startedRequestCount > 0 && startedRequestCount % connectionCount == 0;
		}

		/// <summary>
		/// Equal counts mean no round is running, which also holds before the first call, when both
		/// are 0.
		/// </summary>
		private bool IsCompleted()
		{
			return completedRequestCount == startedRequestCount;
		}

		#endregion

		#region IDisposable Support

		private bool disposedValue = false;

		/// <summary>
		/// Only the semaphore is disposed; the static dictionaries keep their entry for this id.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if (!disposedValue)
			{
				if (disposing)
				{
					semaphore?.Dispose();
				}

				disposedValue = true;
			}
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		#endregion
	}
}
