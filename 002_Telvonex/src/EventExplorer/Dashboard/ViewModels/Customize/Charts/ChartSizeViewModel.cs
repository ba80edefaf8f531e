using Telvonex.EventExplorer.Dashboard.Data.Charts;
using Telvonex.EventExplorer.Dashboard.Templates;
using CommunityToolkit.Mvvm.ComponentModel;

namespace Telvonex.EventExplorer.Dashboard.ViewModels.Customize.Charts
{
    /// <summary>
    /// View model for a <see cref="ChartSize"/>.
    /// </summary>
    internal class ChartSizeViewModel: ObservableObject
    {
        #region Private properties
        /// <summary>
        /// Gets the underlying model object .
        /// </summary>
        public ChartSize ChartSize { get; }


        /// <summary>
        /// Selection state lives on each item, and the owning view model keeps it exclusive.
        /// </summary>
        private bool isSelected;
        #endregion

        #region Constructors and initialization
        public ChartSizeViewModel(ChartSize chartSize)
        {
            ChartSize = chartSize;
        }
        #endregion

        #region Public properties and methods
        public ChartSizeKind Kind => ChartSize.Kind;

        /// <summary>
        /// A new description is created on each read, carrying only the kind.
        /// </summary>
        public ChartSizeDescription ChartSizeDescription => new ChartSizeDescription(ChartSize.Kind);

        /// <summary>
        /// Gets or sets a flag that indicates whether or not the instance is selected.
        /// </summary>
        public bool IsSelected
        {
            get => isSelected;
            set => SetProperty(ref isSelected, value);
        }
        #endregion
    }
}
