using LiveChartsCore;
using System.Collections.Generic;
using System.Data;

namespace Telvonex.EventExplorer.Dashboard.ViewModels.Charts
{
    /// <summary>
    /// Builds the LiveCharts axes and series from the same set of data rows.
    /// </summary>
    internal interface ISeriesProvider
    {
        /// <summary>
        /// The return type is fully qualified because the Telvonex name also matches the enclosing
        /// namespace root.
        /// </summary>
        LiveChartsCore.SkiaSharpView.Axis GetXAxis(IEnumerable<DataRow> rows);
        
        LiveChartsCore.SkiaSharpView.Axis GetYAxis(IEnumerable<DataRow> rows);
        
        ISeries GetSeries(IEnumerable<DataRow> rows);
    }
}
