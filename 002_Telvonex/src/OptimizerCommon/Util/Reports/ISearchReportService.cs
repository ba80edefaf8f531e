/*
 * Writes a VideoSearchReport to a caller-supplied stream asynchronously, reporting progress as a
 * double.
 */
using System;
using System.IO;
using System.Threading.Tasks;

namespace Telvonex.OptimizerCommon.Util.Reports
{
    internal interface ISearchReportService
    {
        Task CreateAsync(VideoSearchReport videoSearchReport, Stream outputStream, IProgress<double> progress);
    }
}
