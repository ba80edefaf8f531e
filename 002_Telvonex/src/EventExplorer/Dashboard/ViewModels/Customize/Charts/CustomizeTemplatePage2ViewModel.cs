using Telvonex.EventExplorer.Dashboard.Data.Charts;
using Telvonex.EventExplorer.Dashboard.Templates;

namespace Telvonex.EventExplorer.Dashboard.ViewModels.Customize.Charts
{
    /// <summary>
    /// The view model for the second page in the template customization side panel.
    /// </summary>
    internal class CustomizeTemplatePage2ViewModel: SidePanelPageViewModel
    {
        #region Constructors and initialization
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="customizeTemplateVM">The parent CustomizeTemplateViewModel.</param>
        public CustomizeTemplatePage2ViewModel(CustomizeTemplateViewModel customizeTemplateVM)
        {
            CustomizeTemplateVM = customizeTemplateVM;
        }

        public override bool HasApplyButton => true;

        public override bool HasCancelButton => true;

        public override bool HasPreviousPageButton => true;

        public CustomizeTemplateViewModel CustomizeTemplateVM { get; private set; }

        public ChartComponent PrimaryComponent { get; private set; }
        #endregion

        #region Public methods
        /// <summary>
        /// Initializes the view model.
        /// </summary>
        /// <param name="chartDescription">The ChartDescription of the chart being edited.</param>
        /// <param name="chartTemplateVM">The view model of the chart template being customized.</param>
        public void Initialize(ChartDescription chartDescription,
                               ChartTemplateViewModel chartTemplateVM)
        {
            // PrimaryComponent is set before the child view models are built, for views that bind
            // to it.
            PrimaryComponent = chartTemplateVM.PrimaryComponent;
            
            //Set initial view model values
            CustomizeTemplateVM.AdminNotes = chartTemplateVM.Template.AdminNotes
                                          ?? chartTemplateVM.Template.DefaultInfoText
                                          ?? string.Empty;

            // CustomizeTextsViewModel reads CustomizeTemplateVM.CustomizeFilterVM to build default
            // texts. Page 1's Initialize must therefore have run first, or that lookup throws on
            // null.
            CustomizeTemplateVM.CustomizeTextsVM =
                new CustomizeTextsViewModel(chartTemplateVM,
                                            CustomizeTemplateVM,
                                            chartDescription);

            CustomizeTemplateVM.CustomizeChartSizeVM =
                new CustomizeChartSizeViewModel(chartTemplateVM,
                                                chartDescription);
        }
        #endregion
    }
}
