/*
 * Writes a video search report to a stream asynchronously, reporting progress as a double.
 */
using System;
using System.IO;

namespace Telvonex.OptimizerCommon.Util.Reports
{
	internal interface ISearchReportService
	{
		System.Threading.Tasks.Task CreateAsync(VideoSearchReport videoSearchReport, Stream outputStream, IProgress<double> progress);
	}
}
