/*
 * Describes a pie chart component that splits one metric by one group column, defaults to the M
 * tile and shows tooltips.
 */
using System.Collections.Generic;

namespace Telvonex.EventExplorer.Dashboard.Data.Charts
{
    internal class PieChart : ChartComponent, IHasGroups, IHasMetric
    {
        public PieChart(TransformedColumn group, TransformedColumn metric, ChartPlacement placement = ChartPlacement.Primary, List<TransformPass> transformPasses = null)
            : base(placement, transformPasses)
        {
            this.Group = group;
            this.Metric = metric;
        }

        public TransformedColumn Metric { get; }

        /// <summary>
        /// Group comes before Metric in the returned list, and a new list is built on each read.
        /// </summary>
        public override IReadOnlyList<TransformedColumn> DisplayColumns => new List<TransformedColumn>() { this.Group, this.Metric };

        public TransformedColumn Group { get; }

        public override ChartSizeKind DefaultSizeKind => ChartSizeKind.M;

        public override bool ShowTooltips => true;
    }
}
