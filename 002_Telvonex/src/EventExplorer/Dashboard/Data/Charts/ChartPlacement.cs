using System;

namespace Telvonex.EventExplorer.Dashboard.Data.Charts
{
    /// <summary>
    /// An indicator to what degree a visualization can be displayed, e.g. if a visualization is eligible to be displayed
    /// in the primary chart placeholders, the secondary, both or for exporting.
    /// </summary>
    [Flags]
    internal enum ChartPlacement
    {
        /// <summary>
        /// Flags; a chart may be allowed in several places, e.g. Primary | CsvExport.
        /// </summary>
        None = 0,
        Primary = 1 << 0,
        Secondary = 1 << 1,
        TooltipPrimary = 1 << 2,
        TooltipSecondary = 1 << 3,
        CsvExport = 1 << 4,
    }
}
