/*
 * Renders a VideoSearchReport to a PDF on a background task, with an optional front page followed
 * by one page for each search item. Each page is laid out with a shrinking rectangle: the drawing
 * helpers draw at the rectangle's top and return a copy whose top has moved down past what was
 * drawn. When the space runs out, the rectangle collapses to zero height at the bottom margin.
 */
using PdfSharp.Drawing;
using PdfSharp.Drawing.Layout;
using PdfSharp.Fonts;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace Telvonex.OptimizerCommon.Util.Reports
{
	internal class PdfSearchReportService : ISearchReportService
	{
		/// <summary>
		/// Quoted separators keep the output the same in every culture, and K appends the UTC
		/// offset because values are converted to local time first.
		/// </summary>
		[Localizable(false)]
		private const string DateTimeFormat = @"yyyy'-'MM'-'dd' 'HH':'mm':'ss K";

		/// <summary>
		/// Inflate with the negated values removes 50 points from the left and right edges and 36
		/// from the top and bottom edges.
		/// </summary>
		private readonly XVector margins = new XVector(50, 36);
		private XFont titleFont = new XFont("Verdana", 32.0, XFontStyleEx.Bold);
		private XFont subTitleFont = new XFont("Verdana", 20.0, XFontStyleEx.Bold);
		private XFont resultTitleFont = new XFont("Verdana", 16.0, XFontStyleEx.Bold);
		private XFont fieldTitleFont = new XFont("Verdana", 10.0, XFontStyleEx.Bold);
		private XFont fieldContentFont = new XFont("Verdana", 12.0, XFontStyleEx.Regular);
		private XFont footerFont = new XFont("Verdana", 10.0, XFontStyleEx.Bold);

		/// <summary>
		/// The static constructor runs before the instance font fields are created, so a resolver
		/// is in place first; ??= keeps any resolver that is already set.
		/// </summary>
		static PdfSearchReportService()
		{
			GlobalFontSettings.FontResolver ??= new DejaVuFontResolver();
		}

		/// <summary>
		/// The progress fraction counts item pages only; with 3 items it reports 0.333, 0.667 and
		/// 1.0, and the footers read "1 / 3" to "3 / 3".
		/// </summary>
		public Task CreateAsync(VideoSearchReport videoSearchReport, Stream outputStream, IProgress<double> progress = null)
		{
			return Task.Run(() =>
			{
				var document = new PdfDocument();
				document.Info.Title = videoSearchReport.Title;
				document.Info.Creator = Definitions.TelvonexProductName;
				document.Info.Author = videoSearchReport.CreatedBy;

				if (videoSearchReport.Settings.UseFrontPage)
				{
					AddFrontPage(document, videoSearchReport);
				}

				int pageCount = 0;
				foreach (VideoSearchItem item in videoSearchReport.VideoSearchItems)
				{
					string footerString = String.Format("{0} / {1}", ++pageCount, videoSearchReport.VideoSearchItems.Count());
					AddSearchItemPage(document, item, footerString);
					progress?.Report((double)pageCount / (double)videoSearchReport.VideoSearchItems.Count());
				}

				document.Save(outputStream);
			});
		}

		/// <summary>
		/// The title starts 15% of the way down the usable area, and the fields below it are
		/// indented 20 points by moving the rectangle's left edge.
		/// </summary>
		private void AddFrontPage(PdfDocument document, VideoSearchReport videoSearchReport)
		{
			var page = document.AddPage();
			var gfx = XGraphics.FromPdfPage(page);
			var rect = new XRect(0, 0, page.Width, page.Height);
			rect.Inflate(-margins.X, -margins.Y);

			rect = AddSpace(rect, rect.Height * 0.15);
			rect = DrawText(gfx, videoSearchReport.Title, titleFont, rect);

			if (!String.IsNullOrEmpty(videoSearchReport.Subtitle))
			{
				rect = AddSpace(rect, 24);
				rect = DrawText(gfx, videoSearchReport.Subtitle, subTitleFont, rect, XBrushes.DarkGray);
			}

			rect = new XRect(rect.TopLeft + new XVector(20, 0), rect.BottomRight);
			rect = AddSpace(rect, 36);

			rect = DrawField(gfx, ResourcesCommon.ReportCreationTimeField, FormatDateTime(videoSearchReport.CreationTime), rect);
			rect = DrawField(gfx, ResourcesCommon.ReportCreatedByField, videoSearchReport.CreatedBy, rect);
			rect = DrawField(gfx, ResourcesCommon.ReportProducedByField, Definitions.TelvonexProductName, rect);
			string numberOfVideoItems = videoSearchReport.VideoSearchItems.Count().ToString();
			rect = DrawField(gfx, ResourcesCommon.ReportNumberOfItemsInReportField, numberOfVideoItems, rect);
			// The result is discarded because nothing is drawn after the notes.
			DrawField(gfx, ResourcesCommon.ReportNotesField, videoSearchReport.Notes, rect);
		}

		/// <summary>
		/// The footer is drawn at fixed page coordinates and does not use the layout rectangle.
		/// Only the first snapshot is drawn, limited to half of the usable height.
		/// </summary>
		private void AddSearchItemPage(PdfDocument document, VideoSearchItem item, string footer)
		{
			var page = document.AddPage();
			var gfx = XGraphics.FromPdfPage(page);

			// page footer
			gfx.DrawString(footer, footerFont, XBrushes.DarkGray, new XPoint(page.Width - margins.X - 20, page.Height - 20));

			var rect = new XRect(0, 0, page.Width, page.Height);
			rect.Inflate(-margins.X, -margins.Y);

			Image image = item.Snapshots.FirstOrDefault();
			if (image != null)
			{
				rect = DrawImageUnstreteched(gfx, page, item.Snapshots.FirstOrDefault(), rect, rect.Height / 2);
			}
			rect = AddSpace(rect, 8);

			rect = DrawText(gfx, item.Title, resultTitleFont, rect);

			rect = AddSpace(rect, 10);
			rect = new XRect(rect.TopLeft + new XVector(20, 0), rect.BottomRight);

			rect = DrawField(gfx, ResourcesCommon.ReportCameraField, item.Camera.Name, rect);
			rect = DrawField(gfx, ResourcesCommon.ReportTimeField, FormatDateTime(item.Timestamp), rect);

			foreach (KeyValuePair<string, string> field in item.Fields)
			{
				var value = string.IsNullOrEmpty(field.Value) ? "-" : field.Value;
				rect = DrawField(gfx, field.Key, value, rect);

				// Once the rectangle has collapsed to zero height the page is full, so the
				// remaining fields are skipped rather than drawn onto a new page.
				if (rect.Height <= 0)
					break;
			}
		}

		private XRect DrawField(XGraphics gfx, string name, string value, XRect rect)
		{
			rect = DrawText(gfx, name, fieldTitleFont, rect, XBrushes.DarkGray);
			rect = AddSpace(rect, 4);
			rect = DrawText(gfx, value, fieldContentFont, rect);
			return AddSpace(rect, 8);
		}

		/// <summary>
		/// Null or empty text draws nothing and leaves the rectangle unchanged. Otherwise the
		/// cursor moves down by one line height of the font.
		/// </summary>
		private XRect DrawText(XGraphics gfx, string text, XFont font, XRect rect, XBrush brush = null)
		{
			if (string.IsNullOrEmpty(text))
				return rect;

			var format = new XStringFormat { LineAlignment = XLineAlignment.Near };

			var tf = new XTextFormatter(gfx);
			tf.DrawString(text, font, brush ?? XBrushes.Black, rect, format);
			return AddSpace(rect, font.GetHeight());
		}

		/// <summary>
		/// Scales the image to fit the rectangle while keeping its aspect ratio, then caps the
		/// height at maxHeight. For example, a 400 by 300 point image in a 495 by 770 rectangle has
		/// a ratio of 1.33, which is wider than 0.64, so it becomes 495 by 371.25. That is under a
		/// cap of 385, so the size is kept.
		/// </summary>
		private XRect DrawImageUnstreteched(XGraphics gfx, PdfPage page, Image image, XRect rect, double maxHeight = 0)
		{
			var png = new MemoryStream();
			image.Save(png, System.Drawing.Imaging.ImageFormat.Png);
			XImage xImage = XImage.FromStream(png);
			double aspectRatio = xImage.PointWidth / xImage.PointHeight;
			double targetRatio = rect.Width / rect.Height;
			XRect newRect;
			if (aspectRatio > targetRatio)
			{
				newRect = new XRect(rect.TopLeft, new XVector(rect.Width, rect.Width / aspectRatio));
			}
			else
			{
				newRect = new XRect(rect.TopLeft, new XVector(rect.Height * aspectRatio, rect.Height));
			}

			if (maxHeight > 0 && newRect.Height > maxHeight)
			{
				newRect = new XRect(rect.TopLeft, new XVector(maxHeight * aspectRatio, maxHeight));
			}

			gfx.DrawImage(xImage, newRect);
			return AddSpace(rect, newRect.Height);
		}

		/// <summary>
		/// For a 100-high rectangle, a space of 30 leaves a 70-high rectangle, while a space of 150
		/// gives a zero-height rectangle at the bottom.
		/// </summary>
		private XRect AddSpace(XRect rect, double height)
		{
			if (height >= rect.Height)
				return new XRect(rect.Left, rect.Bottom, rect.Width, 0);
			else
				return new XRect(rect.TopLeft + new XVector(0, height), rect.BottomRight);
		}

		private string FormatDateTime(DateTime dateTime)
		{
			return dateTime.ToLocalTime().ToString(DateTimeFormat);
		}
	}
}
