/*
 * Shows a split button whose drop-down lists preset time ranges plus a Custom entry, and raises
 * OnApplyFilter when the chosen range changes or a custom range is applied. Picking a preset sets
 * the button text and records the item as both this control's range and the shared last selection.
 * Picking Custom, or left-clicking the button, swaps the button's context menu for a second menu
 * that hosts a date-time picker. Applying the picker writes UTC start and end times onto the
 * Custom item, and closing that menu swaps the preset menu back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Telvonex.OptimizerCommon.Tracking;
using Telvonex.OptimizerCommon.UI;

namespace Telvonex.EventExplorer.Client.SearchTime
{
    partial class SearchTimeRangeControl : UserControl
    {
        /// <summary>
        /// Static, so every instance shares it; the constructor reuses this object as the menu
        /// entry of its type, which carries its label and custom times into new instances.
        /// </summary>
        private static TimeRangeItem lastSelectedTimeRange;
        private readonly ToolStripDateTimePicker timeRangePicker;
        /// <summary>
        /// Starts null, so the first menu pick always counts as a change and raises OnApplyFilter.
        /// </summary>
        private TimeRangeItem searchTimeRange;
        private readonly ContextMenuStrip timeRangeSelectionContextMenu = new ContextMenuStrip();
        private readonly ContextMenuStrip customTimeRangeContextMenu = new ContextMenuStrip();

        public SearchTimeRangeControl()
        {
            InitializeComponent();
            var dateRangeMenuItems = new Dictionary<SearchTimeRange, string>
            {
                { SearchTimeRange.Live, Properties.Resources.TimeRangeLive },
                { SearchTimeRange.Hour, Properties.Resources.TimeRangeHour },
                { SearchTimeRange.Day, Properties.Resources.TimeRangeDay },
                { SearchTimeRange.Week, Properties.Resources.TimeRangeWeek },
                { SearchTimeRange.Month, Properties.Resources.TimeRangeMonth },
                { SearchTimeRange.Year, Properties.Resources.TimeRangeYear },
                { SearchTimeRange.Custom, Properties.Resources.TimeRangeCustom }
            };
            foreach (var menuItem in dateRangeMenuItems)
            {
                // Reuses the last selected object for its matching type so its times survive;
                // every other type gets a fresh item with default start and end times.
                var item = LastSelected?.Type == menuItem.Key ? LastSelected : new TimeRangeItem(menuItem.Key, menuItem.Value, default(DateTime), default(DateTime));
                dateTimeRangeButton.AddMenuOption(item.ToString(), TimeRangeItem_Click, item);
            }
            // Keeps the menu filled by AddMenuOption so it can be restored after the custom menu
            // has been swapped in.
            timeRangeSelectionContextMenu = dateTimeRangeButton.ContextMenuStrip;

            // With no earlier selection, defaults to the tag of the second menu entry (Items[1]).
            LastSelected = LastSelected ?? timeRangeSelectionContextMenu.Items[1].Tag as TimeRangeItem;
            // Falls back to the first dictionary label only when no TimeRangeItem could be found.
            dateTimeRangeButton.Text = LastSelected != null ? LastSelected?.ToString() : dateRangeMenuItems.FirstOrDefault().Value;
            dateTimeRangeButton.Click += DateTimeRangeButton_Click;
            timeRangePicker = new ToolStripDateTimePicker();
            timeRangePicker.Picker.OnApply += Picker_OnApply;
            // Cancel only hides the menu; the Closing handler below then restores the preset menu.
            timeRangePicker.Picker.OnCancel += (o, e) => dateTimeRangeButton.ContextMenuStrip.Hide();
            customTimeRangeContextMenu = new ContextMenuStrip
            {
                ShowImageMargin = false,
                Renderer = OptimizerCommon.UI.Util.ThemeToolStripRenderer.Create()
            };
            // Swapping back on close means the next drop-down shows the presets again, not the
            // picker.
            customTimeRangeContextMenu.Closing += (o, e) => dateTimeRangeButton.ContextMenuStrip = timeRangeSelectionContextMenu;
            customTimeRangeContextMenu.Items.Add(timeRangePicker);
            // Width is locked to the preset menu's width and height to 25 px, so the control does
            // not resize with the label text.
            MinimumSize = new System.Drawing.Size(timeRangeSelectionContextMenu.Width, 25);
            MaximumSize = new System.Drawing.Size(timeRangeSelectionContextMenu.Width, 25);
        }

        /// <summary>
        /// The sender is either the clicked menu item or the picker.
        /// </summary>
        public event EventHandler OnApplyFilter;

        public TimeRangeItem LastSelected
        {
            get
            {
                return lastSelectedTimeRange;
            }
            private set
            {
                lastSelectedTimeRange = value;
            }
        }

        /// <summary>
        /// Caps the custom menu at the picker's size plus 20 px and opens it just below the
        /// button's left edge.
        /// </summary>
        private void ShowCustomTimeRangeSelection()
        {
            dateTimeRangeButton.ContextMenuStrip = customTimeRangeContextMenu;
            customTimeRangeContextMenu.MaximumSize = new System.Drawing.Size(timeRangePicker.Width + 20, timeRangePicker.Height + 20);
            dateTimeRangeButton.ContextMenuStrip?.Show(dateTimeRangeButton, new System.Drawing.Point(0, dateTimeRangeButton.Height), ToolStripDropDownDirection.BelowRight);
        }

        private void ShowTimeRangeOptions()
        {
            this.dateTimeRangeButton.ContextMenuStrip = timeRangeSelectionContextMenu;
        }

        /// <summary>
        /// Shared handler for every preset entry; the entry's Tag holds its TimeRangeItem.
        /// </summary>
        private void TimeRangeItem_Click(object sender, EventArgs e)
        {
            try
            {
                var item = (sender as ToolStripMenuItem).Tag as TimeRangeItem;
                if (item != null)
                {
                    dateTimeRangeButton.Text = item.Label;
                    var prevRange = searchTimeRange;
                    searchTimeRange = item;
                    LastSelected = item;
                    if (item.Type == SearchTimeRange.Custom)
                    {
                        ShowCustomTimeRangeSelection();
                    }
                    else
                    {
                        ShowTimeRangeOptions();
                    }
                    // Re-picking the entry that is already current changes nothing, so the filter
                    // is not re-applied.
                    if (prevRange != searchTimeRange)
                    {
                        OnApplyFilter?.Invoke(sender, e);
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged through the tracker rather than escaping the UI event
                // handler.
                Tracker.Instance.TrackException(ex, null, null, null);
            }
        }

        private void DateTimeRangeButton_Click(object sender, EventArgs e)
        {
            try
            {
                // Clicks that do not carry MouseEventArgs, such as keyboard activation, fail this
                // check and open nothing.
                var mouseArgs = e as MouseEventArgs;
                // Only display the custom dateTime picker when not right-clicking.
                if (mouseArgs != null && mouseArgs.Button != MouseButtons.Right)
                {
                    ShowCustomTimeRangeSelection();
                }
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex, null, null, null);
            }
        }

        private void Picker_OnApply(object sender, EventArgs e)
        {
            try
            {
                // Looks up the Custom entry by its tag in the preset menu, so applied times land
                // on the object that the menu and LastSelected share.
                var customItem = timeRangeSelectionContextMenu.Items.OfType<ToolStripItem>().Select(i => i.Tag as TimeRangeItem).FirstOrDefault(i => i?.Type == SearchTimeRange.Custom) ?? LastSelected;
                LastSelected = customItem;
                searchTimeRange = customItem;
                dateTimeRangeButton.Text = customItem.Label;
                // ToUniversalTime treats a DateTime of Unspecified kind as local time before
                // converting it.
                LastSelected.StartTime = timeRangePicker.Picker.StartDate.ToUniversalTime();
                LastSelected.EndTime = timeRangePicker.Picker.EndDate.ToUniversalTime();
                dateTimeRangeButton.ContextMenuStrip.Hide();
                // Raised on every apply, even when the dates are unchanged.
                OnApplyFilter.Invoke(sender, e);
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex, null, null, null);
            }
        }
    }
}
