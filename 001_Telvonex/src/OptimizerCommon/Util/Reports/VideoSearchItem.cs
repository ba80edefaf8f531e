/*
 * One search result for the report: title, timestamp, camera and named fields, with an empty
 * snapshot list that callers fill. The PDF renderer shows only the first snapshot and prints empty
 * field values as "-".
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using VideoOS.Platform;

namespace Telvonex.OptimizerCommon.Util.Reports
{
	internal class VideoSearchItem
	{
		public VideoSearchItem(string title, DateTime timestamp, Item camera, Dictionary<string, string> fields)
		{
			Title = title;
			Timestamp = timestamp;
			Camera = camera;
			Fields = fields;
			Snapshots = new List<Image>();
		}

		public string Title { get; }
		public DateTime Timestamp { get; }
		public Item Camera { get; }
		public Dictionary<string, string> Fields { get; }
		public List<Image> Snapshots { get; }
	}
}
