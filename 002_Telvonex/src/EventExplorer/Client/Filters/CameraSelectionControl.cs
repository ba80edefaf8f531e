/*
 * A user control whose split button drop-down lists the view item manager's devices as checkable
 * menu items, each tagged with its Item. The unchecked devices are kept in a static list shared by
 * every instance, so a rebuilt menu or a new control restores the same selection. Init must run
 * before anything that reads viewItemMgr, since both UpdateMenuItems and UpdateButtonText use it.
 * Toggling an item rebuilds the static list from the menu, refreshes the button text and raises
 * ApplyFilter. For admins an extra entry opens a camera dialog, then rebuilds the menu and raises
 * RefreshSearch.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using Telvonex.EventExplorer.Properties;
using Telvonex.OptimizerCommon.Administration;
using Telvonex.OptimizerCommon.Tracking;
using VideoOS.Platform;

namespace Telvonex.EventExplorer.Client.Filters
{
    /// <summary>
    /// Allows the user to specify which cameras to include in the search.
    /// </summary>
    internal partial class CameraSelectionControl : UserControl
    {
        private ExplorerWorkSpaceViewItemManager viewItemMgr;
        /// <summary>
        /// Static, so the unchecked set outlives this control and any menu rebuild; membership is
        /// tested with List.Contains, which uses Item's equality.
        /// </summary>
        private static List<Item> uncheckedCameras = new List<Item>();
        private bool isAdmin;

        public CameraSelectionControl()
        {
            // The admin lookup runs only outside the designer, so hosting the control in the
            // designer does not create the configuration service.
            this.InitializeComponent();
            if (LicenseManager.UsageMode != LicenseUsageMode.Designtime)
            {
                IUserConfigurationService userCfgService = new UserConfigurationService(EnvironmentManager.Instance.MasterSite.ServerId);
                this.isAdmin = userCfgService.IsAdmin();
            }
        }

        public event EventHandler ApplyFilter;

        public event EventHandler RefreshSearch;

        public IEnumerable<Item> SelectedMetadataDevices
        {
            // Read from the menu, so it reflects the current check marks and includes only items
            // whose Tag is an Item.
            get { return this.GetCameras(true); }
        }

        public bool AllSelected
        {
            // Based on the static list as last rebuilt on a check change: true before any item has
            // been unchecked, or once all have been re-checked.
            get { return !uncheckedCameras.Any(); }
        }

        public void Init(ExplorerWorkSpaceViewItemManager viewItemMgr)
        {
            this.viewItemMgr = viewItemMgr;
            this.button.ContextMenuStrip.ShowCheckMargin = true;
            this.button.ForceToolStrip = true;
            this.UpdateMenuItems();
            this.UpdateButtonText();
        }

        public void UpdateMenuItems()
        {
            ContextMenuStrip cms = this.button.ContextMenuStrip;
            cms.Items.Clear();

            // Snapshot taken once so the loop and the empty check below see the same device set.
            List<Item> itemArray = this.viewItemMgr.DeviceList.ToList();
            foreach (Item item in itemArray)
            {
                // Devices not in the unchecked list start checked, so a newly added camera is
                // selected by default.
                bool isChecked = !uncheckedCameras.Contains(item);
                ToolStripMenuItem cmi = new ToolStripMenuItem(item.Name) { Tag = item, Checked = isChecked, CheckOnClick = true };
                // The handler is attached after Checked is set in the initializer, so building the
                // menu does not fire it.
                cmi.CheckedChanged += this.MenuItem_CheckedChanged;
                cms.Items.Add(cmi);
            }

            if (this.isAdmin)
            {
                cms.Items.Add(new ToolStripSeparator());
                cms.Items.Add(new ToolStripMenuItem(Resources.AddCamera, null, this.AddCamera_Click));
            }
            else
            {
                // Non-admins see the disabled hint only when there are no devices to choose from.
                if (!itemArray.Any())
                {
                    cms.Items.Add(new ToolStripMenuItem(Resources.AdminRightsNeededToAddCamera) { Enabled = false });
                }
            }

            this.UpdateButtonText();
        }

        public void Reset()
        {
            // Each item that flips from unchecked to checked fires MenuItem_CheckedChanged, so the
            // static list empties and ApplyFilter is raised once per such item; already-checked
            // items raise nothing.
            foreach (ToolStripMenuItem cmi in this.button.ContextMenuStrip.Items.OfType<ToolStripMenuItem>().Where(m => m.Tag is Item))
            {
                cmi.Checked = true;
            }
        }

        /// <summary>
        /// Gets the checked or unchecked camera devices from the camera selection control.
        /// </summary>
        /// <param name="isChecked">True if the checked cameras are requested.
        /// False if the unchecked cameras are requested.</param>
        /// <returns>All checked or unchecked cameras, including unavailable camera devices.</returns>
        private IEnumerable<Item> GetCameras(bool isChecked)
        {
            // The Tag test keeps the separator and the add-camera entry out of the result, since
            // neither carries an Item.
            return this.button.ContextMenuStrip.Items.OfType<ToolStripMenuItem>().Where(item => item.Checked == isChecked && item.Tag is Item).Select(item => item.Tag as Item);
        }

        private void UpdateButtonText()
        {
            int numCamerasTotal = this.viewItemMgr.DeviceList.Count;
            int numCamerasChecked = this.SelectedMetadataDevices.Count();

            // Example: 5 devices with 3 checked gives the "some" text formatted with 3 and 5; 0
            // devices gives the empty text whatever is checked.
            this.button.Text = numCamerasTotal == 0 ? Resources.CameraSelectionEmpty :
                numCamerasTotal == numCamerasChecked ? Resources.CameraSelectionAll :
                string.Format(Resources.CameraSelectionSome, numCamerasChecked, numCamerasTotal);
        }

        private void MenuItem_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                // Rebuilt from the whole menu rather than adding or removing the one toggled item,
                // so the list always mirrors the menu exactly.
                uncheckedCameras = this.GetCameras(false).ToList();
                this.UpdateButtonText();
                this.ApplyFilter?.Invoke(this, EventArgs.Empty);
            }
            catch (Exception ex)
            {
                // Failures are tracked and swallowed so they do not escape the UI event handler.
                Tracker.Instance.TrackException(ex);
            }
        }

        /// <summary>
        /// Open a dialog to allow the user to select a new camera.
        /// </summary>
        private void AddCamera_Click(object sender, EventArgs e)
        {
            try
            {
                CameraListForm dialog = new CameraListForm(this.viewItemMgr);
                dialog.ShowDialog();
                // The menu is rebuilt whatever the dialog returned, picking up any device list
                // change.
                this.UpdateMenuItems();

                this.RefreshSearch?.Invoke(this, EventArgs.Empty);
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex);
            }
        }
    }
}
