/*
 * Checks that each dashboard toolbar choice updates its view model and is sent out as a saved
 * view-item setting. The choices are the dashboard, a preset or custom time range, and the camera
 * view. Each test builds the view model, starts a SavedProperties listener, makes the choice and
 * then reads the captured values by property name. The WorkspaceSite class fixture supplies the
 * two-camera site and the dashboard repository that the dashboard and camera tests read from.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Telvonex.EventExplorer.Dashboard.Data;
using Telvonex.EventExplorer.Dashboard.Services;
using Telvonex.EventExplorer.Dashboard.Templates;
using Telvonex.EventExplorer.Dashboard.ViewModels;
using Telvonex.EventExplorer.Dashboard.ViewModels.CameraViews;
using Telvonex.EventExplorer.Dashboard.ViewModels.Time;
using Telvonex.OptimizerCommon.Util.Data;
using Xunit;

namespace Telvonex.Tests.Dashboard.Workspace
{
    /// <summary>
    /// The dashboard toolbar's choices: which dashboard, which time range, which camera view. Each
    /// is saved as a view-item setting.
    /// </summary>
    public class DashboardChoiceTests : IClassFixture<WorkspaceSite>
    {
        [Fact]
        public void ChoosingADashboardShowsItsChartsAndSavesIt()
        {
            var service = new DashboardCustomizationService();
            var first = new DashboardDescription(name: "First");
            var second = new DashboardDescription(name: "Second", charts: new() { new ChartDescription(templateId: Guid.NewGuid()) });
            service.AddOrReplaceDashboard(first);
            service.AddOrReplaceDashboard(second);
            // Refresh runs after both dashboards are added, so the selection built next can find
            // the second one; Single below throws if it is missing from Dashboards.
            DashboardRepository.Instance.Refresh();
            var selection = new DashboardSelectionViewModel(first.Id, isAdmin: false);
            bool changed = false;
            selection.DashboardChanged += (s, e) => changed = true;

            // Listening starts after the view model is built, so only settings sent from here on
            // are recorded under their keys.
            using var saved = new SavedProperties();
            selection.SelectedDashboard = selection.Dashboards.Single(d => d.Id == second.Id);

            Assert.True(changed);
            Assert.Equal(second.Id, saved.Values["Dashboard"]);
            // The second dashboard has exactly one chart, so one chart view model is expected and
            // the dashboard is not flagged as empty.
            Assert.Single(selection.Charts);
            Assert.False(selection.EmptyDashboard);
        }

        [Fact]
        public void TheWelcomeParagraphSplitsAroundItsGuideLink()
        {
            var welcome = new DashboardWelcomeScreenVM();

            // The welcome text comes in three parts around the guide link, and each part must hold
            // visible text.
            Assert.All(new[] { welcome.LinkParagraphTextPrefix, welcome.LinkParagraphTextLinkText, welcome.LinkParagraphTextSuffix }, part => Assert.False(string.IsNullOrWhiteSpace(part)));
            // The joined text must contain no '[' at all, so any bracket that marks the link has
            // been removed by the split.
            Assert.DoesNotContain("[", welcome.LinkParagraphTextPrefix + welcome.LinkParagraphTextLinkText + welcome.LinkParagraphTextSuffix);
        }

        [Fact]
        public void ChoosingAPresetTimeRangeSavesItsKindAndGivesItsRange()
        {
            var time = new TimeSelectionViewModel(TimeInfoViewModel.Default, isLiveSelected: false);

            using var saved = new SavedProperties();
            time.SelectedTimeInfoVM = time.TimeInfoVMs.Single(t => t.Kind == TimeRangeKind.Hours6);

            // The kind is saved as its integer value, so the expected value is cast to int; a
            // boxed enum value would not equal the boxed int.
            Assert.Equal((int)TimeRangeKind.Hours6, saved.Values["TimeRangeKind"]);
            var ranges = time.GenerateSelectedTimeInfo().TimeRanges;
            // The six-hour preset must span From to From plus six hours, with one second of slack
            // allowed between the two bounds.
            Assert.Equal(ranges.From.AddHours(6), ranges.To, TimeSpan.FromSeconds(1));
        }

        [Fact]
        public void ApplyingACustomTimeRangeSelectsItAndSavesItsBounds()
        {
            var time = new TimeSelectionViewModel(TimeInfoViewModel.Default, isLiveSelected: false);
            // The start is given in local time, and the test expects UTC both in the generated
            // range and in the saved ticks.
            var fromLocal = new DateTime(2026, 3, 2, 8, 0, 0, DateTimeKind.Local);

            using var saved = new SavedProperties();
            time.AbsoluteTimeRangeLocal = new TimeRange(fromLocal, fromLocal.AddHours(3));
            // The test expects this apply call, made after the range is set, to switch the
            // selection to the Absolute kind and send the bounds.
            time.ApplyAndSelectAbsoluteTimeRange();

            Assert.Equal(TimeRangeKind.Absolute, time.SelectedTimeInfoVM.Kind);
            var ranges = time.GenerateSelectedTimeInfo().TimeRanges;
            Assert.Equal((fromLocal.ToUniversalTime(), fromLocal.AddHours(3).ToUniversalTime()), (ranges.From, ranges.To));
            // Each bound is saved as UTC ticks under its own key; for example, an 08:00 local
            // start at UTC+1 is saved as the ticks of 07:00 UTC.
            Assert.Equal(fromLocal.ToUniversalTime().Ticks, saved.Values["AbsoluteTimeRangeFromUtcTicks"]);
            Assert.Equal(fromLocal.AddHours(3).ToUniversalTime().Ticks, saved.Values["AbsoluteTimeRangeToUtcTicks"]);
        }

        [Fact]
        public async Task CameraViewsAreAllCamerasAndTheOperatorViewsAndTheChoiceIsSaved()
        {
            // The view model is built with the Entrances view preselected, and InitAsync then
            // loads the site's camera views.
            var cameras = new CameraSelectionViewModel(WorkspaceSite.EntrancesViewId);

            using var saved = new SavedProperties();
            // Listening starts before InitAsync, so settings sent while loading are recorded too;
            // the later choice overwrites the CameraView key.
            await cameras.InitAsync();

            Assert.Equal(WorkspaceSite.EntrancesViewId, cameras.SelectedCameraView.Id);
            // The Entrances view holds only the gate camera, as WorkspaceSite sets it up.
            Assert.Equal(new[] { WorkspaceSite.GateId }, cameras.SelectedCameraView.Cameras.Select(c => c.FQID.ObjectId));
            var allCameras = cameras.CameraViews.Single(v => v.Type == CameraViewType.AllCamerasView);
            // The all-cameras view counts both site cameras, the gate and the yard.
            Assert.Equal(2, allCameras.CameraCount);

            cameras.SelectedCameraView = allCameras;

            Assert.Equal(allCameras.Id, saved.Values["CameraView"]);
        }
    }
}
