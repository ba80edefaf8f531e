/*
 * A user control whose split button offers preset search time ranges and a custom range. The
 * chosen TimeRangeItem lives in a static field shared by every instance, and the constructor
 * reuses that very object as its menu entry, so custom start and end times survive a new control.
 * Two context menus take turns on the button: the preset menu and a menu hosting a date-time
 * picker. Choosing Custom swaps in and shows the picker menu; closing it swaps the preset menu
 * back. Applying the picker writes UTC times into LastSelected and raises ApplyFilter, as does
 * choosing a different preset.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Telvonex.EventExplorer.Properties;
using Telvonex.OptimizerCommon.Metadata;
using Telvonex.OptimizerCommon.Tracking;
using Telvonex.OptimizerCommon.UI;
using Telvonex.OptimizerCommon.UI.Controls;
using Telvonex.OptimizerCommon.UI.Util;

namespace Telvonex.EventExplorer.Client.Filters
{
    /// <summary>
    /// Allows the user to specify the time range to include in the search.
    /// </summary>
    internal partial class SearchTimeRangeControl : UserControl
    {
        private readonly ToolStripDateTimePicker timeRangePicker;
        private readonly ContextMenuStrip customTimeRangeContextMenu = new ContextMenuStrip();
        private ContextMenuStrip timeRangeSelectionContextMenu = new ContextMenuStrip();
        private TimeRangeItem searchTimeRange;
        /// <summary>
        /// Static, so the last chosen range, including its custom times, is shared by all
        /// instances.
        /// </summary>
        private static TimeRangeItem lastSelectedTimeRange = null;
        
        public SearchTimeRangeControl()
        {
            this.InitializeComponent();

            // Add search options to the menu
            Dictionary<SearchTimeRange, string> searchTimeRangeTypes = new Dictionary<SearchTimeRange, string>
            {
                { SearchTimeRange.Live, Resources.TimeRangeLive },
                { SearchTimeRange.Hour, Resources.TimeRangeHour },
                { SearchTimeRange.Day, Resources.TimeRangeDay },
                { SearchTimeRange.Week, Resources.TimeRangeWeek },
                { SearchTimeRange.Month, Resources.TimeRangeMonth },
                { SearchTimeRange.Year, Resources.TimeRangeYear },
                { SearchTimeRange.Custom, Resources.TimeRangeCustom }
            };

            foreach (KeyValuePair<SearchTimeRange, string> searchTimeRangeType in searchTimeRangeTypes)
            {
                // Reusing the stored object keeps one TimeRangeItem per type, so edits to its
                // times show in this menu.
                TimeRangeItem timeRange = (this.LastSelected?.Type == searchTimeRangeType.Key) ? this.LastSelected : new TimeRangeItem(searchTimeRangeType.Key, searchTimeRangeType.Value);
                this.dateTimeRangeButton.AddMenuOption(timeRange.ToString(), this.TimeRangeItem_Click, timeRange);
            }

            // Capture the context menu after selection options have been added.
            this.timeRangeSelectionContextMenu = this.dateTimeRangeButton.ContextMenuStrip;
            // With nothing chosen yet, defaults to the TimeRangeItem tagged on the menu's second
            // item; this assumes the menu has at least two items.
            this.LastSelected = this.LastSelected ?? this.timeRangeSelectionContextMenu.Items[1].Tag as TimeRangeItem;
            // The first dictionary label is used only when no TimeRangeItem could be found.
            this.dateTimeRangeButton.Text = (this.LastSelected != null) ?
                this.LastSelected?.ToString() :
                searchTimeRangeTypes.FirstOrDefault().Value;
            this.dateTimeRangeButton.Click += this.DateTimeRangeButton_Click;

            // A picker for custom search time range.
            this.timeRangePicker = new ToolStripDateTimePicker();
            this.timeRangePicker.Picker.OnApply += this.Picker_OnApply;
            // Cancel only hides the open strip; the Closing handler below then restores the preset
            // menu.
            this.timeRangePicker.Picker.OnCancel += (o, e) => this.dateTimeRangeButton.ContextMenuStrip.Hide();
            this.customTimeRangeContextMenu = new ContextMenuStrip() { ShowImageMargin = false, Renderer = ThemeToolStripRenderer.Create() };
            // Restoring the preset menu on close makes the next drop-down show presets, not the
            // picker.
            this.customTimeRangeContextMenu.Closing += (o, e) => this.dateTimeRangeButton.ContextMenuStrip = this.timeRangeSelectionContextMenu;
            this.customTimeRangeContextMenu.Items.Add(this.timeRangePicker);
            
            // Width is pinned to the preset menu's width and height to 25, so the control does not
            // resize with the label text.
            this.MinimumSize = new System.Drawing.Size(this.timeRangeSelectionContextMenu.Width, 25);
            this.MaximumSize = new System.Drawing.Size(this.timeRangeSelectionContextMenu.Width, 25);
        }
        
        public event EventHandler ApplyFilter;

        public TimeRangeItem LastSelected
        {
            get => lastSelectedTimeRange;
            private set => lastSelectedTimeRange = value;
        }

        private void ShowCustomTimeRangeSelection()
        {
            this.dateTimeRangeButton.ContextMenuStrip = this.customTimeRangeContextMenu;
            // Caps the picker menu at the picker's size plus a 20 pixel margin each way.
            this.customTimeRangeContextMenu.MaximumSize = new Size(this.timeRangePicker.Width + 20, this.timeRangePicker.Height + 20);
            this.dateTimeRangeButton.ContextMenuStrip?.Show(this.dateTimeRangeButton, new Point(0, this.dateTimeRangeButton.Height), ToolStripDropDownDirection.BelowRight);
        }

        private void ShowTimeRangeOptions() => this.dateTimeRangeButton.ContextMenuStrip = this.timeRangeSelectionContextMenu;

        private void TimeRangeItem_Click(object sender, EventArgs e)
        {
            try
            {
                TimeRangeItem searchItem = (sender as ToolStripMenuItem).Tag as TimeRangeItem;
                if (searchItem != null)
                {
                    this.dateTimeRangeButton.Text = searchItem.Label;

                    // Compared by reference: clicking the item already chosen in this instance
                    // raises nothing; searchTimeRange starts null, so the first click always
                    // raises ApplyFilter, including for Custom before the picker applies.
                    TimeRangeItem previousSearchTimeRange = this.searchTimeRange;
                    this.searchTimeRange = searchItem;
                    this.LastSelected = searchItem;
                    if (searchItem.Type == SearchTimeRange.Custom)
                    {
                        this.ShowCustomTimeRangeSelection();
                    }
                    else
                    {
                        this.ShowTimeRangeOptions();
                    }

                    if (previousSearchTimeRange != this.searchTimeRange)
                    {
                        this.ApplyFilter?.Invoke(sender, e);
                    }
                }
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex);
            }
        }

        private void DateTimeRangeButton_Click(object sender, EventArgs e)
        {
            try
            {
                // The dropdown items are not refreshed for a right click.
                // Coerce a left click to display the context menu to refresh the menu.
                if (e is MouseEventArgs mouseArgs && mouseArgs.Button != MouseButtons.Right)
                {
                    // The custom picker menu may still be attached, so the preset menu is restored
                    // before showing.
                    this.ShowTimeRangeOptions();
                    this.dateTimeRangeButton.ContextMenuStrip?.Show(this.dateTimeRangeButton, new Point(0, this.dateTimeRangeButton.Height), ToolStripDropDownDirection.BelowRight);
                }
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex);
            }
        }

        private void Picker_OnApply(object sender, EventArgs e)
        {
            try
            {
                // LastSelected is the Custom item here, since choosing Custom stored it; times are
                // saved as UTC.
                this.LastSelected.StartTime = this.timeRangePicker.Picker.StartDate.ToUniversalTime();
                this.LastSelected.EndTime = this.timeRangePicker.Picker.EndDate.ToUniversalTime();
                this.dateTimeRangeButton.ContextMenuStrip.Hide();
                this.ApplyFilter.Invoke(sender, e);
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex);
            }
        }
    }
}
