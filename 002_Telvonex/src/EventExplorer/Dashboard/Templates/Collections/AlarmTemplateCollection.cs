/*
 * Supplies the alarm dashboard chart templates, all bound to a VMS alarm data provider. There are
 * three: a bar chart of alarm counts per alarm name stacked by source, an alarm-count big number,
 * and a "my alarms" bar chart. The big number has a per-name table for the tooltip and CSV export,
 * and a picker of alarm-state filters. The constructor builds the current user string once, and
 * the operator chart's filter compares the assigned-to column against it. GetTemplates
 * concatenates the general templates and then the operator template.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using VideoOS.Platform.Login;
using Telvonex.EventExplorer.Dashboard.Data;
using Telvonex.EventExplorer.Dashboard.Data.Charts;
using Telvonex.EventExplorer.Dashboard.Data.Filters;
using Telvonex.EventExplorer.Dashboard.DataProviders.Vms;
using Telvonex.EventExplorer.Dashboard.Templates;
using Telvonex.EventExplorer.Properties;
using static Telvonex.EventExplorer.Dashboard.DataProviders.Vms.VmsAlarmDataProvider;

namespace Telvonex.EventExplorer.Dashboard.Templates.Collections
{
	internal class AlarmTemplateCollection : BaseTemplateCollection
	{
		/// <summary>
		/// Static columns wrap provider columns with no transforms and are shared by every instance
		/// and template.
		/// </summary>
		private static readonly TransformedColumn AlarmNamesColumn = new(AlarmNameColumn);

		private static readonly TransformedColumn StateColumn = new(VmsAlarmDataProvider.StateColumn);

		/// <summary>
		/// Each state option pairs a localized label and a known filter id with one equality filter
		/// on the wrapped state column; all three are offered together on the count template.
		/// </summary>
		private static readonly FilterOption NewAlarmsFilter = new(Resources.AlarmFilterNew, KnownFilterIds.AlarmsStateNewFilterId,
			new[] { new EqualsFilter(StateColumn, StateValueNew) });
		private static readonly FilterOption InProgressAlarmsFilter = new(Resources.AlarmFilterInProgress, KnownFilterIds.AlarmsStateInProgressFilterId,
			new[] { new EqualsFilter(StateColumn, StateValueInProgress) });
		private static readonly FilterOption OnHoldAlarmsFilter = new(Resources.AlarmFilterOnHold, KnownFilterIds.AlarmsStateOnHoldFilterId,
			new[] { new EqualsFilter(StateColumn, StateValueOnHold) });
		/// <summary>
		/// Holds "UserName (fully qualified name in lower case)", for example "op (corp\op)" for
		/// UserName "op" and FullyQualifiedUserName "CORP\Op".
		/// </summary>
		private readonly string user;

		[Localizable(false)]
		public AlarmTemplateCollection()
			: base(new VmsAlarmDataProvider())
		{
			var loginSettings = LoginSettingsCache.LoginSettings;
			// First() throws if the cached login settings are empty, so construction needs at
			// least one login entry; only that first entry is used.
			user = $"{loginSettings.First().UserName} ({loginSettings.First().FullyQualifiedUserName.ToLower()})";
		}

		public override IList<ChartTemplate> GetTemplates()
		{
			var list = new List<ChartTemplate>();
			list.AddRange(CreateAlarmChartTemplates());
			list.AddRange(CreateOperatorAlarmChartTemplates());
			return list;
		}

		private IList<ChartTemplate> CreateAlarmChartTemplates()
		{
			var templateTags = new[] { TemplateTag.Vms };
			var filterOptions = new[] { NewAlarmsFilter, InProgressAlarmsFilter, OnHoldAlarmsFilter };
			// The bar chart passes null for every optional argument, while the count template
			// fills in the state filter label and the three options.
			return new[]{
				 new ChartTemplate(Resources.DashboardChartTitleAlarms, KnownChartTemplateIds.AlarmsBarChartId,
					DataProviderId, new List<ChartComponent>
					{
						new StackedCartesianChart(AlarmNamesColumn, CountColumn, SourceColumn, VisualizationType.Bar)
					},

										null,
										null,
										null,
										null,
										null,
										null,
										null,
										templateTags),

				new ChartTemplate(Resources.DashboardChartTitleAlarms, KnownChartTemplateIds.AlarmCountId,
					DataProviderId, new List<ChartComponent>
					{
						new BigNumber(CountColumn, ChartPlacement.Primary),
						new TableChart(AlarmNamesColumn, CountColumn, null, null, ChartPlacement.TooltipPrimary | ChartPlacement.CsvExport)
					},
					null, null, null, null, null,
					Resources.ChartFilterAlarmState,
					filterOptions,
					templateTags)
			};
		}

		/// <summary>
		/// The operator chart pairs an assigned-to match on the user string with an equality filter
		/// on the raw provider state column and the closed value, passing true as its extra
		/// argument.
		/// </summary>
		private IList<ChartTemplate> CreateOperatorAlarmChartTemplates()
		{
			// My Alarm-specific

			var myAlarmsFilters = new List<IFilter>
			{
				new EqualsFilter(VmsAlarmDataProvider.AssignedToColumn, user),
				new EqualsFilter(VmsAlarmDataProvider.StateColumn, StateValueClosed, true)
			};

			// Tagged UserSpecific as well as Vms and sized M, matching its dependence on the
			// logged-in user string.
			return new[]{
				new ChartTemplate(Resources.DashboardChartTitleMyAlarms, KnownChartTemplateIds.AlarmsMyAlarmsBarChartId,
					DataProviderId, new List<FilteredChartComponent>
					{
						new FilteredChartComponent(new StackedCartesianChart(StateColumn, CountColumn, AlarmNamesColumn, VisualizationType.Bar), myAlarmsFilters)
					},
					null, null, Resources.DashboardChartDescriptionMyAlarms, null, null, null, null,
					new[] { TemplateTag.Vms, TemplateTag.UserSpecific}, ChartSizeKind.M)
			};
		}
	}
}
