/*
 * Drives ChartEditSidePanelViewModel page by page, applies it through WorkspaceSite.Apply, and
 * reads the result back from DashboardCustomizationService. Each test creates its own dashboard,
 * so tests sharing the WorkspaceSite fixture do not see each other's charts. The panel is opened
 * without a chart id to add from a template, with a chart id to edit, and with clone set to copy.
 * Deletion goes through the service and is read back through DashboardRepository after Refresh.
 */
using System.Linq;
using Telvonex.EventExplorer.Dashboard.Data.Charts;
using Telvonex.EventExplorer.Dashboard.Services;
using Telvonex.EventExplorer.Dashboard.Templates;
using Telvonex.EventExplorer.Dashboard.ViewModels.Customize.Charts;
using Xunit;

namespace Telvonex.Tests.Dashboard.Workspace
{
    /// <summary>
    /// The chart side panel: add a chart from a template, customize it, clone it; and deleting a
    /// chart, as the workspace does on a DeleteChartMessage.
    /// </summary>
    public class ChartEditTests : IClassFixture<WorkspaceSite>
    {
        /// <summary>
        /// xUnit makes a new instance of the class for each test, so each test gets its own
        /// service.
        /// </summary>
        private readonly DashboardCustomizationService service = new DashboardCustomizationService();

        [Fact]
        public void AddingAChartFromATemplateStoresItInTheDashboard()
        {
            var dashboard = NewDashboard();
            var panel = new ChartEditSidePanelViewModel(dashboard.Id);
            var templates = Assert.IsType<TemplateSelectionViewModel>(panel.CurrentPageVM);
            var template = templates.TemplateVMs.First();

            // Selecting a template and moving on leads to the first customize page. Its next
            // command is then run without changes before the panel is applied.
            templates.SelectTemplateCommand.Execute(template);
            templates.NextPageCommand.Execute(null);
            Assert.IsType<CustomizeTemplatePage1ViewModel>(panel.CurrentPageVM).NextPageCommand.Execute(null);
            var result = WorkspaceSite.Apply(panel);

            Assert.True(result.Applied);
            var chart = Assert.Single(service.GetDashboardDescription(dashboard.Id).Charts);
            Assert.Equal(template.Template.Id, chart.TemplateId);
        }

        [Fact]
        public void CustomizingAChartStoresItsTitleAndSize()
        {
            var (dashboard, chart) = NewDashboardWithChart();
            var panel = new ChartEditSidePanelViewModel(dashboard.Id, chart.Id);
            Assert.IsType<CustomizeTemplatePage1ViewModel>(panel.CurrentPageVM).NextPageCommand.Execute(null);
            var page2 = Assert.IsType<CustomizeTemplatePage2ViewModel>(panel.CurrentPageVM);
            var texts = page2.CustomizeTemplateVM.CustomizeTextsVM;
            var size = page2.CustomizeTemplateVM.CustomizeChartSizeVM;
            // A size that is not selected now, so the stored size must visibly change.
            var otherSize = size.ChartSizeVMs.First(s => !s.IsSelected);

            // Title and size are each switched active before their new values are set.
            texts.IsTitleActive = true;
            texts.EditTitle = "Gate traffic";
            size.IsActive = true;
            size.SelectChartSizeCommand.Execute(otherSize);
            WorkspaceSite.Apply(panel);

            var stored = Assert.Single(service.GetDashboardDescription(dashboard.Id).Charts);
            Assert.Equal((chart.Id, "Gate traffic", otherSize.Kind), (stored.Id, stored.Title, stored.Size.Kind));
        }

        [Fact]
        public void AChartSavedInASizeItsTemplateDoesNotOfferIsSavedInTheTemplateSize()
        {
            var dashboard = NewDashboard();
            // A template the user can add whose primary component does not support size S, so a
            // chart saved in S uses a size the template does not offer.
            var template = new TemplateLibrary().Templates.First(t => t.UserCanAddToDashboard
                && !t.Components.First(c => c.Component.Placement.HasFlag(ChartPlacement.Primary)).Component.SupportedSizeKinds.HasFlag(ChartSizeKind.S));
            // Uses the template's first filter option, or default when the template has none.
            var chart = new ChartDescription(templateId: template.Id, filterId: template.FilterOptions.FirstOrDefault()?.Id ?? default, size: new ChartSizeDescription(ChartSizeKind.S));
            service.AddOrReplaceChart(dashboard.Id, chart);
            var panel = new ChartEditSidePanelViewModel(dashboard.Id, chart.Id);
            Assert.IsType<CustomizeTemplatePage1ViewModel>(panel.CurrentPageVM).NextPageCommand.Execute(null);

            // The null-conditional makes a null result from Apply fail Assert.True instead of
            // throwing.
            Assert.True(WorkspaceSite.Apply(panel)?.Applied);
            // Saving replaced the unsupported S with Undefined.
            Assert.Equal(ChartSizeKind.Undefined, Assert.Single(service.GetDashboardDescription(dashboard.Id).Charts).Size.Kind);
        }

        [Fact]
        public void CloningAChartAddsACopyWithANewId()
        {
            var (dashboard, chart) = NewDashboardWithChart();
            // clone: true opens the existing chart so that it is saved as a copy.
            var panel = new ChartEditSidePanelViewModel(dashboard.Id, chart.Id, clone: true);
            Assert.IsType<CustomizeTemplatePage1ViewModel>(panel.CurrentPageVM).NextPageCommand.Execute(null);
            WorkspaceSite.Apply(panel);

            var charts = service.GetDashboardDescription(dashboard.Id).Charts;
            // The original stays and the copy is added, giving two charts.
            Assert.Equal(2, charts.Count);
            var copy = Assert.Single(charts, c => c.Id != chart.Id);
            Assert.Equal(chart.TemplateId, copy.TemplateId);
        }

        [Fact]
        public void DeletingAChartRemovesItFromTheDashboard()
        {
            var (dashboard, chart) = NewDashboardWithChart();

            // RemoveChart is given only the chart id, not the dashboard id.
            service.RemoveChart(chart.Id);
            // The repository is refreshed after the removal because the check reads through
            // DashboardRepository rather than through the service.
            DashboardRepository.Instance.Refresh();

            Assert.Empty(DashboardRepository.Instance.GetMyDashboards().Single(d => d.Id == dashboard.Id).Charts);
        }

        /// <summary>
        /// Stores an empty dashboard with the service and returns it, so tests can use its id.
        /// </summary>
        private DashboardDescription NewDashboard()
        {
            var dashboard = new DashboardDescription(name: "Charts");
            service.AddOrReplaceDashboard(dashboard);
            return dashboard;
        }

        private (DashboardDescription, ChartDescription) NewDashboardWithChart()
        {
            var dashboard = NewDashboard();
            var template = new TemplateLibrary().Templates.First(t => t.UserCanAddToDashboard);
            // Same filter choice as in the size test: the first option, or default when there is
            // none.
            var chart = new ChartDescription(templateId: template.Id, filterId: template.FilterOptions.FirstOrDefault()?.Id ?? default);
            service.AddOrReplaceChart(dashboard.Id, chart);
            return (dashboard, chart);
        }
    }
}
