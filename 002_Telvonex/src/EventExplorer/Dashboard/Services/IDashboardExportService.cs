using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Media.Imaging;
using Telvonex.EventExplorer.Dashboard.Data;

namespace Telvonex.EventExplorer.Dashboard.Services
{
    /// <summary>
    /// Provides methods for exporting dashboards and charts
    /// </summary>
    internal interface IDashboardExportService
    {
        /// <summary>
        /// Use a bitmap source containing a bitmap and copy it to the clipboard
        /// </summary>
        /// <param name="bitmapSource">A bitmap source</param>
        /// <exception cref="ArgumentNullException">Argument</exception>
        void ExportAsPngToClipboard(BitmapSource bitmapSource);

        /// <summary>
        /// Export chart to png image Cannot input same name to the file.
        /// </summary>
        /// <remarks>Overwrite the the file if it exists</remarks>
        /// <param name="bitmapSource">A bitmap source of bitmap</param>
        /// <param name="chartName">Chart name for saving file</param>
        /// <param name="timeInfo">Used for the default since/until for the used in the export SaveFileDialog</param>
        /// <exception cref="ArgumentNullException">Argument null</exception>
        void ExportAsPngToFile(BitmapSource bitmapSource, string chartName, TimeInfo timeInfo);

        /// <summary>
        /// Export chart data as csv
        /// </summary>
        /// <param name="rows">Datarows</param>
        /// <param name="columns">List of TransformedColumn</param>
        /// <param name="chartName">The name of chart as default filename</param>
        /// <param name="timeInfo">Used for the default since/until for the used in the export SaveFileDialog</param>
        void ExportAsCsv(IEnumerable<DataRow> rows, IEnumerable<TransformedColumn> columns, string chartName, TimeInfo timeInfo);
    }
}
