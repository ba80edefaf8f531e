using System.Collections.Generic;
using System.Data;
using LiveChartsCore;
using LiveChartsCore.SkiaSharpView;

namespace Telvonex.EventExplorer.Dashboard.ViewModels.SeriesProviders
{
    /// <summary>
    /// Provides axes and series based on a data set.
    /// </summary>
    internal interface ISeriesProvider
    {
        /// <summary>
        /// Method for extracting data for the x axis and return it in a data structure suitable for painting.
        /// </summary>
        /// <returns>Axis object containing axis specific information for painting.</returns>
        LiveChartsCore.SkiaSharpView.Axis GetXAxis();
        
        /// <summary>
        /// Method for extracting data for the y axis and return it in a data structure suitable for painting.
        /// </summary>
        /// <returns>Axis object containing axis specific information for painting.</returns>
        LiveChartsCore.SkiaSharpView.Axis GetYAxis();


        /// <summary>
        /// Method for extracting a series corresponding to x and y axis.
        /// </summary>
        /// <param name="rows">Datarows</param>
        /// <returns>ISeries object containing series specific information for painting.</returns>
        ISeries GetSeries(IEnumerable<DataRow> rows);
    }
}
