/*
 * Shared base for camera-view data providers. FetchAsync resets Progress and runs the subclass's
 * HandleFetchAsync only when CanDeliverData allows it, then sets Progress to 1 and calls
 * NotifyComplete. Failures go through LogOrTrackFetchException, which rethrows cancellations and
 * otherwise logs or tracks the error before completion is signalled with it.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Telvonex.EventExplorer.Dashboard.Data;
using Telvonex.EventExplorer.Dashboard.DataSources;
using Telvonex.LoggerRegistryConfig;
using VideoOS.Platform;

namespace Telvonex.EventExplorer.Dashboard.DataProviders
{
    internal interface ICameraViewDataProvider
    {
        CameraView View { get; set; }
    }
    internal abstract class BaseCameraViewDataProviderControl : BaseDataProvider, IDataProviderControl, ICameraViewDataProvider
    {
        /// <summary>
        /// Starts as a new CameraView instance rather than null, so it can be read before a view is
        /// assigned.
        /// </summary>
        public CameraView View { get; set; } = new CameraView();

        public BaseCameraViewDataProviderControl(Guid id, string name, IList<ColumnDefinition> columnDefinitions) : base(id, name, columnDefinitions)
        {
        }
        public double Progress { get; protected set; }
        public async Task FetchAsync(TimeInfo timeInfo, DataProviderOptions options, CancellationToken ct)
        {
            try
            {
                Progress = 0d;
                if (CanDeliverData(timeInfo))
                {
                    await HandleFetchAsync(timeInfo, options, ct);
                }
                // A cancelled fetch that ends without throwing leaves Progress at its current
                // value and sends no completion notice.
                if (!ct.IsCancellationRequested)
                {
                    Progress = 1d;
                    NotifyComplete();
                }
            }
            catch (Exception ex)
            {
                // Cancellations are rethrown from this call, so the completion steps below run
                // only for other exceptions, and a cancelled fetch propagates to the caller.
                LogOrTrackFetchException(ex);
                Progress = 1d;
                NotifyComplete(ex);
            }
        }
        protected abstract Task HandleFetchAsync(TimeInfo timeInfo, DataProviderOptions options, CancellationToken ct);

        protected DataSource CreateDataSource(Item deviceItem)
        {
            // Identity comes from the device's object id, so two items for the same device make
            // equal data sources.
            return new DataSource(deviceItem.Name, deviceItem.FQID.ObjectId.ToString(), deviceItem);
        }
        private void LogOrTrackFetchException(Exception ex, bool onlyLog = false)
        {
            if (ex is OperationCanceledException)
            {
                throw ex;
            }
            // Connectivity, timeout, platform and provider errors are only logged, and any other
            // exception is reported to the tracker.
            if (onlyLog ||
                (ex is DataProviderException ||
                ex is MIPException ||
                ex is System.ServiceModel.EndpointNotFoundException ||
                ex is System.ServiceModel.CommunicationException ||
                ex is System.ServiceModel.ServerTooBusyException ||
                ex is TimeoutException))
            {
                Log.Error($"Data provider '{Name}' failed to fetch data. {ex.Message}");
            }
            else
            {
                Tracker.Instance.TrackError("Dashboard Data Provider Fetch Failed", ex, $"Data provider: {Name}");
            }
        }
        private bool CanDeliverData(TimeInfo timeInfo)
        {
            // If the client is in offline mode, we only want to fetch data for
            // providers with the offline mode flag set.
            if (EnvironmentManager.Instance.SmartClientInOfflineMode 
                && !Capabilities.HasFlag(DataProviderCapabilities.OfflineMode))
            {
                return false;
            }

            // Skip providers that don't support historical data when the
            // time range doesn't include now.
            if (!Capabilities.HasFlag(DataProviderCapabilities.HistoricalData)
                && !timeInfo.IncludesNow)
            {
                return false;
            }
            return true;
        }
    }
}
