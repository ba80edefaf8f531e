/*
 * Drives the dashboard side panel through its pages as a user would, then checks what the
 * customization service has stored. Creation starts on the new-dashboard page, whose commands
 * switch the panel to the edit page or the clone-selection page. WorkspaceSite.Apply runs the
 * current page's apply command and returns the result the panel reports through Completed. Stored
 * dashboards are read back through a separate DashboardCustomizationService object, so each test
 * checks the store rather than the panel's own state.
 */
using System;
using System.Linq;
using Telvonex.EventExplorer.Dashboard;
using Telvonex.EventExplorer.Dashboard.Services;
using Telvonex.EventExplorer.Dashboard.Templates;
using Telvonex.EventExplorer.Dashboard.ViewModels.Customize;
using Telvonex.EventExplorer.Dashboard.ViewModels.Customize.Dashboards;
using Xunit;

namespace Telvonex.Tests.Dashboard.Workspace
{
    /// <summary>
    /// The dashboard side panel: create a dashboard (empty or as a copy), edit and share it,
    /// delete it.
    /// </summary>
    public class DashboardEditTests : IClassFixture<WorkspaceSite>
    {
        /// <summary>
        /// xUnit creates a new class instance for each test, so each test gets its own service
        /// object.
        /// </summary>
        private readonly DashboardCustomizationService service = new DashboardCustomizationService();

        [Fact]
        public void CreatingAnEmptyDashboardStoresItForMe()
        {
            var panel = new DashboardEditSidePanelViewModel();
            // A panel built without an id opens on the new-dashboard page, and FromEmptyCommand
            // moves it to the edit page.
            Assert.IsType<NewDashboardPageViewModel>(panel.CurrentPageVM).FromEmptyCommand.Execute(null);
            var edit = Assert.IsType<DashboardEditPageViewModel>(panel.CurrentPageVM);

            edit.Name = "Night shift";
            // The result carries the new dashboard's id, which is the test's only way to look up
            // the created dashboard.
            var result = Assert.IsType<DashboardSidePanelResult>(WorkspaceSite.Apply(panel));

            var stored = service.GetDashboardDescription(result.DashboardId.Value);
            // A new dashboard belongs to the current owner identity and starts with no charts.
            Assert.Equal(("Night shift", DashboardDescription.CurrentOwnerIdentity), (stored.Name, stored.OwnerIdentity));
            Assert.Empty(stored.Charts);
        }

        [Fact]
        public void CreatingADashboardAsACopyCopiesItsChartsUnderNewIds()
        {
            var panel = new DashboardEditSidePanelViewModel();
            Assert.IsType<NewDashboardPageViewModel>(panel.CurrentPageVM).FromCloneCommand.Execute(null);
            var clones = Assert.IsType<CloneSelectionPageViewModel>(panel.CurrentPageVM);
            // Takes the first default dashboard that has charts, so the chart comparisons below
            // have something to compare.
            var operatorView = clones.DefaultDashboardVMs.First(d => d.Charts.Count > 0);

            clones.SelectDashboardCommand.Execute(operatorView);
            // Selecting a dashboard and moving to the next page leads to the edit page, which
            // Apply then saves.
            clones.NextPageCommand.Execute(null);
            var result = Assert.IsType<DashboardSidePanelResult>(WorkspaceSite.Apply(panel));

            var copy = service.GetDashboardDescription(result.DashboardId.Value);
            // The original is built again from DefaultDashboards so its charts can be compared
            // with the copy's.
            var original = new DefaultDashboards().GetDefaultDashboards(true).Single(d => d.Id == operatorView.Id);
            Assert.NotEqual(original.Id, copy.Id);
            Assert.Equal(original.Charts.Select(c => c.TemplateId), copy.Charts.Select(c => c.TemplateId));
            // Template ids must match in order, but every chart id in the copy must be new.
            Assert.Empty(copy.Charts.Select(c => c.Id).Intersect(original.Charts.Select(c => c.Id)));
            // The copy's layout must list its new chart ids in chart order.
            Assert.Equal(copy.Charts.Select(c => c.Id), copy.Layout.SimpleLayout.ChartIdList);
            // The copy is a plain dashboard, not one of the default types.
            Assert.Equal(DashboardType.None, copy.Type);
        }

        [Fact]
        public void EditingADashboardRenamesSharesAndReordersIt()
        {
            var first = new ChartDescription(templateId: Guid.NewGuid());
            var second = new ChartDescription(templateId: Guid.NewGuid());
            var dashboard = new DashboardDescription(name: "Day", charts: new() { first, second });
            service.AddOrReplaceDashboard(dashboard);
            // A panel built with an existing dashboard id opens straight on that dashboard's edit
            // page.
            var panel = new DashboardEditSidePanelViewModel(dashboard.Id);
            var edit = Assert.IsType<DashboardEditPageViewModel>(panel.CurrentPageVM);

            edit.Name = "Day shift";
            edit.IsShared = true;
            // Moving the second chart up swaps it with the first, so the stored layout is expected
            // as second, then first.
            edit.LayoutVM.OrderedChartVMs.Single(c => c.ChartDescriptionId == second.Id).MoveUpCommand.Execute(null);
            WorkspaceSite.Apply(panel);

            var stored = service.GetDashboardDescription(dashboard.Id);
            Assert.Equal("Day shift", stored.Name);
            // Sharing stores the single Everyone entry in SharedWith.
            Assert.Equal(new[] { DashboardDescription.Everyone }, stored.SharedWith);
            Assert.Equal(new[] { second.Id, first.Id }, stored.Layout.SimpleLayout.ChartIdList);
        }

        [Fact]
        public void DeletingADashboardRemovesIt()
        {
            var dashboard = new DashboardDescription(name: "Old");
            service.AddOrReplaceDashboard(dashboard);
            var panel = new DashboardEditSidePanelViewModel(dashboard.Id);
            SidePanelResult result = null;
            // Completed is hooked before the delete, because the delete reports its result without
            // going through Apply.
            panel.Completed += (s, r) => result = r;

            Assert.IsType<DashboardEditPageViewModel>(panel.CurrentPageVM).DeleteDashboardCommand.Execute(null);

            // A delete result carries no dashboard id, and the service then returns null for the
            // deleted id.
            Assert.Null(Assert.IsType<DashboardSidePanelResult>(result).DashboardId);
            Assert.Null(service.GetDashboardDescription(dashboard.Id));
        }
    }
}
