/*
 * Renders a search report to PDF in memory and reads the text back to check its pages. PageTexts
 * builds the report with fixed titles, writes it through PdfSearchReportService and reopens the
 * bytes for import. For each page it decodes the content stream as ISO-8859-1 and joins the
 * operands of every Tj text operator with spaces. The tests then expect a front page followed by
 * one page per item.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using PdfSharp.Pdf.IO;
using Telvonex.OptimizerCommon.Util.Reports;
using VideoOS.Platform;
using Xunit;

namespace Telvonex.Tests.Reports
{
    public class PdfReportTests
    {
        private static readonly DateTime T0 = new DateTime(2026, 1, 5, 8, 15, 0, DateTimeKind.Utc);

        /// <summary>
        /// The text drawn on each page of the PDF the service writes, words joined by spaces.
        /// </summary>
        private static List<string> PageTexts(List<VideoSearchItem> items)
        {
            var report = new VideoSearchReport("Evidence report", "Gate check", "Two plates", T0, "SITE\\admin", new ReportSettings(), items);
            var pdf = new MemoryStream();
            new PdfSearchReportService().CreateAsync(report, pdf).Wait();
            // The bytes are copied into a fresh stream, so the reader starts at position zero of
            // the finished file rather than at the writer's end position.
            var document = PdfReader.Open(new MemoryStream(pdf.ToArray()), PdfDocumentOpenMode.Import);
            return document.Pages.Cast<PdfSharp.Pdf.PdfPage>()
                .Select(p => Encoding.GetEncoding("ISO-8859-1").GetString(p.Contents.CreateSingleContent().Stream.UnfilteredValue))
                .Select(c => string.Join(" ", Regex.Matches(c, @"\((.*?)\) Tj").Cast<Match>().Select(m => m.Groups[1].Value)))
                .ToList();
        }

        [Fact]
        public void EachResultGetsAPageAfterTheFrontPage()
        {
            var camera = new Item { Name = "Front gate" };
            var items = new List<VideoSearchItem>
            {
                new VideoSearchItem("ABC123", T0, camera, new Dictionary<string, string> { { "License plate", "ABC123" }, { "List", "" } }),
                new VideoSearchItem("XYZ987", T0.AddMinutes(3), camera, new Dictionary<string, string> { { "License plate", "XYZ987" } })
            };
            // Only the first item gets a snapshot, a blank 64 by 48 bitmap; the second item has
            // none and must still get a page.
            items[0].Snapshots.Add(new System.Drawing.Bitmap(64, 48));

            var pages = PageTexts(items);

            // Two items give three pages: the front page, then one page per item.
            Assert.Equal(3, pages.Count);
            Assert.Contains("Evidence report Gate check", pages[0]);
            Assert.Contains("Number of items in report 2", pages[0]);
            // Item pages open with a "1 / 2" style counter, the title, the camera and the local
            // time.
            Assert.StartsWith("1 / 2 ABC123 Camera Front gate Time " + T0.ToLocalTime().ToString("yyyy-MM-dd HH:mm:ss"), pages[1]);
            // The first item's empty List field is printed as "-".
            Assert.EndsWith("License plate ABC123 List -", pages[1]);
            Assert.StartsWith("2 / 2 XYZ987 Camera Front gate", pages[2]);
        }

        [Fact]
        public void AReportWithNoResultsHasOnlyTheFrontPage()
        {
            var pages = PageTexts(new List<VideoSearchItem>());

            Assert.Single(pages);
            // With no items, only the front page is written, and it reports a count of zero.
            Assert.Contains("Number of items in report 0", pages[0]);
        }
    }
}
