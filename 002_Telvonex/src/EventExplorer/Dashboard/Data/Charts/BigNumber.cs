/*
 * Describes a single-metric chart component whose only display column is that metric. It defaults
 * to the smallest S tile, allows every size kind, does not stretch across the width, shows
 * tooltips, and keeps an optional tracking name next to the metric.
 */
using System.Collections.Generic;

namespace Telvonex.EventExplorer.Dashboard.Data.Charts
{
    internal class BigNumber : ChartComponent, IHasMetric
    {
        public BigNumber(TransformedColumn metric, ChartPlacement placement = ChartPlacement.Primary, string metricTrackingName = null, List<TransformPass> transformPasses = null)
            : base(placement, transformPasses)
        {
            this.Metric = metric;
            this.MetricTrackingName = metricTrackingName;
        }

        public TransformedColumn Metric { get; }

        /// <summary>
        /// A new one-element list is built on each read.
        /// </summary>
        public override IReadOnlyList<TransformedColumn> DisplayColumns => new List<TransformedColumn>() { this.Metric };

        public override ChartSizeKind DefaultSizeKind => ChartSizeKind.S;

        public override ChartSizeKind SupportedSizeKinds => ChartSizeKind.AllSizes;

        public override bool StretchToFillWidth => false;

        public string MetricTrackingName { get; }

        public override bool ShowTooltips => true;
    }
}
