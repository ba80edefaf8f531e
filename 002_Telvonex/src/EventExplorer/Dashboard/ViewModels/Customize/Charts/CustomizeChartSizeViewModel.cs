using Telvonex.EventExplorer.Dashboard.Data.Charts;
using Telvonex.EventExplorer.Dashboard.Templates;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Telvonex.OptimizerCommon.Tracking;

namespace Telvonex.EventExplorer.Dashboard.ViewModels.Customize.Charts
{
    /// <summary>
    /// View model for the <see cref="CustomizeChartSizeControl"/> panel.
    /// </summary>
    internal class CustomizeChartSizeViewModel: ObservableObject
    {
        #region Private properties

        private bool isActive;
        #endregion

        #region Public properties
        public ObservableCollection<ChartSizeViewModel> ChartSizeVMs { get; } =
            [];
        #endregion

        #region Constructors and initialization

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="templateVM">The ChartTemplateViewModel for the Template currently being edited.</param>
        /// <param name="chartDescription">The ChartDescription for the Template currently being edited.</param>
        public CustomizeChartSizeViewModel(
            ChartTemplateViewModel templateVM,
            ChartDescription chartDescription)
        {
            //Create the collection of view models
            ChartSizeKind sizes = templateVM.PrimaryComponent.SupportedSizeKinds;
            // Only sizes whose kind flag is set in the primary component's SupportedSizeKinds are
            // offered, in the order of ChartSize.All. If the template's own size kind is not among
            // them, DefaultSizeVM is null.
            foreach (ChartSize size in ChartSize.All.Where(cs => sizes.HasFlag(cs.Kind)))
                ChartSizeVMs.Add(new ChartSizeViewModel(size));

            //Get the initial size of the template
            ChartSizeKind templateSize = chartDescription.Size.Kind != ChartSizeKind.Undefined
                                             ? chartDescription.Size.Kind
                                             : templateVM.SizeKind;

            //Initialize the properties
            DefaultSizeVM = ChartSizeVMs.FirstOrDefault(cs => cs.Kind == templateVM.SizeKind);
            // A saved size of Undefined means the chart follows the template size, so the custom
            // size switch starts off. In that case the template size is still preselected, so
            // turning the switch on shows a sensible choice.
            IsActive      = chartDescription.Size.Kind != ChartSizeKind.Undefined;

            //Select the initial size
            foreach (ChartSizeViewModel vm in ChartSizeVMs)
                vm.IsSelected = vm.Kind == templateSize;
        }
        #endregion

        #region Public properties
        /// <summary>
        /// Gets the default size ViewModel belonging to the template itself.
        /// </summary>
        public ChartSizeViewModel DefaultSizeVM { get; }

        /// <summary>
        /// Gets or sets a flag that indicates if a custom size should be used instead of the default template size.
        /// </summary>
        public bool IsActive
        {
            get => isActive;
            set => SetProperty(ref isActive, value);
        }

        /// <summary>
        /// Gets the ICommand to select a chart size.
        /// </summary>
        public ICommand SelectChartSizeCommand
        {
            // A new RelayCommand is built on each get, so bindings that read it more than once get
            // different instances.
            get => new RelayCommand<ChartSizeViewModel>(
                item =>
                {
                    try
                    {
                        // Selection is exclusive: clearing every other item here keeps exactly one
                        // selected. Passing null or an item not in the list leaves none selected.
                        foreach (ChartSizeViewModel vm in ChartSizeVMs)
                            vm.IsSelected = vm == item;

                        // SelectedChartSizeVM is computed from the IsSelected flags, so it needs
                        // this explicit change notification.
                        OnPropertyChanged(nameof(SelectedChartSizeVM));
                    }
                    catch (Exception e)
                    {
                        Tracker.Instance.TrackException(e);
                    }
                });
        }

        /// <summary>
        /// Gets the selected chart size view model.
        /// </summary>
        public ChartSizeViewModel SelectedChartSizeVM
        {
            get
            {
                // While inactive, this returns a fresh Undefined size rather than the highlighted
                // item. Callers therefore cannot tell which item is highlighted from this value.
                if (!IsActive)
                    return new ChartSizeViewModel(ChartSize.Undefined);

                // This can be null when nothing is selected, for example when the template size is
                // not supported. ChartSizeDescription would then throw on dereference.
                return ChartSizeVMs.FirstOrDefault(cs => cs.IsSelected);
            }
        }

        /// <summary>
        /// Gets the ChartSizeDescription.
        /// </summary>
        public ChartSizeDescription ChartSizeDescription
        {
            // An empty description stands for "use the template size", mirroring the Undefined
            // check in the constructor.
            get => IsActive
                       ? SelectedChartSizeVM.ChartSizeDescription
                       : new ChartSizeDescription();
        }
        #endregion
    }
}
