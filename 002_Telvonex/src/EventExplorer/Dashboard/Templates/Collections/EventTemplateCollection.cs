/*
 * Supplies one square pie chart template that splits event counts by event name from the VMS
 * events provider, tagged Vms and with no filter options.
 */
using System.Collections.Generic;
using Telvonex.EventExplorer.Dashboard.Data;
using Telvonex.EventExplorer.Dashboard.Data.Charts;
using Telvonex.EventExplorer.Dashboard.DataProviders.Vms;
using Telvonex.EventExplorer.Properties;

namespace Telvonex.EventExplorer.Dashboard.Templates.Collections
{
	internal class EventTemplateCollection : BaseTemplateCollection
	{
		/// <summary>
		/// Static, so every instance shares one event-name column wrapper.
		/// </summary>
		private static readonly TransformedColumn EventNamesColumn = new(VmsEventsDataProvider.EventNameColumn);

		public EventTemplateCollection()
			: base(new VmsEventsDataProvider())
		{
		}

		public override IList<ChartTemplate> GetTemplates()
		{
			// Every optional template argument is null except the tag list and the square size.
			return new List<ChartTemplate>
			{
				new ChartTemplate(Resources.DashboardChartTitleEvents, KnownChartTemplateIds.EventsPieChartId, DataProviderId, new List<ChartComponent>
				{
					new PieChart(EventNamesColumn, CountColumn, ChartPlacement.Primary)
				},
					null,
					null,
					null,
					null,
					null,
					null,
					null,
					new List<TemplateTag> { TemplateTag.Vms },
					ChartSizeKind.Square)
			};
		}
	}
}
