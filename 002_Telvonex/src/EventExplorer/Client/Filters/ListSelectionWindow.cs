/*
 * A tool window of checkboxes: one for each of four fixed license plate list types and, outside
 * the designer, one for each site list loaded from AlpvListService. Any checkbox change, and any
 * assignment to IsActive, raises ApplyFilter. The selection is not stored; SelectedSites and
 * SelectedTypes read it back from each checkbox's Checked and Tag on every access. Activation sets
 * IsActive to true, and deactivation hides the window. Deactivation also clears IsActive when
 * nothing is checked. ClearFilter clears the flag and the checkboxes, then hides.
 */
using Telvonex.EventExplorer.Properties;
using Telvonex.OptimizerCommon.Administration.ListManagement;
using Telvonex.OptimizerCommon.Administration.ListManagement.LicensePlate;
using Telvonex.OptimizerCommon.Tracking;
using Telvonex.OptimizerCommon.UI;
using Telvonex.OptimizerCommon.UI.Controls;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using VideoOS.Platform;

namespace Telvonex.EventExplorer.Client.Filters
{
    internal partial class ListSelectionWindow : Form, ISupportTheme
    {
        #region Fields

        /// <summary>
        /// Created only at run time; stays null in the designer.
        /// </summary>
        private ISynchronizableListService<LicensePlateElement> listService;
        private Theme theme = new Theme();
        /// <summary>
        /// While false, checked boxes do not count: the owning control shows its "any" text.
        /// </summary>
        private bool isActive;

        #endregion

        #region Constructors

        public ListSelectionWindow()
        {
            InitializeComponent();
            ClientControl.Instance.RegisterUIControlForAutoTheming(this);

            // In the designer no service is created and no site rows are added; the type
            // checkboxes are still built below.
            if (LicenseManager.UsageMode != LicenseUsageMode.Designtime)
            {
                listService = new AlpvListService();
                listService.RefreshCache();

                foreach (var site in listService.GetLists(true).Cast<LicensePlateList>().ToList())
                {
                    // Each checkbox gets its own auto-sized row so the panel grows to fit; its Tag
                    // holds the site list that SelectedSites returns.
                    sitePanel.RowStyles.Add(new RowStyle(SizeType.AutoSize));
                    sitePanel.Controls.Add(CreateItem(site.Name, site));
                }

                // The divider between the type and site columns shows only when at least one site
                // checkbox exists.
                divider.Visible = sitePanel.Controls.Count > 0;
            }

            // Rows appear top to bottom in this order.
            var types = new List<LicensePlateListType>()
            {
                LicensePlateListType.Allow,
                LicensePlateListType.Block,
                LicensePlateListType.Custom,
                LicensePlateListType.None,
            };

            foreach (var type in types)
            {
                typePanel.RowStyles.Add(new RowStyle(SizeType.AutoSize));
                typePanel.Controls.Add(CreateItem(LicensePlateListTypeDescription.AsDisplayString(type), type));
            }
        }

        #endregion

        #region Delegates and Events

        public event EventHandler ApplyFilter;

        #endregion

        #region Properties

        /// <summary>
        /// The Tag type check keeps only checkboxes created for sites.
        /// </summary>
        public List<LicensePlateList> SelectedSites => sitePanel.Controls
            .OfType<XProtectCheckBox>()
            .Where(c => c.Tag is LicensePlateList && c.Checked)
            .Select(c => (LicensePlateList)c.Tag)
            .ToList();

        public List<LicensePlateListType> SelectedTypes => typePanel.Controls
            .OfType<XProtectCheckBox>()
            .Where(c => c.Tag is LicensePlateListType && c.Checked)
            .Select(c => (LicensePlateListType)c.Tag)
            .ToList();

        /// <summary>
        /// Counts checkboxes whether checked or not; the owning control disables itself when this
        /// is zero.
        /// </summary>
        public int SiteCount => sitePanel.Controls.OfType<XProtectCheckBox>().Count();

        public int TypeCount => typePanel.Controls.OfType<XProtectCheckBox>().Count();

        /// <summary>
        /// The setter raises ApplyFilter on every assignment, even when the value does not change.
        /// </summary>
        public bool IsActive
        {
            get => isActive;
            set
            {
                isActive = value;
                TriggerApplyFilter();
            }
        }

        #endregion

        #region Methods

        public void ApplyTheme(Theme theme)
        {
            this.theme = theme;
            UpdateColors();
        }

        public void UpdateColors()
        {
            // Fixed divider color, not taken from the theme.
            divider.BackColor = Color.FromArgb(0xbd, 0xbd, 0xbd);

            // Only children implementing ISupportTheme receive the theme stored by ApplyTheme.
            foreach (ISupportTheme control in sitePanel.Controls.OfType<ISupportTheme>())
            {
                control.ApplyTheme(theme);
            }

            foreach (ISupportTheme control in typePanel.Controls.OfType<ISupportTheme>())
            {
                control.ApplyTheme(theme);
            }
        }

        public void ClearFilter()
        {
            try
            {
                // The flag is cleared first, which raises ApplyFilter. Each later uncheck may
                // raise it again through CheckedChanged, so listeners can see several events, all
                // already inactive.
                IsActive = false;

                foreach (var control in sitePanel.Controls)
                {
                    if (control is XProtectCheckBox c)
                    {
                        c.Checked = false;
                    }
                }

                foreach (var control in typePanel.Controls)
                {
                    // Only checkboxes tagged with a LicensePlateListType are unchecked here.
                    if (control is XProtectCheckBox && ((XProtectCheckBox)control).Tag is LicensePlateListType)
                    {
                        ((XProtectCheckBox)control).Checked = false;
                    }
                }

                Hide();
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex);
            }
        }

        protected override void OnActivated(EventArgs e)
        {
            try
            {
                // The base call runs first, so Activated subscribers run before IsActive raises
                // ApplyFilter.
                base.OnActivated(e);
                IsActive = true;
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex);
            }
        }

        private XProtectCheckBox CreateItem(string name, object data = null, bool isChecked = false)
        {
            XProtectCheckBox button = new XProtectCheckBox
            {
                Text = name,
                Checked = isChecked,
                AutoSize = true,
                Tag = data,
                Margin = new Padding(1),
            };
            // Wiring CheckedChanged makes every toggle raise ApplyFilter immediately.
            button.CheckedChanged += TriggerApplyFilter;

            return button;
        }

        /// <summary>
        /// The optional parameters let one method serve as the CheckedChanged handler and also be
        /// called bare from the IsActive setter. Exceptions thrown by subscribers are tracked and
        /// not passed on.
        /// </summary>
        private void TriggerApplyFilter(object sender = null, EventArgs e = null)
        {
            try
            {
                ApplyFilter?.Invoke(this, EventArgs.Empty);
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex);
            }
        }

        #endregion

        private void ListSelectionWindow_Deactivate(object sender, EventArgs e)
        {
            try
            {
                // With nothing checked, losing focus turns the filter off. With any selection, the
                // filter stays active after the window hides.
                if (SelectedTypes.Count == 0 && SelectedSites.Count == 0)
                {
                    IsActive = false;
                }

                Hide();
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex);
            }
        }
    }
}
