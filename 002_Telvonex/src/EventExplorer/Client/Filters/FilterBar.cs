/*
 * Builds a single row of filter controls for the search screen and turns the events of the child
 * controls into two events of its own. The time range control's ApplyFilter becomes RefreshSearch,
 * because a new range needs new data. The camera control can raise either event. Text, direction
 * and list changes raise only ApplyFilter. The search screen reads the current choices through the
 * read-only properties when it handles these events.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Telvonex.EventExplorer.Properties;
using Telvonex.OptimizerCommon.Administration.ListManagement.LicensePlate;
using Telvonex.OptimizerCommon.UI;
using VideoOS.Platform;

namespace Telvonex.EventExplorer.Client.Filters
{
    /// <summary>
    /// The search screen's filter row: time range, cameras, plate text, direction and plate lists.
    /// A new time range or a new camera asks for a new search (RefreshSearch); the other choices
    /// only filter the results (ApplyFilter).
    /// </summary>
    internal class FilterBar : UserControl, ISupportTheme
    {
        private readonly SearchTimeRangeControl timeRangeControl = new SearchTimeRangeControl();
        private readonly CameraSelectionControl cameraSelectionControl = new CameraSelectionControl();
        private readonly TextBox searchTextBox = new TextBox { Width = 150 };
        private readonly ComboBox directionComboBox = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 90 };
        private readonly ListSelectionControl listSelectionControl = new ListSelectionControl();

        public FilterBar()
        {
            // Each entry pairs a Direction with its display text; Direction unboxes the Key of the
            // selected entry.
            this.directionComboBox.Items.AddRange(new object[]
            {
                new KeyValuePair<Direction, string>(Direction.Any, Resources.LpDirectionAny),
                new KeyValuePair<Direction, string>(Direction.In, Resources.LpDirectionIn),
                new KeyValuePair<Direction, string>(Direction.Out, Resources.LpDirectionOut),
                new KeyValuePair<Direction, string>(Direction.Unknown, Resources.LpDirectionUnknown),
            });
            // The combo box shows the pair's Value text.
            this.directionComboBox.DisplayMember = "Value";
            // Any is selected before the handlers are attached, so no ApplyFilter fires during
            // construction. As the list is DropDownList, Direction always has an entry to read
            // after this.
            this.directionComboBox.SelectedIndex = 0;
            this.listSelectionControl.Init(new ListSelectionWindow());

            // WrapContents false keeps every control on one row.
            var row = new FlowLayoutPanel { Dock = DockStyle.Fill, WrapContents = false, AutoSize = true };
            foreach (Control control in new Control[] { this.timeRangeControl, this.cameraSelectionControl, this.searchTextBox, this.directionComboBox, this.listSelectionControl })
            {
                // A 6-pixel right margin spaces the controls apart.
                control.Margin = new Padding(0, 0, 6, 0);
                row.Controls.Add(control);
            }

            this.Controls.Add(row);

            // A new time range asks for a new search, not just a filter pass.
            this.timeRangeControl.ApplyFilter += (o, e) => this.RefreshSearch?.Invoke(this, EventArgs.Empty);
            this.cameraSelectionControl.RefreshSearch += (o, e) => this.RefreshSearch?.Invoke(this, EventArgs.Empty);
            this.cameraSelectionControl.ApplyFilter += this.RaiseApplyFilter;
            this.searchTextBox.TextChanged += this.RaiseApplyFilter;
            this.directionComboBox.SelectedIndexChanged += this.RaiseApplyFilter;
            // Each forwarded event is raised again with the bar as sender and empty arguments.
            this.listSelectionControl.ApplyFilter += this.RaiseApplyFilter;
        }

        public event EventHandler ApplyFilter;

        public event EventHandler RefreshSearch;

        public string SearchText => this.searchTextBox.Text;

        public IEnumerable<Item> MetadataItems => this.cameraSelectionControl.SelectedMetadataDevices;

        public Direction Direction => ((KeyValuePair<Direction, string>)this.directionComboBox.SelectedItem).Key;

        public IEnumerable<LicensePlateListType> SelectedTypes => this.listSelectionControl.SelectedTypes;

        public IEnumerable<Guid> SelectedSites => this.listSelectionControl.SelectedSites;

        public bool FilterOnLists => this.listSelectionControl.IsActive;

        public TimeRangeItem TimeRangeItem => this.timeRangeControl.LastSelected;

        /// <summary>
        /// True only when the last picked time range is of type Live.
        /// </summary>
        public bool IsLive => this.TimeRangeItem.Type == SearchTimeRange.Live;

        public void SetViewItemManager(ExplorerWorkSpaceViewItemManager viewItemMgr)
        {
            // The camera control takes the view item manager from here; the bar does not keep it.
            this.cameraSelectionControl.Init(viewItemMgr);
        }

        public void ApplyTheme(Theme theme)
        {
            this.BackColor = theme.BackColor;
            this.ForeColor = theme.ForeColor;
            // The bar's colours carry on to child controls that set none of their own; the list
            // control gets the theme passed on as well.
            this.listSelectionControl.ApplyTheme(theme);
        }

        private void RaiseApplyFilter(object sender, EventArgs e) => this.ApplyFilter?.Invoke(this, EventArgs.Empty);
    }
}
