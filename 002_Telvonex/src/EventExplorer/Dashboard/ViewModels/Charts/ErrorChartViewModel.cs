/*
 * Stands in for a dashboard chart that could not be built. It keeps the Guid of the broken chart
 * so its Delete and Edit commands can post DeleteChartMessage or EditChartMessage for that chart
 * through the default weak-reference messenger. Whichever recipient is registered does the actual
 * work. The ErrorKind flags choose the text shown and whether editing is offered. The view model
 * never holds data, so it reports non-empty and its refresh completes at once.
 */
using Telvonex.EventExplorer.Dashboard.Data.Charts;
using Telvonex.EventExplorer.Dashboard.DataSources;
using Telvonex.EventExplorer.Dashboard.Messages;
using Telvonex.EventExplorer.Dashboard.Services;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Telvonex.EventExplorer.Dashboard.ViewModels.Charts
{
    internal class ErrorChartViewModel : ChartComponentViewModel
    {
        #region Initilaization

        public ErrorChartViewModel(FilteredChartComponent filteredComponent, IDataTransformationService dataService, Guid brokenChartId)
            : base(filteredComponent, dataService)
        {
            BrokenChartId = brokenChartId;
        }

        #endregion

        /// <summary>
        /// The cast uses as and the constructor does not check the type, so CanEdit and
        /// ErrorMessage expect the component to be an ErrorChart.
        /// </summary>
        public ErrorChart ErrorChart => Component as ErrorChart;
        public ICommand DeleteCommand => new RelayCommand(() => WeakReferenceMessenger.Default.Send(new DeleteChartMessage(BrokenChartId)));
        public ICommand EditCommand => new RelayCommand(() => WeakReferenceMessenger.Default.Send(new EditChartMessage(BrokenChartId)));

        /// <summary>
        /// Editing is refused only when the chart template itself is missing. A missing filter
        /// template alone still allows editing.
        /// </summary>
        public bool CanEdit => !ErrorChart.ErrorKind.HasFlag(ChartErrorKind.ChartTemplateNotFound);

        public string ErrorMessage
        {
            get
            {
                // Flags are checked in priority order. With both ChartTemplateNotFound and
                // FilterTemplateNotFound set, the chart-template message wins, and any other
                // combination gets the generic text.
                if (ErrorChart.ErrorKind.HasFlag(ChartErrorKind.ChartTemplateNotFound))
                {
                    return Properties.Resources.ErrorChartTemplate;
                }
                else if (ErrorChart.ErrorKind.HasFlag(ChartErrorKind.FilterTemplateNotFound))
                {
                    return Properties.Resources.ErrorFilterTemplate;
                }
                else
                {
                    return Properties.Resources.ErrorGeneric;
                }
            }
        }

        /// <summary>
        /// Always false, so the error view is never treated as a chart without data.
        /// </summary>
        public override bool EmptyData => false;
        public Guid BrokenChartId { get; }

        // Not needed for error chart
        public override Task UpdateTransformedDataAsync(TimeInfo timeInfo, IList<IDataSource> dataSources) => Task.CompletedTask;
    }
}
