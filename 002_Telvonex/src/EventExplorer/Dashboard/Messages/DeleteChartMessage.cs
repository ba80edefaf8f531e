/*
 * Immutable message carrying the id of the chart description to delete.
 */
using System;

namespace Telvonex.EventExplorer.Dashboard.Messages
{
    internal class DeleteChartMessage
    {
        public DeleteChartMessage(Guid chartDescriptionId)
        {
            ChartDescriptionId = chartDescriptionId;
        }

        public Guid ChartDescriptionId { get; }
    }
}
