/*
 * Checks a chart's CSV export data end to end. A dashboard holding the alarm-count chart is stored
 * and rebuilt by DashboardFactory, its provider is fetched over the sample hours, and the CSV
 * component is computed from it. WorkspaceSite.ForgetStore is called both before and after, around
 * the dashboard this test stores.
 */
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using Telvonex.EventExplorer.Dashboard.Data.Charts;
using Telvonex.EventExplorer.Dashboard.DataProviders;
using Telvonex.EventExplorer.Dashboard.Services;
using Telvonex.EventExplorer.Dashboard.Templates;
using Telvonex.EventExplorer.Dashboard.Templates.Collections;
using Xunit;
using Resources = Telvonex.EventExplorer.Properties.Resources;
using static Telvonex.Tests.Dashboard.Providers.ProviderRun;

namespace Telvonex.Tests.Dashboard.Workspace
{
    public class ChartExportTests
    {
        /// <summary>
        /// A chart's CSV export writes a header of its CSV component's display names and, per row
        /// of that component, the cells of its display columns (ChartViewModel.ExportToCsvAsync);
        /// the text is joined by DashboardExportService, whose WPF types do not load here.
        /// </summary>
        [Fact]
        public async Task AlarmCountChartExportsItsTableOfAlarms()
        {
            LoadSampleSite();
            WorkspaceSite.ForgetStore();
            var template = new TemplateLibrary().Templates.Single(t => t.Id == KnownChartTemplateIds.AlarmCountId);
            var dashboard = new DashboardDescription(name: "Alarms");
            var service = new DashboardCustomizationService();
            service.AddOrReplaceDashboard(dashboard);
            // Uses the template's second filter option.
            service.AddOrReplaceChart(dashboard.Id, new ChartDescription(templateId: template.Id, filterId: template.FilterOptions[1].Id));
            var chart = new DashboardFactory().GetStoredDashboards().Single(d => d.Id == dashboard.Id).Charts.Single();
            // Picks the provider instance registered with the factory under the chart's provider
            // id, so fetch and compute use the same instance the chart would.
            var provider = DataProviderFactory.Instance.Sources.SelectMany(s => s.DataProviders).OfType<BaseDataProviderControl>().Single(p => p.Id == chart.DataProviderId);
            var sources = new[] { Camera(FrontGate), Camera(ParkingEntrance), Camera(LoadingDock) };
            Assert.Null(await FetchAsync(provider, SampleHours, sources));

            // The component flagged for CSV export, which is the one the chart exports.
            var csv = chart.FilteredComponents.First(c => c.Component.Placement.HasFlag(ChartPlacement.CsvExport));
            var rows = new DataTransformationService(provider).GetTransformedData(csv, SampleHours, sources);

            var columns = csv.Component.DisplayColumns;
            Assert.Equal(new[] { Resources.DataProviderVmsAlarmColumnName, Resources.DashboardSummaryFunctionCount }, columns.Select(c => c.DisplayName));
            // Each row is joined with ";" over the display columns, giving one alarm, Dock door
            // left open, counted once.
            Assert.Equal(new[] { "Dock door left open;1" }, rows.Rows.Cast<DataRow>().Select(r => string.Join(";", columns.Select(c => r[c.Key]))));
            WorkspaceSite.ForgetStore();
        }
    }
}
