using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Telvonex.EventExplorer.Dashboard;
using Telvonex.EventExplorer.Dashboard.Data.Charts;
using Telvonex.EventExplorer.Dashboard.DataProviders;
using Telvonex.EventExplorer.Dashboard.DataSources;
using Telvonex.EventExplorer.Dashboard.DataSources.Camera;
using Telvonex.EventExplorer.Dashboard.Services;
using Telvonex.EventExplorer.Dashboard.Templates;
using Telvonex.OptimizerCommon.Util.Data;
using VideoOS.Platform;
using VideoOS.Platform.StandIn;

namespace Telvonex.Tests.Dashboard.Providers
{
    /// <summary>
    /// Runs a provider's fetch over a site and computes one of its templates, component by
    /// component, with the template's filter option, as the dashboard does.
    /// </summary>
    internal static class ProviderRun
    {
        public static readonly Guid FrontGate = new Guid("200b4d53-4a7a-4589-a900-38811a3e2c43");
        public static readonly Guid ParkingEntrance = new Guid("001e7c89-cbf5-4c3e-abe9-8b501530f8b2");
        public static readonly Guid LoadingDock = new Guid("8e48ed25-0108-47d9-b9ec-a8ef97ce7bac");

        /// <summary>
        /// The sample site's recording hours, 2026-01-05 08:00 to 11:00 UTC.
        /// </summary>
        public static TimeInfo SampleHours => new TimeInfo(new TimeRangeCollection(
            new DateTime(2026, 1, 5, 8, 0, 0, DateTimeKind.Utc), new DateTime(2026, 1, 5, 11, 0, 0, DateTimeKind.Utc)), false);

        /// <summary>
        /// The last hour up to now, for the providers that give current values only.
        /// </summary>
        public static TimeInfo LastHour => new TimeInfo(new TimeRangeCollection(DateTime.UtcNow.AddHours(-1), DateTime.UtcNow.AddMinutes(1)), true);

        /// <summary>
        /// Points the host stand-in at the sample site (stubs/site), with a fresh state folder.
        /// </summary>
        public static void LoadSampleSite()
        {
            var folder = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(folder, "stubs", "site", "site.json")))
            {
                folder = Path.GetDirectoryName(folder.TrimEnd(Path.DirectorySeparatorChar));
            }
            SiteFolder.Load(Path.Combine(folder, "stubs", "site"), Path.Combine(Path.GetTempPath(), "telvonex-test-" + Guid.NewGuid().ToString("N")));
        }

        public static IDataSource Camera(Guid id) => new CameraDataSource(Configuration.Instance.GetItem(id, Kind.Camera));

        /// <summary>
        /// The fetch's error, or null; the provider holds the rows.
        /// </summary>
        public static Task<Exception> FetchAsync(BaseDataProviderControl provider, TimeInfo timeInfo, params IDataSource[] sources) =>
            FetchAsync(provider, timeInfo, DataProviderOptions.None, CancellationToken.None, sources);

        public static async Task<Exception> FetchAsync(BaseDataProviderControl provider, TimeInfo timeInfo, DataProviderOptions options, CancellationToken ct, params IDataSource[] sources)
        {
            await CameraDataCache.Instance.InitAsync();
            (provider as ISharedResourceDataProvider)?.InitSharedResources(Guid.NewGuid().ToString());
            Exception error = null;
            EventHandler<CompleteEventArgs> complete = (s, e) => error = e.Exception;
            provider.Complete += complete;
            await provider.FetchAsync(new DataScope(sources.Select(s => new DataScopeItem(s, timeInfo))), options, ct);
            provider.Complete -= complete;
            return error;
        }

        /// <summary>
        /// Each component's rows for the provider's template at templateIndex (in library order),
        /// with the filter option at filterIndex.
        /// </summary>
        public static List<DataTable> Compute(IFilteredDataProvider provider, int templateIndex, TimeInfo timeInfo, IList<IDataSource> sources, int filterIndex = 0)
        {
            var template = new TemplateLibrary().Templates.Where(t => t.DataProviderId == provider.Id).ElementAt(templateIndex);
            var filters = template.FilterOptions.Count > 0 ? template.FilterOptions[filterIndex].Filters : new List<Telvonex.EventExplorer.Dashboard.Data.Filters.IFilter>();
            var service = new DataTransformationService(provider);
            return template.Components.Select(c => service.GetTransformedData(new FilteredChartComponent(c, filters), timeInfo, sources)).ToList();
        }

        /// <summary>
        /// The single value of a big-number component's table.
        /// </summary>
        public static double Number(DataTable table) => Convert.ToDouble(table.Rows.Cast<DataRow>().Single()[table.Columns.Count - 1]);

        /// <summary>
        /// A component's rows as (key column, last column) pairs, in row order.
        /// </summary>
        public static List<(string, double)> Pairs(DataTable table, string keyColumn) =>
            table.Rows.Cast<DataRow>().Select(r => (Convert.ToString(r[keyColumn], System.Globalization.CultureInfo.InvariantCulture), Convert.ToDouble(r[table.Columns.Count - 1]))).ToList();

        /// <summary>
        /// The provider's rows: each row's source name and the given column's text.
        /// </summary>
        public static List<(string, string)> Rows(BaseDataProvider provider, string column) =>
            provider.GetDataCopy().Rows.Cast<DataRow>().Select(r => (((IDataSource)r["source"]).Name, Convert.ToString(r[column], System.Globalization.CultureInfo.InvariantCulture))).ToList();
    }
}
