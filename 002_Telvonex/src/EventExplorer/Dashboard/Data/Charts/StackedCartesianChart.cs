/*
 * Extends the cartesian chart with a group column. Every other argument passes straight to
 * CartesianChart, so the label, tooltip, smoothing and size rules are the same. Only the list of
 * display columns grows.
 */
using System.Collections.Generic;
using Telvonex.EventExplorer.Dashboard.Data.Transforms;

namespace Telvonex.EventExplorer.Dashboard.Data.Charts
{
    internal class StackedCartesianChart : CartesianChart, IHasGroups
    {
        public StackedCartesianChart(TransformedColumn x, TransformedColumn metric,
            TransformedColumn group,VisualizationType vizType, string xAxisLabel = null, string metricAxisLabel = null, 
            bool autoXAxisLabel = false, bool autoMetricAxisLabel = false,
            ChartPlacement placement = ChartPlacement.Primary,
            bool? showTooltips = null,
            bool lineSmoothing = true,
            List<TransformPass> transformPasses = null)
                : base(x, metric, vizType, xAxisLabel, metricAxisLabel, autoXAxisLabel, autoMetricAxisLabel, placement, showTooltips, lineSmoothing, transformPasses)
        {
            this.Group = group;
        }

        public TransformedColumn Group { get; }
        /// <summary>
        /// Returns X, Metric and Group in that order, as a new list on each read, in place of the
        /// base's two-column list.
        /// </summary>
        public override IReadOnlyList<TransformedColumn> DisplayColumns
            => new List<TransformedColumn> { X, Metric, Group };

    }
}
