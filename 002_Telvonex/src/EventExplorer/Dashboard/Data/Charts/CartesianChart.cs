/*
 * Describes a chart that plots a metric column against an x column, drawn as the given
 * visualization type. The constructor settles the axis labels, tooltips and smoothing once, and
 * every property is read-only afterwards. The default size is worked out from the visualization
 * type on each read.
 */
using System.Collections.Generic;
using Telvonex.EventExplorer.Dashboard.Data.Transforms;
using Telvonex.OptimizerCommon.Util.Data;


namespace Telvonex.EventExplorer.Dashboard.Data.Charts
{
    internal class CartesianChart : ChartComponent, IHasMetric, IHasXCoordinate
    {
        public override bool ShowTooltips { get; } = true;

        public bool LineSmoothing { get; } = true;

        public CartesianChart(TransformedColumn x, TransformedColumn metric,
            VisualizationType vizType, string xAxisLabel = null, string metricAxisLabel = null, 
            bool autoXAxisLabel = false, bool autoMetricAxisLabel = false,
            ChartPlacement placement = ChartPlacement.Primary,
            bool? showTooltips = null,
            bool lineSmoothing = true,
            List<TransformPass> transformPasses = null)
                : base(placement, transformPasses)
        {
            X = x;
            Metric = metric;
            // An auto flag wins over an explicit label. With autoXAxisLabel true, a passed
            // xAxisLabel is ignored and the column's DisplayName is used; with neither given, the
            // label stays null.
            XAxisLabel = autoXAxisLabel ? x.DisplayName : xAxisLabel;
            MetricAxisLabel = autoMetricAxisLabel ? metric.DisplayName : metricAxisLabel;
            this.VisualizationType = vizType;
            
            // Null keeps the initializer's true, so tooltips stay on unless a caller passes false.
            if (showTooltips != null)
            {
                ShowTooltips = showTooltips.Value;
            }

            LineSmoothing = lineSmoothing;
        }

        public TransformedColumn X { get; }

        public TransformedColumn Metric { get; }

        /// <summary>
        /// Builds a new list on each read, with X first and Metric second.
        /// </summary>
        public override IReadOnlyList<TransformedColumn> DisplayColumns => new List<TransformedColumn> { X, Metric };

        public VisualizationType VisualizationType { get; }

        public override ChartSizeKind DefaultSizeKind
        {
            get
            {
                // Line and Area charts get the wide size; every other visualization type gets L.
                if (VisualizationType == VisualizationType.Line ||
                   VisualizationType == VisualizationType.Area)
                    return ChartSizeKind.Wide;
                else
                    return ChartSizeKind.L;
            }
        }

        public string MetricAxisLabel { get; }

        public string XAxisLabel { get; }
    }
}
