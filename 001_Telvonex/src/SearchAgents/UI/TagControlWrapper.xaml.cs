/*
 * Adapts a tag-style selection box that works with description strings to a SelectionFilterValue
 * that stores option ids. Descriptions are matched back to FilterOption entries in both
 * directions: inner selection changes become selected ids, and filter changes become selected
 * descriptions. Init loads the current selection before subscribing to changes, and Close removes
 * that subscription.
 */
namespace Telvonex.SearchAgents.UI
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Linq;
    using System.Runtime.CompilerServices;

    using VideoOS.Platform.Search;
    using VideoOS.Platform.Search.FilterValues;

    using Telvonex.SearchAgents.Filters;

    /// <summary>
    ///     Interaction logic for TagControlWrapper.xaml
    /// </summary>
    public partial class TagControlWrapper : SearchFilterEditControl, INotifyPropertyChanged
    {
        private ObservableCollection<FilterOption> items = new ObservableCollection<FilterOption>();

        public TagControlWrapper(List<FilterOption> items)
        {
            this.InitializeComponent();

            // The Items setter also fills the inner control with each option's Description, so the
            // option list and the shown strings stay in step.
            this.Items = new ObservableCollection<FilterOption>(items);
            this.innerControl.SelectionChanged += this.ChangeFilterValue;
            // Off by default; a caller can enable it afterwards through DropDownButtonEnabled.
            this.innerControl.IsDropDownButtonEnabled = false;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public string Watermark
        {
            get
            {
                return this.innerControl.TagSearchBoxText;
            }

            set
            {
                this.innerControl.TagSearchBoxText = value;
            }
        }

        public bool DropDownButtonEnabled
        {
            get
            {
                return this.innerControl.IsDropDownButtonEnabled;
            }

            set
            {
                this.innerControl.IsDropDownButtonEnabled = value;
            }
        }

        /// <summary>
        /// Counts the selected description strings, not the option ids.
        /// </summary>
        public int Count
        {
            get
            {
                return this.innerControl.SelectedItems.Count;
            }
        }

        public ObservableCollection<FilterOption> Items
        {
            get
            {
                return this.items;
            }

            set
            {
                this.items = value;
                this.innerControl.Items =
                    new ObservableCollection<string>(this.Items.Select(i => i.Description).ToList());
            }
        }

        public override void Init()
        {
            this.SetSelection();
            this.FilterValue.Changed += this.FilterValue_Changed;
        }

        public override void Close()
        {
            this.FilterValue.Changed -= this.FilterValue_Changed;
        }

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Maps selected descriptions to ids by string equality, so options that share a
        /// description are selected or cleared together. Nothing happens when FilterValue is not a
        /// SelectionFilterValue.
        /// </summary>
        private void ChangeFilterValue(object sender, EventArgs e)
        {
            (this.FilterValue as SelectionFilterValue)?.SetSelectedIds(
                this.Items.Where(i => this.innerControl.SelectedItems.Contains(i.Description)).Select(i => i.Id));
        }

        /// <summary>
        /// Replaces the whole inner selection with the descriptions of the options whose ids are
        /// selected; ids with no matching option are dropped.
        /// </summary>
        private void SetSelection()
        {
            FilterValueBase val = this.FilterValue;

            if (val is SelectionFilterValue selectionValue)
            {
                this.innerControl.SelectedItems = new ObservableCollection<string>(
                    this.Items.Where(i => selectionValue.SelectedIds.Contains(i.Id)).Select(f => f.Description).ToList());
            }
        }

        private void FilterValue_Changed(object sender, EventArgs e)
        {
            this.SetSelection();
        }
    }
}
