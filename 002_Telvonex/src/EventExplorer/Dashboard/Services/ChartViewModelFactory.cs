/*
 * Turns a data-layer chart into a ChartViewModel. It picks, from the chart's filtered components,
 * the first one flagged for each placement (primary, secondary, primary tooltip, secondary tooltip
 * and CSV export) and maps each to a component viewmodel by its runtime type.
 * CreateComponentViewModel is the single type switch, and it returns null for an absent component,
 * so optional placements just stay empty. A secondary TrendComparison is built from both the
 * secondary and the primary component instead of going through that switch. Tooltip viewmodels are
 * then attached to the primary viewmodel and, when there is one, to the secondary viewmodel.
 */
using Telvonex.EventExplorer.Dashboard.Data.Charts;
using Telvonex.EventExplorer.Dashboard.ViewModels.Charts;
using System;
using System.Linq;

namespace Telvonex.EventExplorer.Dashboard.Services
{
    /// <summary>
    /// Creates the chart viewmodels.
    /// </summary>
    internal class ChartViewModelFactory : IChartViewModelFactory
    {
        /// <inheritdoc />
        public ChartViewModel CreateChartViewModel(Data.Charts.Chart chart, DataTransformationService dataService)
        {
            // First throws InvalidOperationException when no component carries the Primary flag,
            // so every chart needs one. Because HasFlag is used, one component can fill several
            // placements: a component flagged Primary|CsvExport is picked for both.
            FilteredChartComponent primaryComponent = chart.FilteredComponents.First(c => c.Component.Placement.HasFlag(ChartPlacement.Primary));
            FilteredChartComponent secondaryComponent = chart.FilteredComponents.FirstOrDefault(c => c.Component.Placement.HasFlag(ChartPlacement.Secondary));
            FilteredChartComponent tooltipPrimaryComponent = chart.FilteredComponents.FirstOrDefault(c => c.Component.Placement.HasFlag(ChartPlacement.TooltipPrimary));
            FilteredChartComponent tooltipSecondaryComponent = chart.FilteredComponents.FirstOrDefault(c => c.Component.Placement.HasFlag(ChartPlacement.TooltipSecondary));
            FilteredChartComponent csvExportComponent = chart.FilteredComponents.FirstOrDefault(c => c.Component.Placement.HasFlag(ChartPlacement.CsvExport));

            ChartComponentViewModel primaryComponentViewModel = CreateComponentViewModel(primaryComponent, dataService, chart.ChartDescriptionId);
            ChartComponentViewModel secondaryComponentViewModel;

            // The null-conditional sends a missing secondary component to the else branch, where
            // CreateComponentViewModel returns null for it.
            if (secondaryComponent?.Component is TrendComparison)
            {
                // A TrendComparison viewmodel also needs the primary component, so it bypasses the
                // type switch below.
                secondaryComponentViewModel = new TrendComparisonViewModel(secondaryComponent, primaryComponent, dataService);
            }
            else
            {
                secondaryComponentViewModel = CreateComponentViewModel(secondaryComponent, dataService, chart.ChartDescriptionId);
            }

            // The tooltip is null when no component has the TooltipPrimary flag.
            primaryComponentViewModel.TooltipComponent = CreateComponentViewModel(tooltipPrimaryComponent, dataService, chart.ChartDescriptionId);

            // The secondary placement is optional, so without this guard assigning its tooltip
            // would throw NullReferenceException.
            if (secondaryComponentViewModel != null)
            {
                secondaryComponentViewModel.TooltipComponent = CreateComponentViewModel(tooltipSecondaryComponent, dataService, chart.ChartDescriptionId);
            }

            ChartComponentViewModel csvExportComponentViewModel = CreateComponentViewModel(csvExportComponent, dataService, chart.ChartDescriptionId);

            return new ChartViewModel(chart, dataService, primaryComponentViewModel, secondaryComponentViewModel, csvExportComponentViewModel);
        }

        /// <summary>
        /// The type checks run in order and the first match wins. A null input gives a null result,
        /// and a type that matches none of the checks throws ArgumentException.
        /// </summary>
        ChartComponentViewModel CreateComponentViewModel(FilteredChartComponent filteredComponent,
            DataTransformationService dataService,
            Guid chartDescriptionId)
        {
            if (filteredComponent == null)
            {
                return null;
            }

            ChartComponent component = filteredComponent.Component;

            if (component is CartesianChart)
            {
                // The IHasGroups test sits inside the CartesianChart branch and comes before the
                // plain return, so a grouped cartesian component gets the stacked viewmodel.
                if (component is IHasGroups)
                {
                    return new StackedCartesianViewModel(filteredComponent, dataService);
                }

                return new CartesianViewModel(filteredComponent, dataService);
            }

            if (component is PieChart)
            {
                return new PieChartViewModel(filteredComponent, dataService);
            }

            if (component is BigNumber)
            {
                return new BigNumberViewModel(filteredComponent, dataService);
            }

            if (component is TableChart)
            {
                return new TableViewModel(filteredComponent, dataService);
            }

            if (component is ListChart)
            {
                return new ListViewModel(filteredComponent, dataService);
            }

            if (component is ErrorChart)
            {
                // This is the only viewmodel here that receives the chart description id.
                return new ErrorChartViewModel(filteredComponent, dataService, chartDescriptionId);
            }

            // If the filtered component wraps a null Component, every type test fails and the
            // message interpolates an empty type name.
            throw new ArgumentException($"Chart type {component?.GetType()} not supported");
        }
    }
}
