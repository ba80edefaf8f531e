/*
 * Pairs a chart component with the filters to apply to its data. The filters can be given, left
 * empty, or built from an existing pairing plus extra filters. In each case the same component
 * reference is kept.
 */
using System.Collections.Generic;
using System.Linq;
using Telvonex.EventExplorer.Dashboard.Data.Filters;

namespace Telvonex.EventExplorer.Dashboard.Data.Charts
{
    internal class FilteredChartComponent
    {
        public FilteredChartComponent(ChartComponent component, IReadOnlyList<IFilter> filters)
        {
            this.Component = component;
            this.Filters = filters;
        }

        public FilteredChartComponent(ChartComponent component)
        {
            this.Component = component;
            this.Filters = new List<IFilter>();
        }

        public FilteredChartComponent(FilteredChartComponent filteredComponent, IList<IFilter> additionalFilters)
        {
            this.Component = filteredComponent.Component;
            // Existing filters keep their order and the extra ones follow in a new list, so the
            // source pairing's list is left unchanged.
            this.Filters = filteredComponent.Filters.Concat(additionalFilters).ToList();
        }

        public ChartComponent Component { get; }
        
        public IReadOnlyList<IFilter> Filters { get; }
    }
}
