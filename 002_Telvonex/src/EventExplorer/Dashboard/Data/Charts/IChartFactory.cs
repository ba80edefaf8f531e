using System.Collections.Generic;

namespace Telvonex.EventExplorer.Dashboard.Data.Charts
{
    /// <summary>
    /// Provides methods for constructing charts.
    /// </summary>
    internal interface IChartFactory
    {
        /// <summary>
        /// Create a list of charts.
        /// </summary>
        /// <returns>A list of charts.</returns>
        IList<Chart> CreateCharts();
    }
}
