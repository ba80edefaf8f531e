/*
 * Immutable message carrying the id of the chart description to clone.
 */
using System;

namespace Telvonex.EventExplorer.Dashboard.Messages
{
    internal class CloneChartMessage
    {
        public CloneChartMessage(Guid chartDescriptionId)
        {
            ChartDescriptionId = chartDescriptionId;
        }

        public Guid ChartDescriptionId { get; }
    }
}
