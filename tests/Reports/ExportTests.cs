/*
 * Checks the license-plate exports: the CSV text, the items passed to the PDF report, the notice
 * shown when nothing is marked, and which search agents are offered the report toolbar button. Row
 * builds a result at T0 from a plate, a marked flag, a direction and any list entries, and uses
 * the plate's hash code as its id. Each test builds a TestSite, so the metadata item resolves to
 * the site's gate camera.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Telvonex.EventExplorer.Client;
using Telvonex.OptimizerCommon.Administration.ListManagement.LicensePlate;
using Telvonex.OptimizerCommon.UI.Elements;
using Telvonex.SearchAgents.Lpv;
using Telvonex.SearchAgents.SpeedSearch;
using Telvonex.SearchAgents.Toolbar;
using Telvonex.Tests.Client;
using VideoOS.Platform;
using Xunit;
using Resources = Telvonex.EventExplorer.Properties.Resources;

namespace Telvonex.Tests.Reports
{
    public class ExportTests
    {
        private static readonly DateTime T0 = new DateTime(2026, 1, 5, 8, 3, 0, DateTimeKind.Utc);

        private static LPResult Row(Item metadata, string plate, bool selected, Direction direction = Direction.Unknown, params LpListInfo[] lists) =>
            new LPResult(plate.GetHashCode(), metadata, "Front gate", plate, T0, lists.ToList(), direction) { Selected = selected };

        [Fact]
        public void CsvHasTheHeaderAndOneRowPerResultWithCommasRemoved()
        {
            var gate = new TestSite().Metadata;
            var staff = new LpListInfo(Guid.NewGuid(), "Staff", LicensePlateListType.Allow, "Anna Berg", "Staff car, blue");

            // The first row has a direction and a list entry with an owner and a comment that
            // holds a comma; the second row has neither.
            var csv = new LpExportService().GetCsvContentAsString(new List<LPResult> { Row(gate, "ABC123", true, Direction.In, staff), Row(gate, "XYZ987", true) });

            // Times are written in local time with their offset; for example, the 08:03 UTC time
            // at UTC+1 is written as 09:03:00 +01:00.
            var time = T0.ToLocalTime().ToString("yyyy-MM-dd HH:mm:ss zzz");
            // The expected output is the header, then the first row with its list shown as "Staff
            // (Allow)" and the comma dropped from the comment. The second row follows with an
            // empty direction, "-" for no list, and empty owner and comment. Three entries means
            // the text has no trailing newline.
            Assert.Equal(new[]
            {
                string.Join(",", Resources.ExportCsvHeaderDateTime, Resources.ExportCsvHeaderLicensePlate, Resources.ExportCsvHeaderDeviceName, Resources.ExportCsvHeaderDirection,
                    Resources.ExportCsvHeaderList, Resources.ExportCsvHeaderOwner, Resources.ExportCsvHeaderComment),
                time + ",ABC123,Front gate," + Resources.LpDirectionIn + ",Staff (Allow),Anna Berg,Staff car blue",
                time + ",XYZ987,Front gate,,-,,"
            }, csv.Split(new[] { Environment.NewLine }, StringSplitOptions.None));
        }

        [Fact]
        public void PdfReportTakesTheMarkedResultsThatHaveACameraWithTheirKnownDetails()
        {
            var gate = new TestSite().Metadata;
            var staff = new LpListInfo(Guid.NewGuid(), "Staff", LicensePlateListType.Allow, "Anna Berg", "Staff car");

            // Of the four rows, only the two that are marked and whose metadata has a camera are
            // expected as report items; the unmarked row and the bare Item are dropped.
            var items = new PdfExportService().CreateVideoSearchItems(new List<LPResult>
            {
                Row(gate, "ABC123", true, Direction.Out, staff),
                Row(gate, "XYZ987", true),
                Row(gate, "UNMARKED", false),
                Row(new Item { Name = "Metadata without camera" }, "NOCAMERA", true)
            });

            Assert.Equal(new[] { "ABC123", "XYZ987" }, items.Select(i => i.Title));
            // Each item's camera is the one the metadata is attached to, the site's Gate camera,
            // not the result's device name "Front gate".
            Assert.All(items, i => Assert.Equal("Gate", i.Camera.Name));
            Assert.All(items, i => Assert.Equal(T0, i.Timestamp));
            // Fields hold only known details: the first item maps plate, direction, list, owner
            // and comment, while the second item, with Unknown direction and no list, has only its
            // plate.
            Assert.Equal(new Dictionary<string, string>
            {
                { Resources.ExportItemLicensePlate, "ABC123" }, { Resources.ExportItemDirection, Resources.LpDirectionOut },
                { Resources.ExportItemList, "Staff (Allow)" }, { Resources.ExportItemOwner, "Anna Berg" }, { Resources.ExportItemComment, "Staff car" }
            }, items[0].Fields);
            Assert.Equal(new Dictionary<string, string> { { Resources.ExportItemLicensePlate, "XYZ987" } }, items[1].Fields);
        }

        [Fact]
        public void ExportWithNothingMarkedOnlySaysSo()
        {
            // The export button is a UI control, so the whole test runs inside the UI-thread
            // helper.
            Dialogs.OnUiThread(() =>
            {
                var gate = new TestSite().Metadata;
                // The data source holds one unmarked row, under a filter on the gate metadata.
                var button = new ExportButton { DataSource = new DataGridViewBindingList<LPResult> { Filter = new LPResultFilter("", new[] { gate }, Direction.Any, new LicensePlateListType[0], new Guid[0], false) } };
                button.DataSource.Add(Row(gate, "ABC123", false));
                var notices = new List<string>();

                // Each handler is registered just before its click, records the notice text and
                // closes the dialog before the next click.
                Dialogs.WhenShown<InfoDisplay>(info => { notices.Add(Dialogs.Text(info)); info.Close(); });
                Dialogs.Invoke(button, "LpExportButton_ExportCsv_Clicked");
                Dialogs.WhenShown<InfoDisplay>(info => { notices.Add(Dialogs.Text(info)); info.Close(); });
                Dialogs.Invoke(button, "LpExportButton_ExportPdf_Clicked");

                // The CSV and PDF exports each show their own no-selection text, in click order.
                Assert.Equal(new[] { Resources.ExportNoSelectionLp, Resources.ExportNoSelection }, notices);
            });
        }

        [Fact]
        public void SpeedSearchResultsAreNotOfferedTheReportButton()
        {
            var plugin = new CreateReportToolbarPlugin();
            plugin.Init();

            // The list is checked after Init: the plate agent must be included and the zone speed
            // agent must not be.
            Assert.Contains(new LpvSearchAgentPlugin().Id, plugin.SupportedSearchAgentPluginIds);
            Assert.DoesNotContain(new ZoneSpeedSearchAgentPlugin().Id, plugin.SupportedSearchAgentPluginIds);
        }
    }
}
