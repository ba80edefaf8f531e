/*
 * Wraps one analytics Frame.
 */
using System.Xml.Serialization;

namespace Telvonex.OptimizerCommon.Metadata.Analytics
{
	public class VideoAnalytics
	{
		public Frame Frame { get; set; }
	}
}
