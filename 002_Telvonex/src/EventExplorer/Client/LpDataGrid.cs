/*
 * Shows license plate results in a grid, with a notification area above it. SetLpData binds a
 * DataGridViewBindingList<LPResult>, and each ListChanged shows or hides a "list full" bar
 * depending on IsFull. Entering a cell tracks the row's item in ActiveLpResult and raises
 * ActiveChanged. Double-clicking a row, or committing its check box, flips Selected and raises
 * SelectionChanged. Header clicks keep the sort state in two fields that UpdateSortOrderGlyph
 * reads, and open notification bars are kept by message text so ApplyTheme can restyle them too.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Telvonex.EventExplorer.Properties;
using Telvonex.LoggerRegistryConfig;
using Telvonex.OptimizerCommon.Tracking;
using Telvonex.OptimizerCommon.UI;
using Telvonex.OptimizerCommon.UI.Elements;
using Telvonex.OptimizerCommon.UI.Util;
using static Telvonex.OptimizerCommon.UI.Util.TelvonexColors;

namespace Telvonex.EventExplorer.Client
{
    internal class LpDataGrid : UserControl, ISupportTheme
    {
        public LpDataGrid()
        {
            // InitializeComponent must run first because it creates the columns changed below;
            // dateTimePattern is already set because field initializers run before the constructor
            // body.
            InitializeComponent();

            TimeStampUtc.Name = Resources.LpListColumnTitleDateTime;
            licensePlateColumn.Name = Resources.ExportItemLicensePlate;
            DeviceName.Name = Resources.LpListColumnTitleDeviceName;
            // This replaces the designer's "yyyy/MM/dd  HH:mm:ss.fff" format, so times show to the
            // minute.
            TimeStampUtc.DefaultCellStyle.Format = dateTimePattern;
        }

        /// <summary>
        /// The key is the message text itself, so there is at most one bar per distinct message.
        /// </summary>
        private readonly Dictionary<string, NotificationBar> notificationBars =
            new Dictionary<string, NotificationBar>();

        [Localizable(false)]
        private readonly string dateTimePattern = "yyyy-MM-dd HH:mm";

        private DataGridViewHelper dgvHelper = new DataGridViewHelper();

        /// <summary>
        /// Raised only when the entered row's item differs from the previous one, or when an
        /// entered cell has no valid row.
        /// </summary>
        public event EventHandler ActiveChanged;
        public event EventHandler SelectionChanged;

        public LPResult ActiveLpResult { get; private set; }

        /// <summary>
        /// Shared by the header click handler and UpdateSortOrderGlyph; a null column means no
        /// header has been clicked yet.
        /// </summary>
        private ListSortDirection lastSortDirection;
        private DataGridViewColumn lastSortedColumn;

        /// <summary>
        /// A new BindingSource over the list replaces the designer's lPResultBindingSource; the
        /// empty data member binds the list itself.
        /// </summary>
        public void SetLpData(DataGridViewBindingList<LPResult> lpData)
        {
            this.lpData = lpData;
            this.lpData.ListChanged += LpData_ListChanged;
            lpGrid.DataSource = new BindingSource(lpData, string.Empty);
            lpGrid.AutoScrollOffset = new Point(0, 0);
        }

        /// <summary>
        /// Does nothing before the first header click, and leaves the glyph alone until the grid's
        /// handle exists.
        /// </summary>
        public void UpdateSortOrderGlyph()
        {
            if (lastSortedColumn != null)
            {
                SortOrder sortorder = lastSortDirection == ListSortDirection.Ascending ? SortOrder.Ascending : SortOrder.Descending;
                if (lpGrid.IsHandleCreated)
                {
                    lastSortedColumn.HeaderCell.SortGlyphDirection = sortorder;
                }
            }
        }

        private DataGridViewBindingList<LPResult> lpData;

        public void ApplyTheme(Theme theme)
        {
            dgvHelper.ApplyStyles(ref lpGrid, theme, true);
            // Set after the helper runs, so this colour replaces any selection colour the helper
            // assigns.
            lpGrid.DefaultCellStyle.SelectionBackColor = Blue5;

            //We need to apply the theme to the notification bars we've already created as well

            foreach (KeyValuePair<string, NotificationBar> nb in notificationBars)
            {
                nb.Value?.ApplyTheme(theme);
            }
        }

        /// <summary>
        /// Show and hide format the same string from PageSize, so they share a dictionary key. With
        /// a PageSize of 500, both build the LpListFull text with 500 in it, and the later hide
        /// finds the bar the earlier show stored.
        /// </summary>
        private void LpData_ListChanged(object sender, ListChangedEventArgs e)
        {
            if (lpData.IsFull)
            {
                ShowNotification(string.Format(Resources.LpListFull, lpData.PageSize));
            }
            else
            {
                HideNotification(string.Format(Resources.LpListFull, lpData.PageSize));
            }
        }

        private void ShowNotification(string message)
        {
            //We don't want to spam messages if this has already been triggered
            if (!notificationBars.ContainsKey(message))
            {
                //Create a new notification bar with the given message.
                var nb = new NotificationBar(ImageManipulator.Colorize(Resources.Clear_12x12, Grey5))
                {
                    Info = message,
                    Icon = ImageManipulator.Colorize(Resources.Info_16x16, Grey5),
                    BackColor = VideoOS.Platform.ClientControl.Instance.Theme.BackgroundColor,
                    Dock = DockStyle.Fill
                };

                nb?.ApplyTheme(new Theme()
                {
                    //We don't use the UI Theme that much so we manually color the status bar here. 
                    BackColor = VideoOS.Platform.ClientControl.Instance.Theme.BackgroundColor,
                    ForeColor = VideoOS.Platform.ClientControl.Instance.Theme.TextColor
                });

                //Attach an event to the bar remove itself when the close button is clicked
                nb.OnClose += (object o, EventArgs e) => HideNotification(message);

                //Store it, so we can detach it later
                notificationBars.Add(message, nb);

                //Add it to the view
                NotificationBarContainer.ShowNotificationBar(nb);
            }
           
        }

        //Removes a notificationbar with a given ID if one exists
        private void HideNotification(string id)
        {
            // Missing keys are ignored. A bar closed by its button is removed here, so the same
            // message can show again on a later full list.
            if (notificationBars.TryGetValue(id, out var nb))
            {
                NotificationBarContainer.HideNotificationBar(nb);
                notificationBars.Remove(id);
            }
        }

        /// <summary>
        /// Fires for every cell, including moves between columns of one row. The early return keeps
        /// ActiveChanged to real item changes. An out-of-range row index clears the active item and
        /// always raises the event.
        /// </summary>
        private void DataGridView1_CellEnter(object sender, DataGridViewCellEventArgs e)
        {
            try
            {
                if (e.RowIndex >= 0 && e.RowIndex < lpGrid.Rows.Count)
                {
                    var o = lpGrid.Rows[e.RowIndex]?.DataBoundItem as LPResult;
                    if (o == ActiveLpResult) return;
                    ActiveLpResult = o;
                }
                else
                {
                    ActiveLpResult = null;
                }

                ActiveChanged?.Invoke(this, EventArgs.Empty);
            }
            catch (Exception err)
            {
                Tracker.Instance.TrackError("LPV Match Click Error", err);
            }
        }

        private void DataGridView1_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            try
            {
                // Header double-clicks arrive with row index -1.
                if (e.RowIndex < 0)
                    return;

                var row = lpGrid.Rows[e.RowIndex];

                if (!(row.DataBoundItem is LPResult lpResult))
                    return;

                // The bound object is changed directly, so the grid does not repaint the check box
                // by itself.
                lpResult.Selected = !lpResult.Selected;

                // selectedColumn is the check box bound to Selected, so only its cell needs
                // repainting.
                lpGrid.InvalidateCell(row.Cells[selectedColumn.Index]);

                SelectionChanged?.Invoke(this, EventArgs.Empty);
            }
            catch (Exception err)
            {
                Tracker.Instance.TrackException(err);
            }
        }

        /// <summary>
        /// Runs for a DateTime in any column before the cell style's Format is applied. For
        /// example, with Kind Utc and 12:00 on a UTC+2 machine, the cell shows 14:00.
        /// </summary>
        private void DataGridView1_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            try
            {
                var data = e.Value;
                if (data is DateTime dt)
                    e.Value = dt.ToLocalTime();
            }
            catch (Exception ex)
            {
                Log.Error("Error Formatting DateTime Cell", ex);
            }
        }

        private void DataGridView1_CurrentCellDirtyStateChanged(object sender, EventArgs e)
        {
            try
            {
                // Without EndEdit, a check box click stays pending until the cell is left.
                // Committing it at once fires CellValueChanged, which raises SelectionChanged.
                if (lpGrid.IsCurrentCellDirty && lpGrid.CurrentCell.ColumnIndex == selectedColumn.Index)
                {
                    lpGrid.EndEdit();
                }
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex);
            }
        }

        private void DataGridView1_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            try
            {
                // Raised for a value change in any column, not only the check box.
                SelectionChanged?.Invoke(this, EventArgs.Empty);
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex);
            }
        }

        private void DataGridView1_ColumnHeaderMouseClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            try
            {
                var grid = sender as DataGridView;
                if (grid != null)
                {
                    var newColumn = grid.Columns[e.ColumnIndex];
                    // A second click on the same column flips the direction, and a new column
                    // starts ascending. Clicking Time gives ascending, again gives descending,
                    // then clicking Camera gives ascending.
                    if (newColumn == lastSortedColumn)
                    {
                        lastSortDirection = lastSortDirection == ListSortDirection.Ascending ? ListSortDirection.Descending : ListSortDirection.Ascending;
                    }
                    else
                    {
                        lastSortDirection = ListSortDirection.Ascending;
                        lastSortedColumn = newColumn;
                    }
                    grid.Sort(lastSortedColumn, lastSortDirection);

                    UpdateSortOrderGlyph();
                }

            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex);
            }
        }

        /// <summary>
        /// Holds lPResultBindingSource and is disposed in Dispose.
        /// </summary>
        private IContainer components;
        private TableLayoutPanel tableLayoutPanel1;
        private NotificationBarContainer NotificationBarContainer;
        private BindingSource lPResultBindingSource;
        private DataGridView lpGrid;
        private DataGridViewCheckBoxColumn selectedColumn;
        private DataGridViewTextBoxColumn TimeStampUtc;
        private DataGridViewTextBoxColumn licensePlateColumn;
        private DataGridViewTextBoxColumn DirectionString;
        private DataGridViewTextBoxColumn Lists;
        private DataGridViewTextBoxColumn Owners;
        private DataGridViewTextBoxColumn Comments;
        private DataGridViewTextBoxColumn DeviceName;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds a three-row table: the notification container sits hidden in row 0 and sizes
        /// itself, row 1 is empty, and the grid fills row 2. AutoGenerateColumns is off, so only
        /// the eight declared columns appear, each bound to an LPResult property by
        /// DataPropertyName. The grid allows a single full-row selection, and users cannot add or
        /// delete rows.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            var headerCellStyle = new DataGridViewCellStyle();
            var defaultCellStyle = new DataGridViewCellStyle();
            var rowsCellStyle = new DataGridViewCellStyle();
            var timeStampCellStyle = new DataGridViewCellStyle();
            this.tableLayoutPanel1 = new TableLayoutPanel();
            this.lpGrid = new DataGridView();
            this.selectedColumn = new DataGridViewCheckBoxColumn();
            this.TimeStampUtc = new DataGridViewTextBoxColumn();
            this.licensePlateColumn = new DataGridViewTextBoxColumn();
            this.DirectionString = new DataGridViewTextBoxColumn();
            this.Lists = new DataGridViewTextBoxColumn();
            this.Owners = new DataGridViewTextBoxColumn();
            this.Comments = new DataGridViewTextBoxColumn();
            this.DeviceName = new DataGridViewTextBoxColumn();
            this.lPResultBindingSource = new BindingSource(this.components);
            this.NotificationBarContainer = new NotificationBarContainer();
            this.tableLayoutPanel1.SuspendLayout();
            ((ISupportInitialize)this.lpGrid).BeginInit();
            ((ISupportInitialize)this.lPResultBindingSource).BeginInit();
            this.SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.BackColor = Color.Transparent;
            this.tableLayoutPanel1.ColumnCount = 1;
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.tableLayoutPanel1.Controls.Add(this.lpGrid, 0, 2);
            this.tableLayoutPanel1.Controls.Add(this.NotificationBarContainer, 0, 0);
            this.tableLayoutPanel1.Dock = DockStyle.Fill;
            this.tableLayoutPanel1.Location = new Point(0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 3;
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            this.tableLayoutPanel1.Size = new Size(641, 304);
            this.tableLayoutPanel1.TabIndex = 0;
            // 
            // lpGrid
            // 
            this.lpGrid.AllowUserToAddRows = false;
            this.lpGrid.AllowUserToDeleteRows = false;
            this.lpGrid.AllowUserToResizeRows = false;
            this.lpGrid.AutoGenerateColumns = false;
            this.lpGrid.BackgroundColor = SystemColors.Control;
            this.lpGrid.BorderStyle = BorderStyle.None;
            this.lpGrid.CellBorderStyle = DataGridViewCellBorderStyle.None;
            this.lpGrid.ColumnHeadersBorderStyle = DataGridViewHeaderBorderStyle.Single;
            headerCellStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;
            headerCellStyle.BackColor = SystemColors.Control;
            headerCellStyle.Font = new Font("Segoe UI", 9.75F, FontStyle.Regular, GraphicsUnit.Point, 0);
            headerCellStyle.ForeColor = SystemColors.WindowText;
            headerCellStyle.Padding = new Padding(0, 5, 0, 5);
            headerCellStyle.SelectionBackColor = SystemColors.Control;
            headerCellStyle.SelectionForeColor = SystemColors.WindowText;
            headerCellStyle.WrapMode = DataGridViewTriState.True;
            this.lpGrid.ColumnHeadersDefaultCellStyle = headerCellStyle;
            this.lpGrid.ColumnHeadersHeight = 31;
            this.lpGrid.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            this.lpGrid.Columns.AddRange(new DataGridViewColumn[] {
                this.selectedColumn,
                this.TimeStampUtc,
                this.licensePlateColumn,
                this.DirectionString,
                this.Lists,
                this.Owners,
                this.Comments,
                this.DeviceName});
            this.lpGrid.DataSource = this.lPResultBindingSource;
            defaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;
            defaultCellStyle.BackColor = SystemColors.Window;
            defaultCellStyle.Font = new Font("Segoe UI", 9F, FontStyle.Regular, GraphicsUnit.Point, 0);
            defaultCellStyle.ForeColor = SystemColors.ControlText;
            defaultCellStyle.Padding = new Padding(5, 0, 5, 0);
            defaultCellStyle.SelectionBackColor = SystemColors.Highlight;
            defaultCellStyle.SelectionForeColor = SystemColors.HighlightText;
            defaultCellStyle.WrapMode = DataGridViewTriState.False;
            this.lpGrid.DefaultCellStyle = defaultCellStyle;
            this.lpGrid.Dock = DockStyle.Fill;
            this.lpGrid.EnableHeadersVisualStyles = false;
            this.lpGrid.Location = new Point(20, 0);
            this.lpGrid.Margin = new Padding(20, 0, 20, 0);
            this.lpGrid.MultiSelect = false;
            this.lpGrid.Name = "lpGrid";
            this.lpGrid.RowHeadersVisible = false;
            rowsCellStyle.Font = new Font("Segoe UI", 9.75F, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.lpGrid.RowsDefaultCellStyle = rowsCellStyle;
            this.lpGrid.RowTemplate.Height = 26;
            this.lpGrid.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            this.lpGrid.Size = new Size(601, 304);
            this.lpGrid.TabIndex = 17;
            this.lpGrid.CellDoubleClick += new DataGridViewCellEventHandler(this.DataGridView1_CellDoubleClick);
            this.lpGrid.CellEnter += new DataGridViewCellEventHandler(this.DataGridView1_CellEnter);
            this.lpGrid.CellFormatting += new DataGridViewCellFormattingEventHandler(this.DataGridView1_CellFormatting);
            this.lpGrid.CellValueChanged += new DataGridViewCellEventHandler(this.DataGridView1_CellValueChanged);
            this.lpGrid.ColumnHeaderMouseClick += new DataGridViewCellMouseEventHandler(this.DataGridView1_ColumnHeaderMouseClick);
            this.lpGrid.CurrentCellDirtyStateChanged += new EventHandler(this.DataGridView1_CurrentCellDirtyStateChanged);
            // 
            // selectedColumn
            // 
            this.selectedColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
            this.selectedColumn.DataPropertyName = "Selected";
            this.selectedColumn.HeaderText = "";
            this.selectedColumn.MinimumWidth = 28;
            this.selectedColumn.Name = "selectedColumn";
            this.selectedColumn.Resizable = DataGridViewTriState.False;
            this.selectedColumn.SortMode = DataGridViewColumnSortMode.Programmatic;
            this.selectedColumn.ToolTipText = "Select items for export";
            this.selectedColumn.Width = 28;
            // 
            // TimeStampUtc
            // 
            this.TimeStampUtc.AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
            this.TimeStampUtc.DataPropertyName = "TimestampUtc";
            timeStampCellStyle.Format = "yyyy/MM/dd  HH:mm:ss.fff";
            this.TimeStampUtc.DefaultCellStyle = timeStampCellStyle;
            this.TimeStampUtc.HeaderText = "Time";
            this.TimeStampUtc.MinimumWidth = 100;
            this.TimeStampUtc.Name = "TimeStampUtc";
            this.TimeStampUtc.ReadOnly = true;
            this.TimeStampUtc.Resizable = DataGridViewTriState.True;
            this.TimeStampUtc.SortMode = DataGridViewColumnSortMode.Programmatic;
            this.TimeStampUtc.Width = 125;
            // 
            // licensePlateColumn
            // 
            this.licensePlateColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
            this.licensePlateColumn.DataPropertyName = "LicensePlate";
            this.licensePlateColumn.HeaderText = "License plate";
            this.licensePlateColumn.MinimumWidth = 90;
            this.licensePlateColumn.Name = "licensePlateColumn";
            this.licensePlateColumn.ReadOnly = true;
            this.licensePlateColumn.Resizable = DataGridViewTriState.True;
            this.licensePlateColumn.SortMode = DataGridViewColumnSortMode.Programmatic;
            this.licensePlateColumn.Width = 110;
            // 
            // DirectionString
            // 
            this.DirectionString.AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
            this.DirectionString.DataPropertyName = "DirectionString";
            this.DirectionString.HeaderText = "Direction";
            this.DirectionString.Name = "DirectionString";
            this.DirectionString.ReadOnly = true;
            this.DirectionString.Width = 85;
            // 
            // Lists
            // 
            this.Lists.AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
            this.Lists.DataPropertyName = "Lists";
            this.Lists.HeaderText = "List";
            this.Lists.Name = "Lists";
            this.Lists.ReadOnly = true;
            this.Lists.SortMode = DataGridViewColumnSortMode.Programmatic;
            // 
            // Owners
            // 
            this.Owners.AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
            this.Owners.DataPropertyName = "Owners";
            this.Owners.HeaderText = "Owner";
            this.Owners.Name = "Owners";
            this.Owners.ReadOnly = true;
            this.Owners.Width = 120;
            // 
            // Comments
            // 
            this.Comments.AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
            this.Comments.DataPropertyName = "Comments";
            this.Comments.HeaderText = "Comments";
            this.Comments.Name = "Comments";
            this.Comments.ReadOnly = true;
            this.Comments.Width = 90;
            // 
            // DeviceName
            // 
            this.DeviceName.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            this.DeviceName.DataPropertyName = "DeviceName";
            this.DeviceName.HeaderText = "Camera";
            this.DeviceName.Name = "DeviceName";
            this.DeviceName.ReadOnly = true;
            this.DeviceName.SortMode = DataGridViewColumnSortMode.Programmatic;
            // 
            // lPResultBindingSource
            // 
            this.lPResultBindingSource.DataSource = typeof(LPResult);
            // 
            // NotificationBarContainer
            // 
            this.NotificationBarContainer.AutoSize = true;
            this.NotificationBarContainer.ColumnCount = 1;
            this.NotificationBarContainer.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            this.NotificationBarContainer.Dock = DockStyle.Fill;
            this.NotificationBarContainer.Location = new Point(0, 0);
            this.NotificationBarContainer.Margin = new Padding(0);
            this.NotificationBarContainer.Name = "NotificationBarContainer";
            this.NotificationBarContainer.RowCount = 1;
            this.NotificationBarContainer.RowStyles.Add(new RowStyle(SizeType.Percent, 50F));
            this.NotificationBarContainer.Size = new Size(641, 1);
            this.NotificationBarContainer.TabIndex = 16;
            this.NotificationBarContainer.Visible = false;
            // 
            // LpDataGrid
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = Color.Transparent;
            this.Controls.Add(this.tableLayoutPanel1);
            this.Name = "LpDataGrid";
            this.Size = new Size(641, 304);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            ((ISupportInitialize)this.lpGrid).EndInit();
            ((ISupportInitialize)this.lPResultBindingSource).EndInit();
            this.ResumeLayout(false);
        }
    }
}
