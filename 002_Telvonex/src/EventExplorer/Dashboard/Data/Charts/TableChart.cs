/*
 * Describes a two-column table component that pairs a group column with a metric column, each
 * under a header. It defaults to the M tile and shows tooltips.
 */
using System.Collections.Generic;

namespace Telvonex.EventExplorer.Dashboard.Data.Charts
{
    internal class TableChart : ChartComponent, IHasMetric, IHasGroups
    {
        public TableChart(TransformedColumn group, TransformedColumn metric, string groupHeader = null, string metricHeader = null, ChartPlacement placement = ChartPlacement.Primary, List<TransformPass> transformPasses = null)
            : base(placement, transformPasses)
        {
            this.Group = group;
            this.Metric = metric;
            // A null header falls back to the column's DisplayName. The column is dereferenced
            // only in that case, so a null column with a null header throws a
            // NullReferenceException.
            this.GroupHeader = groupHeader ?? group.DisplayName;
            this.MetricHeader = metricHeader ?? metric.DisplayName;
        }

        public TransformedColumn Group { get; }

        public TransformedColumn Metric { get; }

        public override IReadOnlyList<TransformedColumn> DisplayColumns => new List<TransformedColumn>() { this.Group, this.Metric };

        public string GroupHeader { get; }

        public string MetricHeader { get; }

        public override ChartSizeKind DefaultSizeKind => ChartSizeKind.M;

        public override bool ShowTooltips => true;
    }
}
