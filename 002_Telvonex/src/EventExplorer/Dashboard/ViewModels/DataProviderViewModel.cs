/*
 * Tracks which data provider sources are active and combines their progress into one percentage.
 * RefreshDataProviders first unsubscribes the old sources. It then looks up each requested
 * provider id in DataProviderFactory, subscribes to NewData on every provider of each distinct
 * source, and gives all shared-resource controls a common id. Each NewData event recomputes
 * ProgressPercent. Dispose unsubscribes and also resets provider data.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Telvonex.EventExplorer.Dashboard.DataProviders;
using System;
using System.Collections.Concurrent;
using System.Linq;
using Telvonex.OptimizerCommon.Tracking;

namespace Telvonex.EventExplorer.Dashboard.ViewModels
{
    internal class DataProviderViewModel : ObservableObject, IDisposable
    {
        private double progressPercent;

        /// <summary>
        /// A stack, so enumeration runs in reverse order of registration.
        /// </summary>
        public ConcurrentStack<IDataProviderSource> ActiveDataProviderSources { get; } = new ConcurrentStack<IDataProviderSource>();

        public DataProviderViewModel() {}

        public double ProgressPercent
        {
            get => progressPercent;
            set => SetProperty(ref progressPercent, value);
        }

        public void RefreshDataProviders(System.Collections.Generic.IEnumerable<Guid>dataProviderIds)
        {
            // One fresh id per refresh, shared by every ISharedResourceDataProvider control in
            // this batch.
            string globalId = Guid.NewGuid().ToString();

            ClearActiveDataProviderSources();
            InitActiveDataProviderSources(dataProviderIds);
            InitDataProviderControls(globalId);
        }

        public IDataProviderSource FindDataProviderSource(Guid dataProviderId)
        {
            // Returns the first factory source that lists the id, or null when none does.
            return DataProviders.DataProviderFactory.Instance.Sources.FirstOrDefault(d => d.DataProviders.Any(p => p.Id.Equals(dataProviderId)));
        }

        public void Dispose()
        {
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                foreach (IDataProviderSource provider in ActiveDataProviderSources)
                {
                    provider.DataProviders.ToList().ForEach(d => { d.NewData -= DataProvider_NewData; });
                    // Unlike ClearActiveDataProviderSources, disposal also resets each provider's
                    // data.
                    provider.DataProviders.ToList().ForEach(d => { d.ResetData(); });
                }

                ActiveDataProviderSources.Clear();
            }
        }

        /// <summary>
        /// Unsubscribes from new data events of the active data providers and clears the stored active data provider sources.
        /// </summary>
        private void ClearActiveDataProviderSources()
        {
            ActiveDataProviderSources.SelectMany(s => s.DataProviders).ToList().ForEach(d => { d.NewData -= DataProvider_NewData; });
            ActiveDataProviderSources.Clear();
        }

        private void InitActiveDataProviderSources(System.Collections.Generic.IEnumerable<Guid> dataProviderIds)
        {
            foreach (Guid dataProviderId in dataProviderIds)
            {
                // Unknown ids are tracked as errors and skipped. Several ids can resolve to the
                // same source, which the Contains check subscribes and pushes only once.
                IDataProviderSource dataSource = FindDataProviderSource(dataProviderId);
                if (dataSource == null)
                {
                    Tracker.Instance.TrackError("Missing Data Provider", ex: null, $"ID:{dataProviderId}");
                }
                else if (!ActiveDataProviderSources.Contains(dataSource))
                {
                    dataSource.DataProviders.ToList().ForEach(d => { d.NewData += DataProvider_NewData; });
                    ActiveDataProviderSources.Push(dataSource);
                }
            }
        }

        private void InitDataProviderControls(string globalId)
        {
            foreach (DataProviders.IDataProviderControl s in ActiveDataProviderSources.Select(s => s.DataProviderControl).ToList())
            {
                if (s is DataProviders.ISharedResourceDataProvider sharedResourceDataProvider)
                {
                    sharedResourceDataProvider.InitSharedResources(globalId);
                }
            }
        }

        private void DataProvider_NewData(object sender, EventArgs e)
        {
            var dataProviderControls = ActiveDataProviderSources.Select(s => s.DataProviderControl).ToList();
            // Average of the controls' Progress, scaled to percent: values 0.5 and 1.0 give 75.
            // Average throws on an empty sequence, so with no sources the value is left unchanged.
            if (dataProviderControls.Any())
            {
                ProgressPercent = 100 * dataProviderControls.Average(s => s.Progress);
            }
        }
    }
}
