/*
 * Passes the dashboard toolbar's date-time range picker choices to the time selection held by the
 * main view model. Apply stores the picker's From and To as the absolute local range, then applies
 * and selects it. Cancel only asks the time selection to cancel. Both handlers do nothing unless
 * the DataContext is a MainViewModel. Both report any exception to the tracker instead of letting
 * it escape the event.
 */
using Telvonex.EventExplorer.Dashboard.ViewModels;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Controls;
using Telvonex.OptimizerCommon.UI.Wpf.Controls.Time;
using Telvonex.OptimizerCommon.Util.Data;
using Telvonex.OptimizerCommon.Tracking;

namespace Telvonex.EventExplorer.Dashboard.UI
{
    public partial class DashboardToolbar : UserControl
    {
        public DashboardToolbar()
        {
            InitializeComponent();
        }

        private void DateTimeRangePicker_Apply(object sender, EventArgs e)
        {
            try
            {
                if (this.DataContext is MainViewModel mvm)
                {
                    // The cast assumes the event comes from a DateTimeRangePicker; any other
                    // sender fails here and is handled by the catch below.
                    var picker = (DateTimeRangePicker)sender;
                    // The range is stored before the apply call, so the apply step runs after the
                    // time selection has the picker's new values.
                    mvm.TimeSelectionVM.AbsoluteTimeRangeLocal = new TimeRange(picker.From, picker.To);
                    mvm.TimeSelectionVM.ApplyAndSelectAbsoluteTimeRange();
                }
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex, null, null, null);
            }
        }

        private void DateTimeRangePicker_Cancel(object sender, EventArgs e)
        {
            try
            {
                if (this.DataContext is MainViewModel mvm)
                {
                    mvm.TimeSelectionVM.CancelAbsoluteTimeRange();
                }
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex, null, null, null);
            }
        }
    }
}
