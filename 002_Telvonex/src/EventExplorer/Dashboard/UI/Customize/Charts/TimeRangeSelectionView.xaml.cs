/*
 * Code-behind for a time range view that passes a date-time range picker's Apply and Cancel events
 * and a hyperlink click on to the CustomizeTimeRangeViewModel held in the DataContext. Each
 * handler does nothing when the DataContext is null or of any other type, so the view itself
 * stores no state.
 */
using Telvonex.EventExplorer.Dashboard.ViewModels.Customize.Charts;
using Telvonex.OptimizerCommon.UI.Wpf.Controls;
using Telvonex.OptimizerCommon.UI.Wpf.Controls.Time;
using Telvonex.OptimizerCommon.Util.Data;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Telvonex.EventExplorer.Dashboard.UI.Customize.Charts
{
    /// <summary>
    /// Interaction logic for TimeRangeSelectionView.xaml
    /// </summary>
    public partial class TimeRangeSelectionView : UserControl
    {
        public TimeRangeSelectionView()
        {
            this.InitializeComponent();
        }


        #region Handlers

        /// <summary>
        /// The range is copied into AbsoluteTimeRangeLocal before ApplyAbsoluteTimeRange is called,
        /// so the view model already holds the picker's values when it applies them.
        /// </summary>
        void DateTimeRangePicker_Apply(object sender, EventArgs e)
        {
            if (this.DataContext is CustomizeTimeRangeViewModel vm)
            {
                // The cast assumes this handler is only wired to a DateTimeRangePicker; any other
                // sender throws InvalidCastException.
                var picker = (DateTimeRangePicker)sender;
                vm.AbsoluteTimeRangeLocal = new TimeRange(picker.From, picker.To);
                vm.ApplyAbsoluteTimeRange();
            }
        }
        /// <summary>
        /// Cancel leaves AbsoluteTimeRangeLocal untouched and leaves the rest to the view model.
        /// </summary>
        void DateTimeRangePicker_Cancel(object sender, EventArgs e)
        {
            if (this.DataContext is CustomizeTimeRangeViewModel vm)
            {
                vm.CancelAbsoluteTimeRange();
            }
        }

        void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            if (this.DataContext is CustomizeTimeRangeViewModel vm)
            {
                // Going through the VM allows proper behavior when coming from the
                // absolute time range input too.
                vm.IsTimeRangePopupOpen = true; 
            }

        }

        #endregion

    }
}
