/*
 * Describes the chart kinds as plain data objects. ColumnChart, BarChart and LineChart each pair
 * an X column with a Metric column. The six grouped and stacked subclasses add a Group column on
 * top of their parent. ToString overrides chain through base calls, so each level appends its own
 * labelled section after the parent's text. The three root kinds set default sizes, and the
 * subclasses inherit them.
 */
namespace Telvonex.EventExplorer.Dashboard.Data.Charts {
    /// <summary>
    /// Implements IHasMetric and IHasXCoordinate through the X and Metric properties, so both must
    /// be set before the chart can be rendered or printed meaningfully.
    /// </summary>
    class ColumnChart : Chart, IHasMetric, IHasXCoordinate {
        public TransformedColumn X { get; set; }
        public TransformedColumn Metric { get; set; }

        public override string ToString() {
            return base.ToString() + $"\n\n--- X ---\n{X}\n\n--- Metric ---\n{Metric}";
        }

        /// <summary>
        /// Column charts default to size L, and GroupedColumnChart and StackedColumnChart inherit
        /// this.
        /// </summary>
        public override ChartSize Size { get; set; } = ChartSize.L;
    }
    class BarChart : Chart, IHasMetric, IHasXCoordinate {
        public TransformedColumn X { get; set; }
        public TransformedColumn Metric { get; set; }

        public override string ToString() {
            return base.ToString() + $"\n\n--- X ---\n{X}\n\n--- Metric ---\n{Metric}";
        }

        /// <summary>
        /// Bar charts default to L, which is also used by GroupedBarChart and StackedBarChart.
        /// </summary>
        public override ChartSize Size { get; set; } = ChartSize.L;
    }
    class LineChart : Chart, IHasMetric, IHasXCoordinate {
        public TransformedColumn X { get; set; }
        public TransformedColumn Metric { get; set; }

        public override string ToString() {
            return base.ToString() + $"\n\n--- X ---\n{X}\n\n--- Metric ---\n{Metric}";
        }

        /// <summary>
        /// Line charts default to W, a size distinct from the L used by column and bar charts;
        /// StackedAreaChart and StackedLineChart inherit it.
        /// </summary>
        public override ChartSize Size { get; set; } = ChartSize.W;
    }
    /// <summary>
    /// Because base.ToString() is BarChart's override, the output reads: the Chart text, then X,
    /// then Metric, then the Group section last.
    /// </summary>
    class GroupedBarChart : BarChart, IHasGroups {
        public TransformedColumn Group { get; set; }

        public override string ToString() {
            return base.ToString() + $"\n\n--- Group ---\n{Group}";
        }
    }
    class GroupedColumnChart : ColumnChart, IHasGroups {
        public TransformedColumn Group { get; set; }

        public override string ToString() {
            return base.ToString() + $"\n\n--- Group ---\n{Group}";
        }
    }
    class StackedColumnChart : ColumnChart, IHasGroups {
        public TransformedColumn Group { get; set; }

        public override string ToString() {
            return base.ToString() + $"\n\n--- Group ---\n{Group}";
        }
    }
    class StackedBarChart : BarChart, IHasGroups {
        public TransformedColumn Group { get; set; }

        public override string ToString() {
            return base.ToString() + $"\n\n--- Group ---\n{Group}";
        }
    }
    /// <summary>
    /// Stacked areas derive from LineChart, not ColumnChart, so they take the line chart's W size
    /// and its X and Metric.
    /// </summary>
    class StackedAreaChart : LineChart, IHasGroups {
        public TransformedColumn Group { get; set; }

        public override string ToString() {
            return base.ToString() + $"\n\n--- Group ---\n{Group}";
        }
    }
    class StackedLineChart : LineChart, IHasGroups {
        public TransformedColumn Group { get; set; }

        public override string ToString() {
            return base.ToString() + $"\n\n--- Group ---\n{Group}";
        }
    }
}
