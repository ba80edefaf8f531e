/*
 * Plain property bag for a chart's customization state, shared by both customize pages and read by
 * the chart side panel when it is applied.
 */
using System;

namespace Telvonex.EventExplorer.Dashboard.ViewModels.Customize.Charts
{
    internal class CustomizeTemplateViewModel
    {
        public String AdminNotes { get; set; }
        public CustomizeTextsViewModel CustomizeTextsVM { get; set; }
        public CustomizeChartSizeViewModel CustomizeChartSizeVM { get; set; }
        public CustomizeFilterViewModel CustomizeFilterVM { get; set; }
        public DataSource.CustomizeDataSourcesViewModel CustomizeDataSourcesVM { get; set; }
        public CustomizeTimeRangeViewModel CustomizeTimeRangeVM { get; set; }
    }
}
