using Telvonex.EventExplorer.Dashboard.Templates;
using Telvonex.EventExplorer.Properties;
using CommunityToolkit.Mvvm.ComponentModel;
using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace Telvonex.EventExplorer.Dashboard.ViewModels.Customize.Charts
{
    /// <summary>
    /// View model for the panel with filter options for a ChartTemplate.
    /// </summary>
    internal class CustomizeFilterViewModel : ObservableObject
    {
        #region Private properties
        private FilterOptionViewModel selectedFilterOptionVM;
        #endregion

        #region Public properties
        public ObservableCollection<FilterOptionViewModel> FilterOptionVMs { get; } =
            [];
        #endregion

        #region Constructors and initialization
        public CustomizeFilterViewModel(
            ChartTemplateViewModel templateVM,
            ChartDescription chartDescription)
        {
            //Create collection of the filter option view models
            if ((templateVM.Template.FilterOptions?.Count ?? 0) > 0)
            {
                // The null-forgiving operator is backed by the count check above, which treats a
                // null list as empty.
                foreach (FilterOption filterOption in templateVM.Template.FilterOptions!)
                    FilterOptionVMs.Add(new FilterOptionViewModel(filterOption));

                // The title is only set when there are options; with none it stays null and the
                // list is hidden by ShowFilterList.
                FilterOptionsTitle = templateVM.Template.FilterOptionsTitle
                                  ?? Properties.Resources.DashboardEditFiltersLabel;
            }

            //Select the initial filter option
            Guid savedId = chartDescription.FilterTemplateId;
            // This falls back to the first option when the saved id no longer matches any option,
            // and to null when the template has no options. A Guid of default then comes back from
            // SelectedFilterId.
            SelectedFilterOptionVM =
                FilterOptionVMs.FirstOrDefault(f => f.FilterOption.Id == savedId)
             ?? FilterOptionVMs.FirstOrDefault();
        }
        #endregion

        #region Public properties
        /// <summary>
        /// Gets the title used for filter options.
        /// </summary>
        public string FilterOptionsTitle { get; }

        /// <summary>
        /// Gets or sets the ViewModel of the FilterOption shown when creating or editing a dashboard chart.
        /// </summary>
        public FilterOptionViewModel SelectedFilterOptionVM
        {
            get => selectedFilterOptionVM;
            set => SetProperty(ref selectedFilterOptionVM, value);
        }

        /// <summary>
        /// Gets the Id of the <see cref="FilterOption"/> selected to apply to the ChartTemplate.
        /// </summary>
        public Guid SelectedFilterId => SelectedFilterOptionVM?.FilterOption?.Id ?? default;

        /// <summary>
        /// Gets whether or not to show the Filter list in the UI.
        /// </summary>
        public bool ShowFilterList => FilterOptionVMs.Count > 0;
        #endregion
    }
}
