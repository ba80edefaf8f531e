/*
 * Shows a split button whose text summarizes the license plate list types and sites checked in a
 * ListSelectionWindow, and opens that window just below the button when clicked. A default window
 * is created with the field and replaced by the one passed to Init; only the window given to Init
 * has its ApplyFilter handled. Each window change refreshes the button text and is raised again as
 * this control's ApplyFilter, so listeners read SelectedSites and SelectedTypes back through this
 * control.
 */
using Telvonex.EventExplorer.Properties;
using Telvonex.OptimizerCommon.Administration.ListManagement.LicensePlate;
using Telvonex.OptimizerCommon.Tracking;
using Telvonex.OptimizerCommon.UI;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using VideoOS.Platform;

namespace Telvonex.EventExplorer.Client.Filters
{
    internal partial class ListSelectionControl : UserControl, ISupportTheme
    {
        #region Fields

        /// <summary>
        /// Default window lets the constructor's UpdateButtonText and the properties work before
        /// Init, but nothing here subscribes to its ApplyFilter.
        /// </summary>
        private ListSelectionWindow listSelectionWindow = new ListSelectionWindow();

        #endregion

        #region Constructors

        public ListSelectionControl()
        {
            InitializeComponent();
            ClientControl.Instance.RegisterUIControlForAutoTheming(this);

            button.Click += Button_Click;
            // Clears the button's context menu strip; the selection window is opened from Click
            // instead.
            button.ContextMenuStrip = null;
            UpdateButtonText();
        }

        #endregion

        #region Delegates and Events

        public event EventHandler ApplyFilter;

        #endregion

        #region Properties

        public bool IsActive => listSelectionWindow.IsActive;

        public IEnumerable<Guid> SelectedSites => listSelectionWindow.SelectedSites.Select(s => s.Id);

        public IEnumerable<LicensePlateListType> SelectedTypes => listSelectionWindow.SelectedTypes;

        #endregion

        #region Methods

        public void Init(ListSelectionWindow listSelectionWindow)
        {
            this.listSelectionWindow = listSelectionWindow;
            this.listSelectionWindow.ApplyFilter += ListSelectionWindow_ApplyFilter;
            UpdateButtonText();
            // The button is disabled when the window has no site checkboxes; type checkboxes are
            // not counted.
            Enabled = (listSelectionWindow.SiteCount > 0);
        }

        public void ApplyTheme(Theme theme) => listSelectionWindow.ApplyTheme(theme);

        public void Reset() => listSelectionWindow.ClearFilter();

        private void ListSelectionWindow_ApplyFilter(object sender, EventArgs e)
        {
            try
            {
                // Text is refreshed before forwarding, so handlers of this control's ApplyFilter
                // already see the new summary.
                UpdateButtonText();
                ApplyFilter?.Invoke(this, EventArgs.Empty);
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex);
            }
        }

        private void UpdateButtonText()
        {
            // Four cases. Inactive or nothing checked gives the "any" text. If both lists are
            // non-empty, two summaries are combined: types [Allow] with two sites fill
            // LpListTypesAndSitesSummary with Allow's display string and LpListSiteCount formatted
            // with 2. Otherwise only the non-empty list is summarized. Each read of SelectedTypes
            // or SelectedSites rebuilds the list from the checkboxes.
            if (!listSelectionWindow.IsActive
                || (!listSelectionWindow.SelectedTypes.Any()
                && !listSelectionWindow.SelectedSites.Any()))
            {
                button.Text = Resources.ListSelectionButtonAny;
            }
            else if (listSelectionWindow.SelectedTypes.Any()
                && listSelectionWindow.SelectedSites.Any()
                )
            {
                button.Text = string.Format(Resources.LpListTypesAndSitesSummary, GetSelectedListTypesSummary(listSelectionWindow.SelectedTypes), GetSelectedSitesSummary(listSelectionWindow.SelectedSites));
            }
            else if (listSelectionWindow.SelectedTypes.Any())
            {
                button.Text = GetSelectedListTypesSummary(listSelectionWindow.SelectedTypes);
            }
            else
            {
                button.Text = GetSelectedSitesSummary(listSelectionWindow.SelectedSites);
            }
        }

        [Localizable(false)]
        private string GetSelectedListTypesSummary(List<LicensePlateListType> types)
        {
            // A count other than one, e.g. 3 types, gives the formatted count; exactly one gives
            // that type's display string.
            if (types.Count != 1)
            {
                return string.Format(Resources.LpListTypeCount, types.Count);
            }
            else
            {
                return LicensePlateListTypeDescription.AsDisplayString(types.First());
            }
        }

        [Localizable(false)]
        private string GetSelectedSitesSummary(List<LicensePlateList> sites)
        {
            // One site shows its own name; two or more show LpListSiteCount formatted with the
            // count.
            if (sites.Count != 1)
            {
                return string.Format(Resources.LpListSiteCount, sites.Count);
            }
            else
            {
                return sites.First().Name;
            }
        }

        private void Button_Click(object sender, EventArgs e)
        {
            try
            {
                // The button's location is relative to this control, so converting it gives the
                // button's top-left corner on screen. Adding its height places the window directly
                // beneath the button.
                var point = PointToScreen(button.Location);
                point.Y += button.Height;
                listSelectionWindow.Location = point;
                listSelectionWindow.Show();
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex);
            }
        }

        #endregion
    }
}
