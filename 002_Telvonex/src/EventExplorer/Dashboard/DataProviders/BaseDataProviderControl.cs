/*
 * Adds the fetch workflow on top of BaseDataProvider. FetchAsync resets Progress, checks whether
 * the scope can be served at all, and if so hands the work to the derived HandleFetchAsync. Unless
 * cancellation was requested, it then sets Progress to 1 and raises Complete. Failures are either
 * logged or reported to the tracker, and Complete carries the exception. Cancellation exceptions
 * are thrown out of FetchAsync without raising Complete.
 */
using Telvonex.OptimizerCommon.Tracking;
using Telvonex.EventExplorer.Dashboard.Data;
using Telvonex.EventExplorer.Dashboard.DataSources;
using Telvonex.LoggerRegistryConfig;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using VideoOS.Platform;

namespace Telvonex.EventExplorer.Dashboard.DataProviders
{
    internal abstract class BaseDataProviderControl : BaseDataProvider, IDataProviderControl
    {
        public BaseDataProviderControl(Guid id, string name, IList<ColumnDefinition> columnDefinitions)
            : base(id, name, columnDefinitions)
        {

        }

        public double Progress { get; protected set; }

        /// <summary>
        /// When CanDeliverData refuses the scope, no fetch runs but Complete is still raised with
        /// no error.
        /// </summary>
        public async Task FetchAsync(IDataScope dataScope, DataProviderOptions options, CancellationToken ct)
        {
            try
            {
                Progress = 0;

                if (CanDeliverData(dataScope))
                {
                    await HandleFetchAsync(dataScope, options, ct);
                }

                // On cancellation Complete is not raised and Progress stays where the fetch left
                // it.
                if (!ct.IsCancellationRequested)
                {
                    Progress = 1;
                    NotifyComplete();
                }
            }
            catch (Exception ex)
            {
                // OperationCanceledException is rethrown from inside this call and leaves
                // FetchAsync, skipping the lines below.
                LogOrTrackFetchException(ex, false);

                Progress = 1;
                NotifyComplete(ex);
            }
        }

        protected abstract Task HandleFetchAsync(IDataScope dataScope, DataProviderOptions options, CancellationToken ct);

        /// <summary>
        /// Known provider, connection and timeout failures, or any error when onlyLog is true, only
        /// go to the log; any other exception type goes to the tracker.
        /// </summary>
        private void LogOrTrackFetchException(Exception ex, bool onlyLog)
        {
            if (ex is OperationCanceledException) throw ex;

            if (onlyLog
                    || ex is DataProviderException
                    || ex is MIPException
                    || ex is System.ServiceModel.EndpointNotFoundException
                    || ex is System.ServiceModel.CommunicationException
                    || ex is System.ServiceModel.ServerTooBusyException
                    || ex is TimeoutException)
            {
                Log.Error($"Data provider '{Name}' failed to fetch data. {ex.Message}");
            }
            else
            {
                Tracker.Instance.TrackError("Dashboard Data Provider Fetch Failed", ex, $"Data provider: {Name}");
            }
        }

        /// <summary>
        /// Refuses an empty scope, offline Smart Client mode unless the provider declares
        /// OfflineMode, and, for providers without HistoricalData, any scope item whose time range
        /// does not include now.
        /// </summary>
        private bool CanDeliverData(IDataScope dataScope)
        {
            if (!dataScope.Items.Any())
            {
                return false;
            }

            if (EnvironmentManager.Instance.SmartClientInOfflineMode && !Capabilities.HasFlag(DataProviderCapabilities.OfflineMode))
            {
                return false;
            }

            if (!Capabilities.HasFlag(DataProviderCapabilities.HistoricalData)
                    && dataScope.Items.Any(i => !i.TimeInfo.IncludesNow))
            {
                return false;
            }

            return true;
        }
    }
}
