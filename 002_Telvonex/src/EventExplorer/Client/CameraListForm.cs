/*
 * Dialog that lists the devices held by the view item manager in a one-column grid. The user can
 * add a metadata device through the platform item picker, remove the selected row, or open the
 * network scan dialog. Every change goes to the manager first, and RefreshGrid then rebinds the
 * grid to a fresh copy of the manager's DeviceList, so the grid never edits that list directly.
 * Exceptions in the button handlers go to the tracker instead of reaching the UI.
 */
using Telvonex.EventExplorer.Properties;
using Telvonex.OptimizerCommon.Tracking;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using VideoOS.Platform;
using VideoOS.Platform.UI;

namespace Telvonex.EventExplorer.Client
{
    /// <summary>
    /// The camera list form select the cameras etc.
    /// </summary>
    public partial class CameraListForm : Form
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CameraListForm"/> class.
        /// </summary>
        /// <param name="viewItemMgr">The view item manager.</param>
        public CameraListForm(ExplorerWorkSpaceViewItemManager viewItemMgr)
        {
            this.viewItemMgr = viewItemMgr;
            InitializeComponent();
            // Scanning is hidden while the Smart Client runs offline; adding and removing stay
            // available.
            ScanNetworkButton.Visible = !EnvironmentManager.Instance.SmartClientInOfflineMode;

            ClientControl.Instance.RegisterUIControlForAutoTheming(this);

            // Without this the grid would add a column for every public property of Item; only the
            // single Name column added below is shown.
            dataGridView.AutoGenerateColumns = false;

            // A new List copy is bound, so the grid never holds the manager's own collection.
            dataGridView.DataSource = new List<Item>(viewItemMgr.DeviceList);

            DataGridViewColumn column = new DataGridViewTextBoxColumn();
            column.ReadOnly = true;
            column.DataPropertyName = this.dataPropertyName;
            // The column's Name holds the localized header text, although the designer hides
            // column headers.
            column.Name = Resources.CameraListColumnHeader;
            column.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            this.dataGridView.Columns.Add(column);
        }

        private void Add_Click(object sender, EventArgs e)
        {
            try
            {
                ItemPickerForm itemPicker = new ItemPickerForm();
                // Only Metadata-kind items are offered, picked from the full configuration item
                // list passed to Init.
                itemPicker.KindFilter = Kind.Metadata;
                itemPicker.AutoAccept = true;
                itemPicker.Text = Resources.SelectDevice;
                itemPicker.Init(Configuration.Instance.GetItems());
                // A cancelled dialog or an empty selection leaves the manager and grid unchanged.
                if (itemPicker.ShowDialog() == DialogResult.OK && (itemPicker.SelectedItem != null))
                {
                    viewItemMgr.AddDevice(itemPicker.SelectedItem);

                    this.RefreshGrid();
                }
            }
            catch (Exception err)
            {
                Tracker.Instance.TrackException(err);
            }
        }

        private void RemoveButton_Click(object sender, EventArgs e)
        {
            try
            {
                // Only the first selected row is removed, even when several rows are selected.
                if (dataGridView.SelectedRows.Count > 0)
                {
                    Item itm = (Item)dataGridView.SelectedRows[0].DataBoundItem;
                    if (itm != null)
                    {
                        viewItemMgr.RemoveDevice(itm);
                        RefreshGrid();
                    }
                }
            }
            catch (Exception err)
            {
                Tracker.Instance.TrackException(err);
            }
        }

        private void RefreshGrid()
        {
            // Clearing the data source first makes the grid drop its rows, so rebinding to a list
            // with similar contents still redraws.
            this.dataGridView.DataSource = null;
            this.dataGridView.Refresh();
            this.dataGridView.DataSource = new List<Item>(viewItemMgr.DeviceList);
        }

        private void ScanNetworkButton_Click(object sender, EventArgs e)
        {
            try
            {
                // The scan dialog receives the same manager, and the grid is refreshed after it
                // closes whatever its result.
                var form = new ScanCamerasForm(viewItemMgr);
                form.ShowDialog();
                this.RefreshGrid();
            }
            catch (Exception err)
            {
                Tracker.Instance.TrackException(err);
            }
        }
    }
}
