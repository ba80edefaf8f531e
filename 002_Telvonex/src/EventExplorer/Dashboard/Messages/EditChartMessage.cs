/*
 * Immutable message carrying the id of the chart description to edit.
 */
using System;

namespace Telvonex.EventExplorer.Dashboard.Messages
{
    internal class EditChartMessage
    {
        public EditChartMessage(Guid chartDescriptionId)
        {
            ChartDescriptionId = chartDescriptionId;
        }

        public Guid ChartDescriptionId { get; }
    }
}
