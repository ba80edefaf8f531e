/*
 * Drives the first page of the template customization side panel. Initialize builds the filter,
 * data-source and time-range view models on the shared parent CustomizeTemplateViewModel and seeds
 * its admin notes. The Next button is then enabled only while both the data-source and time-range
 * children report valid, and their IsValid changes are relayed into NextPageCommand. Save pushes
 * only the data-source state.
 */
using Telvonex.EventExplorer.Dashboard.DataProviders;
using Telvonex.EventExplorer.Dashboard.Templates;
using Telvonex.EventExplorer.Dashboard.ViewModels.Customize.Charts.DataSource;
using System.Linq;
using System.Windows.Controls;
using static Telvonex.EventExplorer.Dashboard.DataProviders.DataProviderFactory;

namespace Telvonex.EventExplorer.Dashboard.ViewModels.Customize.Charts
{
    /// <summary>
    /// The view model for the first page in the template customization side panel.
    /// </summary>
    internal class CustomizeTemplatePage1ViewModel: SidePanelPageViewModel
    {
        #region Private fields
        /// <summary>
        /// Assigned by Initialize; until then it is false, so no previous-page button is offered.
        /// </summary>
        private bool hasPreviousPageButton;
        #endregion

        #region Constructors and initialization
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="customizeTemplateVM">The parent CustomizeTemplateViewModel.</param>
        public CustomizeTemplatePage1ViewModel(CustomizeTemplateViewModel customizeTemplateVM)
        {
            CustomizeTemplateVM = customizeTemplateVM;
        }

        public override bool HasNextPageButton => true;

        public override bool HasPreviousPageButton => hasPreviousPageButton;

        public CustomizeTemplateViewModel CustomizeTemplateVM { get; private set; }
        #endregion

        #region Public methods
        /// <summary>
        /// Initializes the view model.
        /// </summary>
        /// <param name="chartDescription">The ChartDescription of the chart being edited.</param>
        /// <param name="chartTemplateVM">The view model of the chart template being customized.</param>
        /// <param name="hasPreviousPageButton">Whether or not to show a previous page button.</param>
        public void Initialize(ChartDescription chartDescription,
                               ChartTemplateViewModel chartTemplateVM,
                               bool hasPreviousPageButton)
        {
            this.hasPreviousPageButton = hasPreviousPageButton;

            //Set initial view model values
            CustomizeTemplateVM.AdminNotes = chartTemplateVM.Template.AdminNotes
                                          ?? chartTemplateVM.Template.DefaultInfoText
                                          ?? string.Empty;

            // The filter view model is built first. CustomizeTextsViewModel, created later on page
            // two, reads its SelectedFilterId through the parent to form default titles, so it has
            // to exist by then.
            CustomizeTemplateVM.CustomizeFilterVM =
                new CustomizeFilterViewModel(chartTemplateVM, chartDescription);

            CustomizeTemplateVM.CustomizeDataSourcesVM =
                new CustomizeDataSourcesViewModel(chartTemplateVM, chartDescription);

            // Subscribed on each Initialize call to the newly created child, so CheckIsValid can
            // refresh the Next button when its validity changes.
            CustomizeTemplateVM.CustomizeDataSourcesVM.PropertyChanged +=
                CheckIsValid;

            CustomizeTemplateVM.CustomizeTimeRangeVM =
                new CustomizeTimeRangeViewModel(chartTemplateVM, chartDescription);

            CustomizeTemplateVM.CustomizeTimeRangeVM.PropertyChanged +=
                CheckIsValid;

            // The template's provider is looked up by id; when none matches, the capabilities fall
            // back to None.
            HasHistoricalData = GetDataProviderCapabilities(chartTemplateVM.Template)
                                                            .HasFlag(DataProviderCapabilities.HistoricalData);
        }

        /// <summary>
        /// Saves the view model state to the ChartDescription.
        /// </summary>
        public void Save()
        {
            // Only the data-source settings are written back here.
            CustomizeTemplateVM.CustomizeDataSourcesVM.Save();
        }
        #endregion

        #region Protected methods

        /// <summary>
        /// Both children are assigned in Initialize, which has to run before this is queried.
        /// </summary>
        protected override bool CanNextPage()
        {
            return CustomizeTemplateVM.CustomizeDataSourcesVM.IsValid
                      && CustomizeTemplateVM.CustomizeTimeRangeVM.IsValid;
        }
        #endregion

        #region Private methods

        /// <summary>
        /// Flattens the providers of every registered source and takes the first whose Id equals
        /// the template's DataProviderId. A missing provider or null Capabilities yields None.
        /// </summary>
        private DataProviderCapabilities GetDataProviderCapabilities(ChartTemplate chartTemplate)
        {
            return DataProviderFactory.Instance.Sources
                                      .SelectMany(s => s.DataProviders)
                                      .FirstOrDefault(dp => dp.Id == chartTemplate.DataProviderId)
                                     ?.Capabilities
                ?? DataProviderCapabilities.None;
        }
        #endregion

        #region Event handlers

        /// <summary>
        /// Without this relay, the command's CanExecute would not be re-queried when either child's
        /// validity changes. Other property names are ignored.
        /// </summary>
        private void CheckIsValid(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(CustomizeDataSourcesViewModel.IsValid)
             || e.PropertyName == nameof(CustomizeTimeRangeViewModel.IsValid))
            {
                NextPageCommand.NotifyCanExecuteChanged();
            }
        }

        /// <summary>
        /// Reports true until Initialize resolves the provider's capabilities.
        /// </summary>
        public bool HasHistoricalData { get; private set; } = true;
        #endregion
    }
}
