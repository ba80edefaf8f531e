/*
 * Describes a chart that lists one metric column, with a header, an M default size and tooltips
 * on.
 */
using System.Collections.Generic;
using Telvonex.EventExplorer.Dashboard.Data.Transforms;
using Telvonex.OptimizerCommon.Util.Data;

namespace Telvonex.EventExplorer.Dashboard.Data.Charts
{
    internal class ListChart : ChartComponent, IHasMetric
    {
        public ListChart(TransformedColumn metric, ChartPlacement placement=ChartPlacement.Primary, string metricHeader = null, List<TransformPass> transformPasses = null) 
            : base(placement, transformPasses)
        {
            this.Metric = metric;
            // Only null falls back to the metric's DisplayName; an empty string is kept as the
            // header.
            this.MetricHeader = metricHeader ?? metric.DisplayName;
        }

        public TransformedColumn Metric { get; }

        public override IReadOnlyList<TransformedColumn> DisplayColumns => new List<TransformedColumn> {this.Metric};

        public string MetricHeader { get; }
        
        public override ChartSizeKind DefaultSizeKind => ChartSizeKind.M;

        public override bool ShowTooltips => true;
    }
}
