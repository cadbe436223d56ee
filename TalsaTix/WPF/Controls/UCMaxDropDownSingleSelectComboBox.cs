/*
 * This wraps an editable ComboBox, forwards its events with the wrapper as sender, and adds text
 * filtering. Opening first lets the owner fill the list through DropDownEvent, and only then
 * checks the item count against MaxDropDownCount. Typing while nothing is selected filters the
 * items with a case-insensitive contains match on the displayed value and opens the list. That
 * opening passes through the same DropDownOpened handler. The remaining members pass through to
 * the inner ComboBox.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace TalsaTix.WPF.Controls
{
    /// <summary>
    /// The sender is the drop-down control that raised the event.
    /// </summary>
    public delegate void MaxDropDownEventHandler(object sender);
    /// <summary>
    /// item is the combo box's SelectedItem after the change. It is null when the selection is
    /// cleared.
    /// </summary>
    public delegate void MaxDropDownSelectionChangedEventHandler(object sender, object item);

    /// <summary>
    /// Single-select drop-down list. DropDownEvent is raised each time the list opens, so the owner
    /// can fill ItemsSource just before it is shown. A list longer than MaxDropDownCount does not open
    /// (CanNotOpen is raised) until some text is typed; then it shows the items that contain the text.
    /// </summary>
    public class UCMaxDropDownSingleSelectComboBox : UserControl
    {
        private ComboBox _comboBox;

        public event MaxDropDownEventHandler DropDownEvent;
        public event SelectionChangedEventHandler SelectionChanged;
        public event MaxDropDownSelectionChangedEventHandler SelectionChangedEvent;
        public event MaxDropDownEventHandler CanNotOpen;

        /// <summary>
        /// With the default of 1000, a list of 1500 items opened with empty text closes again and
        /// raises CanNotOpen.
        /// </summary>
        public int MaxDropDownCount { get; set; } = 1000;

        public UCMaxDropDownSingleSelectComboBox()
        {
            // IsEditable allows typing a filter. StaysOpenOnEdit keeps the list open while the
            // text changes.
            _comboBox = new ComboBox() { MinWidth = 200, IsEditable = true, StaysOpenOnEdit = true };
            _comboBox.DropDownOpened += delegate (object sender, EventArgs e)
            {
                // DropDownEvent is raised before the count check, so items the owner adds here are
                // counted.
                if (DropDownEvent != null) DropDownEvent(this);
                // The limit applies only to empty text. Once text is typed, the list opens
                // whatever the count.
                if (_comboBox.Items.Count > MaxDropDownCount && String.IsNullOrEmpty(_comboBox.Text))
                {
                    // The list is closed again rather than prevented from opening. This is why
                    // DropDownEvent has already fired.
                    _comboBox.IsDropDownOpen = false;
                    if (CanNotOpen != null) CanNotOpen(this);
                }
            };
            _comboBox.SelectionChanged += delegate (object sender, SelectionChangedEventArgs e)
            {
                // Both events are raised for one change: the first with the original arguments,
                // the second with the new item.
                if (SelectionChanged != null) SelectionChanged(this, e);
                if (SelectionChangedEvent != null) SelectionChangedEvent(this, _comboBox.SelectedItem);
            };
            _comboBox.AddHandler(System.Windows.Controls.Primitives.TextBoxBase.TextChangedEvent, new TextChangedEventHandler(delegate (object sender, TextChangedEventArgs e)
            {
                // While an item is selected, its text fills the box, so no filtering is done and
                // the list is not narrowed down to that one item.
                if (_comboBox.SelectedItem != null) return;
                string text = _comboBox.Text;
                // Empty text removes the filter and shows all items again.
                _comboBox.Items.Filter = String.IsNullOrEmpty(text) ? null : new Predicate<object>(delegate (object o)
                {
                    // DisplayMemberPath is read as a single property name by reflection. An item
                    // lacking that property yields null and is hidden.
                    object v = String.IsNullOrEmpty(DisplayMemberPath) ? o : o.GetType().GetProperty(DisplayMemberPath)?.GetValue(o);
                    // The match is a case-insensitive substring test in the current culture. For
                    // example, "ab" matches "CAB".
                    return v != null && v.ToString().IndexOf(text, StringComparison.CurrentCultureIgnoreCase) >= 0;
                });
                // Opening the list here raises DropDownOpened, so the owner's DropDownEvent runs
                // again.
                if (!String.IsNullOrEmpty(text)) _comboBox.IsDropDownOpen = true;
            }));
            Content = _comboBox;
        }

        public IEnumerable ItemsSource
        {
            get { return _comboBox.ItemsSource; }
            set { _comboBox.ItemsSource = value; }
        }

        public string DisplayMemberPath
        {
            get { return _comboBox.DisplayMemberPath; }
            set { _comboBox.DisplayMemberPath = value; }
        }

        public ItemCollection Items
        {
            get { return _comboBox.Items; }
        }

        public object SelectedItem
        {
            get { return _comboBox.SelectedItem; }
            set { _comboBox.SelectedItem = value; }
        }

        public void SetSelectedItem(object item)
        {
            _comboBox.SelectedItem = item;
        }

        /// <summary>
        /// Setting the index to -1 clears the selection and raises both selection events, with a
        /// null item.
        /// </summary>
        public void UnselectAll()
        {
            _comboBox.SelectedIndex = -1;
        }

        public void Sort(string propertyName, ListSortDirection direction)
        {
            // The code sorts the ItemsSource view if one is set, otherwise the Items collection,
            // and replaces any earlier sort key.
            ICollectionView view = CollectionViewSource.GetDefaultView(_comboBox.ItemsSource ?? _comboBox.Items);
            view.SortDescriptions.Clear();
            view.SortDescriptions.Add(new SortDescription(propertyName, direction));
        }

        public void Clear()
        {
            UnselectAll();
            // Items cannot be modified while ItemsSource is set, so the source is detached.
            // Otherwise the directly added items are removed.
            if (_comboBox.ItemsSource != null) _comboBox.ItemsSource = null;
            else _comboBox.Items.Clear();
        }
    }
}
