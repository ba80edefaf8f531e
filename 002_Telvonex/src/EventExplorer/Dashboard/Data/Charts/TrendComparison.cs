/*
 * Describes a component that compares an old and a new metric value through a trend function and a
 * threshold, and defines the two trend functions. Absolute returns the difference and Percentage
 * the fractional change, so going from 50 to 60 gives 10 or 0.2.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Telvonex.EventExplorer.Dashboard.Data.Charts
{
    [Localizable(false)]
    internal class TrendComparison : ChartComponent, IHasMetric
    {
        private readonly TrendFunction trendFunction;

        public TrendComparison(TransformedColumn metric, TrendFunction trendFunction = null, double threshold = 0.1, ChartPlacement placement = ChartPlacement.Secondary, List<TransformPass> transformPasses = null)
            : base(placement, transformPasses)
        {
            this.Metric = metric;
            this.Threshold = threshold;
            // Percentage is one cached instance, while Absolute builds a new one on each read. The
            // property below matches Percentage by reference, so this fallback must be the cached
            // instance.
            this.trendFunction = trendFunction ?? TrendFunction.Percentage;
        }

        public TransformedColumn Metric { get; }

        public override ChartSizeKind DefaultSizeKind => ChartSizeKind.NoSize;

        /// <summary>
        /// The check runs on every read, so an unsuitable metric fails when the function is used,
        /// not at construction.
        /// </summary>
        public TrendFunction TrendFunction => this.trendFunction == TrendFunction.Percentage && !this.Metric.Properties.HasTrueZero
            ? throw new ArgumentException("Cannot calculate percentages on non-ratio scales")
            : this.trendFunction;

        public double Threshold { get; }

        public override IReadOnlyList<TransformedColumn> DisplayColumns => new List<TransformedColumn>() { this.Metric };

        /// <summary>
        /// Neither a setter nor the constructor assigns this, so it stays false.
        /// </summary>
        public override bool ShowTooltips { get; }
    }

    internal class TrendFunction
    {
        private TrendFunction(TrendFunctionDelegate getValue)
        {
            this.GetValue = getValue;
        }

        public static TrendFunction Absolute => new TrendFunction((oldVal, newVal) => newVal - oldVal);

        public static TrendFunction Percentage { get; } = new TrendFunction((oldVal, newVal) => (newVal - oldVal) / oldVal);

        public TrendFunctionDelegate GetValue { get; }

        public delegate double TrendFunctionDelegate(double oldValue, double newValue);
    }
}
