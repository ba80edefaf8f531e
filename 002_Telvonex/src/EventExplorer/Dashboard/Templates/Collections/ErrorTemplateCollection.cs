/*
 * Supplies two templates that show error charts instead of data, one for
 * ChartErrorKind.ChartTemplateNotFound and one for FilterTemplateNotFound. Each uses the empty
 * data provider's id, a fixed id from KnownChartTemplateIds, no tags, and a single ErrorChart
 * wrapped in a FilteredChartComponent.
 */
using Telvonex.EventExplorer.Dashboard.Data;
using Telvonex.EventExplorer.Dashboard.Data.Charts;
using Telvonex.EventExplorer.Dashboard.DataProviders;
using System.Collections.Generic;
using System.Linq;

namespace Telvonex.EventExplorer.Dashboard.Templates.Collections
{
    internal class ErrorTemplateCollection : BaseTemplateCollection
    {
        /// <summary>
        /// Backed by EmptyDataProvider, since these templates show an error rather than data.
        /// </summary>
        public ErrorTemplateCollection()
            : base(new EmptyDataProvider())
        {
        }

        public override IList<ChartTemplate> GetTemplates()
        {
            return new List<ChartTemplate>
            {
                new ChartTemplate
                (
                    Properties.Resources.DashboardChartTitleChartTemplateMissing,
                    KnownChartTemplateIds.ErrorChartTemplateNotFoundId,
                    new EmptyDataProvider().Id,
                    new[]
                    {
                        new FilteredChartComponent(new ErrorChart(ChartErrorKind.ChartTemplateNotFound)),
                    }.ToList(),
                    tags: [])
                ,
                new ChartTemplate
                (
                    Properties.Resources.DashboardChartTitleFilterTemplateMissing,
                    KnownChartTemplateIds.ErrorFilterTemplateNotFoundId,
                    new EmptyDataProvider().Id,
                    new[]
                    {
                        new FilteredChartComponent(new ErrorChart(ChartErrorKind.FilterTemplateNotFound)),
                    }.ToList(),
                    tags: [])
            };
        }
    }
}
