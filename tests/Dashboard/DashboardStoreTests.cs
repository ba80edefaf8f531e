/*
 * Checks the dashboard store from first use to rebuilt charts. A class fixture prepares the site
 * once. One test then reads the defaults a fresh repository hands out, one saves and reloads a
 * collection through MilestoneItemStoreService, and one stores a dashboard whose chart names no
 * known template and rebuilds it through DashboardFactory. The tests share the store and
 * repository singletons across the class, so the later tests work with their own new dashboards
 * and ids rather than expecting an empty store.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Telvonex.EventExplorer.Dashboard;
using Telvonex.EventExplorer.Dashboard.Data.Charts;
using Telvonex.EventExplorer.Dashboard.DataSources;
using Telvonex.EventExplorer.Dashboard.Services;
using Telvonex.EventExplorer.Dashboard.Templates;
using Telvonex.OptimizerCommon.Persistence;
using Telvonex.OptimizerCommon.Util.Data;
using Xunit;

namespace Telvonex.Tests.Dashboard
{
    /// <summary>
    /// A new site for the whole class: the dashboard store is one per process and gives a user
    /// the defaults on its first use.
    /// </summary>
    public class DashboardSite
    {
        /// <summary>
        /// xUnit builds this fixture once and shares it across the class. The constructor runs only
        /// for its side effects: it creates the TestSite first, then calls
        /// WorkspaceSite.ForgetStore, and the TestSite instance itself is not kept.
        /// </summary>
        public DashboardSite()
        {
            new TestSite();
            Workspace.WorkspaceSite.ForgetStore();
        }
    }

    public class DashboardStoreTests : IClassFixture<DashboardSite>
    {
        [Fact]
        public void FreshSiteGetsTheDefaultDashboardsFromTheStore()
        {
            // The repository singleton is initialised with an empty Guid list before the
            // assertions below read Instance.
            DashboardRepository.Init(new List<Guid>());

            var mine = DashboardRepository.Instance.GetMyDashboards();

            // Exactly one of the user's dashboards must be an operator view. Its chart count is
            // compared with the first entry of GetDefaultDashboards, so the check relies on the
            // operator view being at index 0.
            var operatorView = Assert.Single(mine, d => d.Type == DashboardType.OperatorView);
            Assert.Equal(new DefaultDashboards().GetDefaultDashboards()[0].Charts.Count, operatorView.Charts.Count);
            // Loading the store after this first use must show the current owner identity among
            // OwnerIdentities.
            Assert.Contains(DashboardDescription.CurrentOwnerIdentity, DashboardStore.Instance.Load().OwnerIdentities);
        }

        [Fact]
        public void StoreRoundTripsDashboards()
        {
            // A fresh Guid gives this test's store item its own id, so the round trip cannot read
            // data stored by another test.
            var id = Guid.NewGuid();
            var from = new DateTime(2026, 1, 5, 8, 0, 0, DateTimeKind.Utc);
            var chart = new ChartDescription(templateId: Guid.NewGuid(), filterId: Guid.NewGuid(), customTitle: "Title",
                size: new ChartSizeDescription(ChartSizeKind.L),
                timeRanges: new TimeRangeDescriptionCollection(new TimeRangeDescription(new TimeRange(from, from.AddHours(1)))),
                dataSourceCollection: new DataSourceCollection { DataSources = new List<DataSourceDescription> { new DataSourceDescription(new DataSource(DataSourceTypeIds.Camera, "a", "Camera A")) } });
            var saved = new DashboardDescriptionCollection();
            saved.Dashboards.Add(new DashboardDescription(name: "Mine", charts: new List<ChartDescription> { chart }, sharedWith: new List<string> { DashboardDescription.Everyone }));
            saved.OwnerIdentities.Add("owner");

            // Saving and loading go through two separate service instances, so the loaded
            // collection has to come back through the store rather than from the saving instance.
            new MilestoneItemStoreService<DashboardDescriptionCollection>(id, true).Save(saved);
            var loaded = new MilestoneItemStoreService<DashboardDescriptionCollection>(id, true).Load();

            var dashboard = Assert.Single(loaded.Dashboards);
            var loadedChart = Assert.Single(dashboard.Charts);
            // Name, id and sharing are compared as one tuple, and SharedWith must come back
            // holding only Everyone.
            Assert.Equal(("Mine", saved.Dashboards[0].Id, DashboardDescription.Everyone), (dashboard.Name, dashboard.Id, dashboard.SharedWith.Single()));
            Assert.Equal((chart.Id, chart.TemplateId, chart.FilterTemplateId, "Title", ChartSizeKind.L),
                (loadedChart.Id, loadedChart.TemplateId, loadedChart.FilterTemplateId, loadedChart.Title, loadedChart.Size.Kind));
            // Only the range end is checked: 08:00 plus one hour gives 09:00 UTC. It is cast to
            // DateTime? so that both sides of Assert.Equal have the nullable type of AbsoluteTo.
            Assert.Equal((DateTime?)from.AddHours(1), loadedChart.TimeRanges.Items.Single().AbsoluteTo);
            Assert.Equal("a", loadedChart.DataSourceCollection.DataSources.Single().Id);
            Assert.Equal(new[] { "owner" }, loaded.OwnerIdentities);
        }

        [Fact]
        public void UnknownTemplateBecomesTheErrorChart()
        {
            // A new random Guid matches no template in the library, so building this chart cannot
            // find its template.
            var chart = new ChartDescription(templateId: Guid.NewGuid());
            var dashboard = new DashboardDescription(name: "With a lost chart", charts: new List<ChartDescription> { chart });
            // The dashboard is stored through the customization service so that the factory below
            // can find it by its id.
            new DashboardCustomizationService().AddOrReplaceDashboard(dashboard);

            var built = new DashboardFactory().GetStoredDashboards().Single(d => d.Id == dashboard.Id);

            // The chart must still be built, with a single filtered component whose component is
            // an ErrorChart.
            var error = Assert.IsType<ErrorChart>(Assert.Single(built.Charts).FilteredComponents.Single().Component);
            Assert.Equal(ChartErrorKind.ChartTemplateNotFound, error.ErrorKind);
        }
    }
}
