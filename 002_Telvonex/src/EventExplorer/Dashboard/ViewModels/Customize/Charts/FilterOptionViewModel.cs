using Telvonex.EventExplorer.Dashboard.Templates;
using CommunityToolkit.Mvvm.ComponentModel;

namespace Telvonex.EventExplorer.Dashboard.ViewModels.Customize.Charts
{
    /// <summary>
    /// View model for a filter option for a ChartTemplate.
    /// </summary>
    internal class FilterOptionViewModel: ObservableObject
    {
        #region Public properties
        /// <summary>
        /// Gets the underlying <see cref="FilterOption"/> model.
        /// </summary>
        public FilterOption FilterOption { get; }
        #endregion

        #region Constructors and initialization
        /// <summary>
        /// This wraps the option without copying it; identity for selection comes from
        /// FilterOption.Id.
        /// </summary>
        public FilterOptionViewModel(FilterOption filterOption)
        {
            FilterOption = filterOption;
        }
        #endregion
    }
}
