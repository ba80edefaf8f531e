/*
 * Base for dashboard chart descriptions. It holds the placement and the ordered transform passes
 * and sets defaults for supported sizes and width stretching. Each subclass supplies the displayed
 * columns, the default size and the tooltip setting.
 */
using System.Collections.Generic;
using Telvonex.EventExplorer.Dashboard.Data.Transforms;

namespace Telvonex.EventExplorer.Dashboard.Data.Charts
{
    internal abstract class ChartComponent
    {
        protected ChartComponent(ChartPlacement placement, IReadOnlyList<TransformPass> transformPasses = null)
        {
            this.Placement = placement;
            // A null list becomes an empty one, so readers of TransformPasses never get null.
            this.TransformPasses = transformPasses ?? new List<TransformPass>();
        }

        public IReadOnlyList<TransformPass>  TransformPasses { get; }

        public ChartPlacement Placement { get; }

        public virtual ChartSizeKind SupportedSizeKinds => ChartSizeKind.NotSmall;

        public virtual bool StretchToFillWidth => true;

        public abstract IReadOnlyList<TransformedColumn> DisplayColumns { get; }

        public abstract ChartSizeKind DefaultSizeKind { get; }

        public abstract bool ShowTooltips { get; }
    }
}
