/*
 * A chart description that carries a ChartErrorKind instead of data. It has no display columns and
 * no transform passes, because the base turns the null into an empty list. It uses the primary
 * placement, an M default size and no tooltips.
 */
using Telvonex.EventExplorer.Dashboard.Data.Transforms;
using System.Collections.Generic;
using Telvonex.EventExplorer.Dashboard.Data;
using Telvonex.OptimizerCommon.Util.Data;

namespace Telvonex.EventExplorer.Dashboard.Data.Charts
{
    internal class ErrorChart : ChartComponent
    {
        public ErrorChart(ChartErrorKind errorKind)
            : base(ChartPlacement.Primary, null)
        {
            this.ErrorKind = errorKind;
        }

        public override IReadOnlyList<TransformedColumn> DisplayColumns => new List<TransformedColumn>();

        public override ChartSizeKind DefaultSizeKind => ChartSizeKind.M;

        public override ChartSizeKind SupportedSizeKinds => ChartSizeKind.NotSmall;

        public override bool ShowTooltips => false;

        public ChartErrorKind ErrorKind { get; }
    }
}
