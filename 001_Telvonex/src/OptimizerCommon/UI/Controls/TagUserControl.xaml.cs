/*
 * A tag picker: the user types into a search box and picks tags from a filtered list by click or
 * keyboard, and each pick moves a tag from Items into SelectedItems. FilteredItems is rebuilt on
 * every read from Items, SelectedItems and SearchText, so each method that changes the search text
 * or the selection raises a change for FilteredItems to make the bound list read it again.
 * Keyboard handlers pass focus between the search box and the list, and AddTag and
 * RemoveSelectedTag raise SelectionChanged after each change to the selection.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace Telvonex.OptimizerCommon.UI.Controls
{
    public partial class TagUserControl : UserControl, INotifyPropertyChanged
    {
        private ObservableCollection<string> items = new ObservableCollection<string>();
        private ObservableCollection<string> selectedItems = new ObservableCollection<string>();
        private string searchText = string.Empty;

        public TagUserControl()
        {
            InitializeComponent();
            // Bindings in the XAML resolve against this control's own properties.
            DataContext = this;
        }

        public TagUserControl(ObservableCollection<string> inputItems)
        {
            InitializeComponent();
            DataContext = this;
            items = inputItems;
        }

        #region Events

        public event PropertyChangedEventHandler PropertyChanged;
        public event EventHandler SelectionChanged;

        #endregion

        #region Properties

        public ObservableCollection<string> Items
        {
            get => items;
            set
            {
                items = value;
                OnPropertyChanged();
            }
        }

        public bool IsDropDownButtonEnabled { get; set; }

        public string TagSearchBoxText { get; set; }

        /// <summary>
        /// Builds a new collection on each read: tags not yet selected whose lowercase form
        /// contains the lowercase search text, so an empty SearchText lists every unselected tag;
        /// with Items a, B, c, selected a and search b, the result is B.
        /// </summary>
        public ObservableCollection<string> FilteredItems
        {
            get
            {
                return new ObservableCollection<string>(Items.Where(tag =>
                    !SelectedItems.Contains(tag) && tag.ToLower().Contains(SearchText.ToLower())));
            }
        }

        public string SearchText
        {
            get => searchText;
            set
            {
                searchText = value;
                // Notifies under FilteredItems rather than SearchText, because the filtered list
                // is what depends on the text.
                OnPropertyChanged("FilteredItems");
            }
        }
        
        public ObservableCollection<string> SelectedItems
        {
            get => selectedItems;
            set
            {
                selectedItems = value;
                OnPropertyChanged();
            }
        }

        #endregion

        #region Private methods

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private void SelectTagByClick(object sender, MouseButtonEventArgs e)
        {
            var list = sender as ListView;
            if (list != null && list.SelectedItem != null)
            {
                // Exact type checks: only a click landing on a TextBlock or Border adds the tag,
                // so clicks on other parts of the list leave the selection alone.
                if (e.OriginalSource.GetType() == typeof(TextBlock) || e.OriginalSource.GetType() == typeof(Border))
                {
                    AddTag(list.SelectedItem as string);
                }
            }
        }

        private void RemoveSelectedTag(object sender, RoutedEventArgs e)
        {
            // The button's DataContext is the tag string it stands for, and raising FilteredItems
            // afterwards puts the removed tag back into the list.
            SelectedItems.Remove(((Button)sender).DataContext as string);
            OnPropertyChanged("FilteredItems");
            SelectionChanged?.Invoke(this, EventArgs.Empty);
        }

        #endregion

        #region Event handlers

        private void TagSearchBox_OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Down && TagList.Items.Count != 0)
            {
                // Down from the search box moves focus and selection to the first list entry;
                // marking it handled keeps the text box from acting on the key.
                Keyboard.Focus(TagList.ItemContainerGenerator.ContainerFromIndex(0) as ListViewItem);
                TagList.SelectedItem = TagList.Items[0];
                e.Handled = true;
            }

            if (e.Key == Key.Escape)
            {
                TagSearchBox.Text = string.Empty;
            }
        }

        private void TagList_OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return && TagList.SelectedItem != null)
            {
                AddTag(((ListView)sender).SelectedItem as string);
            }

            // Pressing Up on the first item returns focus to the search box. Items[0] is read only
            // when the list is not empty.
            if (e.Key == Key.Up && TagList.Items.Count != 0 && TagList.SelectedItem == TagList.Items[0])
            {
                TagList.SelectedItem = null;
                Keyboard.Focus(TagSearchBox);
            }

            // Down on the last entry wraps to the first and scrolls it into view; Handled stops
            // the list's default Down handling.
            if (e.Key == Key.Down && TagList.Items.Count != 0 && TagList.SelectedItem == TagList.Items[TagList.Items.Count - 1])
            {
                TagList.SelectedItem = TagList.Items[0];
                TagList.ScrollIntoView(TagList.SelectedItem);
                e.Handled = true;
                Keyboard.Focus(TagList.ItemContainerGenerator.ContainerFromIndex(0) as ListViewItem);
            }

            if (e.Key == Key.Escape)
            {
                // Escape in the list returns focus to the search box but keeps the typed text.
                Keyboard.Focus(TagSearchBox);
            }
        }

        void AddTag(string selectedTag)
        {
            // No duplicate check is made here; the list only offers unselected tags, since
            // FilteredItems leaves out anything already in SelectedItems.
            SelectedItems.Add(selectedTag);
            OnPropertyChanged(nameof(FilteredItems));
            Keyboard.Focus(TagSearchBox);
            SelectionChanged?.Invoke(this, EventArgs.Empty);
            TagSearchBox.Text = string.Empty;
            // SetCurrentValue closes the drop-down while keeping any binding on IsChecked in
            // place, which assigning IsChecked directly would replace.
            DropDownButton.SetCurrentValue(ToggleButton.IsCheckedProperty, false);
        }

        private void TagSearchMainGrid_OnLoaded(object sender, RoutedEventArgs e)
        {
            Keyboard.Focus(TagSearchBox);
        }

        #endregion
    }
}
