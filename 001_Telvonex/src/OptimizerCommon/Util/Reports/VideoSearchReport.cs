/*
 * Input for PdfSearchReportService: front-page text, creation time, the author (also set as the
 * PDF author), settings that choose whether a front page is drawn, and the items, each rendered on
 * its own page in list order.
 */
using System;
using System.Collections.Generic;

namespace Telvonex.OptimizerCommon.Util.Reports
{
	internal class VideoSearchReport
	{
		public VideoSearchReport(string title, string subtitle, string notes, DateTime creationTime, string createdBy, ReportSettings settings, List<VideoSearchItem> videoSearchItems)
		{
			Title = title;
			Subtitle = subtitle;
			Notes = notes;
			CreationTime = creationTime;
			CreatedBy = createdBy;
			Settings = settings;
			VideoSearchItems = videoSearchItems;
		}

		public string Title { get; }
		public string Subtitle { get; }
		public string Notes { get; }
		public DateTime CreationTime { get; }
		public string CreatedBy { get; }
		public ReportSettings Settings { get; }
		public List<VideoSearchItem> VideoSearchItems { get; }
	}
}
