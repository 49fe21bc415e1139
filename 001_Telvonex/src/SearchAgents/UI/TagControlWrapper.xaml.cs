/*
 * Edit control that lets the platform's filter value be chosen through a tag box. The tag box
 * works only with display strings, so options are matched to it by Description. Selections in the
 * box are written to the SelectionFilterValue as Guids, and changes to the value are copied back
 * into the box. Init subscribes to FilterValue.Changed and Close unsubscribes, so the two must be
 * called in pairs.
 */
using Telvonex.OptimizerCommon.UI.Controls;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using VideoOS.Platform.Search;
using VideoOS.Platform.Search.FilterValues;

namespace Telvonex.SearchAgents.UI
{
    /// <summary>
    /// Interaction logic for TagControlWrapper.xaml
    /// </summary>
    public partial class TagControlWrapper : SearchFilterEditControl, INotifyPropertyChanged
    {
        private ObservableCollection<FilterOption> items = new ObservableCollection<FilterOption>();

        /// <summary>
        /// InitializeComponent must run first, because the Items setter and the event wiring use
        /// innerControl.
        /// </summary>
        public TagControlWrapper(List<FilterOption> items)
        {
            InitializeComponent();

            SnapToDefaultWidth = true;
            // The Items setter also fills the tag box with the option descriptions.
            Items = new ObservableCollection<FilterOption>(items);

            // Every change to the selection in the box updates the filter value.
            innerControl.SelectionChanged += ChangeFilterValue;
            // Turned off here; the plugin's initializer then applies the configured
            // DropDownButtonEnabled.
            innerControl.IsDropDownButtonEnabled = false;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The watermark is stored as the tag box's search text.
        /// </summary>
        public string Watermark
        {
            get
            {
                return innerControl.TagSearchBoxText;
            }
            set
            {
                innerControl.TagSearchBoxText = value;
            }
        }

        public bool DropDownButtonEnabled
        {
            get
            {
                return innerControl.IsDropDownButtonEnabled;
            }
            set
            {
                innerControl.IsDropDownButtonEnabled = value;
            }
        }

        /// <summary>
        /// Counts the selections currently in the tag box, not the ids in the filter value.
        /// </summary>
        public int Count
        {
            get
            {
                return innerControl.SelectedItems.Count;
            }
        }

        public ObservableCollection<FilterOption> Items
        {
            get
            {
                return items;
            }

            set
            {
                items = value;

                // The box gets copies of the descriptions, so changing the collection later has no
                // effect on the box until Items is assigned again.
                innerControl.Items = new ObservableCollection<string>(Items.Select(i => i.Description).ToList());
            }
        }

        public override void Init()
        {
            // Shows the current value before subscribing, so the first display does not depend on
            // a change event.
            SetSelection();
            FilterValue.Changed += FilterValue_Changed;
        }

        public override void Close()
        {
            FilterValue.Changed -= FilterValue_Changed;
        }

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private void ChangeFilterValue(object sender, EventArgs e)
        {
            (FilterValue as SelectionFilterValue)?.SetSelectedIds(Items.Where(i => innerControl.SelectedItems.Contains(i.Description)).Select(i => i.Id));
        }

        private void SetSelection()
        {
            var value = FilterValue;
            if (value is SelectionFilterValue selectionValue)
            {
                // Ids that match no option are not shown in the box.
                innerControl.SelectedItems = new ObservableCollection<string>(Items.Where(i => selectionValue.SelectedIds.Contains(i.Id)).Select(f => f.Description).ToList());
            }
        }

        private void FilterValue_Changed(object sender, EventArgs e)
        {
            SetSelection();
        }
    }
}
