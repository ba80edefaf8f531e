/*
 * Keeps two collections: the pool in Items and the chosen tags in SelectedItems, and only the
 * latter is bound to the tag list. Typing calls ShowSuggestions with the text, and the drop-down
 * button calls it with an empty string. ShowSuggestions rebuilds the list each time and opens the
 * popup only when something is left to offer. Picking from the list, or pressing Enter while the
 * popup is open, goes through AddItem. The remove buttons find their item through their Tag, and
 * only these two paths raise SelectionChanged.
 */
namespace Telvonex.OptimizerCommon.UI.Controls
{
    using System;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    /// <summary>
    /// Tag picker: typed text or the drop-down button lists the items not yet selected; choosing
    /// one adds it as a tag, and each tag has a button that removes it. SelectionChanged is raised
    /// only for changes made by the user, not when SelectedItems is set from code.
    /// </summary>
    public partial class TagUserControl : UserControl
    {
        /// <summary>
        /// Never null: the Items setter swaps null for an empty collection. It is read fresh on
        /// each ShowSuggestions, so a new pool shows up the next time suggestions are built.
        /// </summary>
        private ObservableCollection<string> items = new ObservableCollection<string>();
        private ObservableCollection<string> selectedItems = new ObservableCollection<string>();

        public TagUserControl()
        {
            this.InitializeComponent();
            // Binding waits until after InitializeComponent, because SelectedItemsControl exists
            // only from then on.
            this.SelectedItemsControl.ItemsSource = this.selectedItems;
        }

        public event EventHandler SelectionChanged;

        public ObservableCollection<string> Items
        {
            get => this.items;
            // Setting this does not refresh a popup that is already open.
            set => this.items = value ?? new ObservableCollection<string>();
        }

        public ObservableCollection<string> SelectedItems
        {
            get => this.selectedItems;
            set
            {
                this.selectedItems = value ?? new ObservableCollection<string>();
                // ItemsSource still points at the old instance, so it must be rebound after the
                // collection is replaced; no SelectionChanged is raised here.
                this.SelectedItemsControl.ItemsSource = this.selectedItems;
            }
        }

        public bool IsDropDownButtonEnabled
        {
            // A Hidden button also reads as false; the setter uses Collapsed, so a disabled button
            // takes no room.
            get => this.DropDownButton.Visibility == Visibility.Visible;
            set => this.DropDownButton.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// Shown in the search box while it is empty.
        /// </summary>
        public string TagSearchBoxText
        {
            get => this.WatermarkTextBlock.Text;
            set => this.WatermarkTextBlock.Text = value;
        }

        private void ShowSuggestions(string text)
        {
            // With items Red, Green and Blue, Red already selected and the text "e", the result is
            // Green and Blue in Items order. Contains checks exact, case-sensitive equality, while
            // the text match ignores case.
            var suggestions = this.items
                .Where(i => !this.selectedItems.Contains(i))
                .Where(i => string.IsNullOrEmpty(text) || i.IndexOf(text, StringComparison.CurrentCultureIgnoreCase) >= 0)
                .ToList();
            this.SuggestionListBox.ItemsSource = suggestions;
            // With no matches the popup closes, so the Enter handler does nothing.
            this.SuggestionPopup.IsOpen = suggestions.Count > 0;
        }

        private void AddItem(string item)
        {
            this.SuggestionPopup.IsOpen = false;
            // Clearing the text also fires TextChanged, which shows the watermark again.
            this.SearchTextBox.Text = string.Empty;
            // A null item or one already chosen is dropped without raising SelectionChanged.
            if (item != null && !this.selectedItems.Contains(item))
            {
                this.selectedItems.Add(item);
                this.SelectionChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        private void SearchTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Hidden rather than Collapsed, so the search box keeps its layout.
            this.WatermarkTextBlock.Visibility = string.IsNullOrEmpty(this.SearchTextBox.Text) ? Visibility.Visible : Visibility.Hidden;
            if (string.IsNullOrEmpty(this.SearchTextBox.Text))
            {
                this.SuggestionPopup.IsOpen = false;
            }
            else
            {
                this.ShowSuggestions(this.SearchTextBox.Text);
            }
        }

        private void SearchTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter takes the first item that matches the typed text.
            if (e.Key == Key.Enter && this.SuggestionPopup.IsOpen)
            {
                // FirstOrDefault takes the top suggestion, which is the earliest unselected match
                // in Items order.
                this.AddItem(this.SuggestionListBox.Items.Cast<string>().FirstOrDefault());
            }
        }

        private void DropDownButton_Click(object sender, RoutedEventArgs e)
        {
            this.ShowSuggestions(string.Empty);
        }

        private void SuggestionListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A change that leaves nothing selected gives a null SelectedItem, and the pattern
            // test ignores it.
            if (this.SuggestionListBox.SelectedItem is string item)
            {
                this.AddItem(item);
            }
        }

        private void RemoveButton_Click(object sender, RoutedEventArgs e)
        {
            // The button's Tag holds the tag text. If Remove finds nothing it returns false, and
            // no event is raised.
            if ((sender as FrameworkElement)?.Tag is string item && this.selectedItems.Remove(item))
            {
                this.SelectionChanged?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}
