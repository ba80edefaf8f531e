/*
 * Supplies SD card health templates, or an empty list when the SdCardHealth feature flag is off. A
 * population pie counts cards per card type. A replacement template shows a count big number
 * tracked under a metric name, a tooltip table of source against last check, and a CSV list of
 * sources. Its options pick a remaining-days window. Every option's filters are pre-filters that
 * keep Telvonex cards only and bound the days-remaining column.
 */
using System.Collections.Generic;
using Telvonex.EventExplorer.Dashboard.Data;
using Telvonex.EventExplorer.Dashboard.Data.Charts;
using Telvonex.EventExplorer.Dashboard.Data.Filters;
using Telvonex.EventExplorer.Dashboard.Data.Transforms;
using Telvonex.EventExplorer.Dashboard.DataProviders;
using Telvonex.EventExplorer.Dashboard.DataProviders.Device;
using Telvonex.EventExplorer.Properties;
using Telvonex.OptimizerCommon;
using static Telvonex.EventExplorer.Dashboard.DataProviders.Device.SdCardHealthProvider;

namespace Telvonex.EventExplorer.Dashboard.Templates.Collections
{
	internal class SdCardHealthTemplateCollection : BaseTemplateCollection
	{
		/// <summary>
		/// Metric name handed to the replacement big number.
		/// </summary>
		private const string TrackingMetricSdCardRecommendations = "SdCardRecommendations";

		/// <summary>
		/// Static wrappers shared by the population filter, the pie, and every remaining-days
		/// filter.
		/// </summary>
		private static readonly TransformedColumn DaysRemainingColumn = new(SdCardHealthProvider.DaysRemainingColumn);
		private static readonly TransformedColumn CardTypeColumn = new(SdCardHealthProvider.CardTypeColumn);

		public SdCardHealthTemplateCollection()
			: base(new SdCardHealthProvider())
		{
		}

		public override IList<ChartTemplate> GetTemplates()
		{
			// The flag is read on every call, so the result follows the flag's state at that time.
			if (!FeatureFlags.SdCardHealth)
			{
				return new List<ChartTemplate>();
			}

			// Population counts only cards typed as Telvonex or other; rows with any other card type
			// are dropped before charting.
			var filters = new List<IFilter>
			{
				new InListFilter(CardTypeColumn, new[] { Resources.SdCardTypeTelvonex, Resources.SdCardTypeOther }, FilterType.Pre)
			};

			var remainingDaysFilterTemplates = GetRemainingDaysFilterTemplates();
			var templateTags = new[] { TemplateTag.DeviceInfo };

			// Both templates carry the DeviceInfo tag; only the second has a filter picker.
			return new[]
			{
				new ChartTemplate(
					Resources.DashboardChartTitleSdCardPopulation,
					KnownChartTemplateIds.SdCardPopulationId,
					DataProviderId, new List<FilteredChartComponent>
					{
						new FilteredChartComponent(new PieChart(CardTypeColumn, CountColumn, ChartPlacement.Primary), filters)
					},
					null,
					null,
					null,
					Resources.DashboardChartInfoTextSdCardPopulation,
					null,
					null,
					null,
					templateTags),

				new ChartTemplate(
					Resources.DashboardChartTitleSdCardReplacementDefault,
					KnownChartTemplateIds.SdCardRecommendationId,
					DataProviderId,
					new List<ChartComponent>
					{
						new BigNumber(CountColumn, ChartPlacement.Primary, TrackingMetricSdCardRecommendations),
						new TableChart(new TransformedColumn(BaseDataProvider.SourceColumn), new TransformedColumn(LastCheckColumn), null, null, ChartPlacement.TooltipPrimary),
						new ListChart(new TransformedColumn(BaseDataProvider.SourceColumn), ChartPlacement.CsvExport)
					},
					null,
					null,
					null,
					null,
					null,
					Resources.ChartFilterRemainingTime,
					remainingDaysFilterTemplates,
					templateTags)
			};
		}

		/// <summary>
		/// Ranges are Now = exactly 0 days, then (0,30], (30,60] and (60,90]. For example, 30 days
		/// falls only in the one-month option and 0 days only in Now.
		/// </summary>
		private IList<FilterOption> GetRemainingDaysFilterTemplates()
		{
			return new List<FilterOption>
			{
				new FilterOption(Resources.SdCardFilterNow, KnownFilterIds.SdCardRecommendationNowFilterId, GetRemainingDaysFilters(0)),
				new FilterOption(Resources.SdCardFilter1Month, KnownFilterIds.SdCardRecommendation1MonthFilterId, GetRemainingDaysFilters(0, 30)),
				new FilterOption(Resources.SdCardFilter2Months, KnownFilterIds.SdCardRecommendation2MonthsFilterId, GetRemainingDaysFilters(30, 60)),
				new FilterOption(Resources.SdCardFilter3Months, KnownFilterIds.SdCardRecommendation3MonthsFilterId, GetRemainingDaysFilters(60, 90))
			};
		}

		/// <summary>
		/// from is exclusive and to inclusive, so adjacent windows share no boundary day.
		/// </summary>
		private IList<IFilter> GetRemainingDaysFilters(int from, int to)
		{
			// Replacement filters keep Telvonex cards only, unlike the population chart, which also
			// counts other cards.
			return new List<IFilter>
			{
				new InListFilter(CardTypeColumn, new[] { Resources.SdCardTypeTelvonex }, FilterType.Pre),
				new NumericFilter(DaysRemainingColumn, NumericOperations.GreaterThan, from, FilterType.Pre),
				new NumericFilter(DaysRemainingColumn, NumericOperations.LessThanOrEqual, to, FilterType.Pre)
			};
		}

		/// <summary>
		/// Exact match on days remaining, used for the "now" option with 0.
		/// </summary>
		private IList<IFilter> GetRemainingDaysFilters(int equals)
		{
			return new List<IFilter>
			{
				new InListFilter(CardTypeColumn, new[] { Resources.SdCardTypeTelvonex }, FilterType.Pre),
				new NumericFilter(DaysRemainingColumn, NumericOperations.Equal, equals, FilterType.Pre)
			};
		}
	}
}
