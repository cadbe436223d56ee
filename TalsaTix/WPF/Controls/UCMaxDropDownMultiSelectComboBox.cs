/*
 * This file composes a ToggleButton, a Popup and a ListBox that allows multiple selection into one
 * drop-down. The popup's IsOpen is two-way bound to the button's IsChecked. Pressing the button
 * opens the list, and because StaysOpen is false, a click outside closes it and unchecks the
 * button. Each selection change relabels the button with the selected count and is forwarded as
 * SelectionChanged. The remaining members pass straight through to the inner ListBox.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;

namespace TalsaTix.WPF.Controls
{
    /// <summary>
    /// Multi-select drop-down list: a toggle button opens a list with several items selectable.
    /// DropDownEvent is raised each time the list opens.
    /// </summary>
    public class UCMaxDropDownMultiSelectComboBox : UserControl
    {
        private ToggleButton _button;
        private Popup _popup;
        private ListBox _listBox;

        public event MaxDropDownEventHandler DropDownEvent;
        public event SelectionChangedEventHandler SelectionChanged;

        public UCMaxDropDownMultiSelectComboBox()
        {
            _listBox = new ListBox() { SelectionMode = SelectionMode.Multiple, MinWidth = 200, MaxHeight = 400 };
            _button = new ToggleButton() { MinWidth = 200, HorizontalContentAlignment = HorizontalAlignment.Left };
            _popup = new Popup() { Child = _listBox, PlacementTarget = _button, StaysOpen = false };
            // The binding is two-way so that both the button and the light-dismiss close keep the
            // button's state and the popup's state equal.
            _popup.SetBinding(Popup.IsOpenProperty, new Binding("IsChecked") { Source = _button, Mode = BindingMode.TwoWay });
            _popup.Opened += delegate (object sender, EventArgs e)
            {
                // The sender is this control, not the popup. Owners can fill ItemsSource in this
                // handler before the user sees the list.
                if (DropDownEvent != null) DropDownEvent(this);
            };
            _listBox.SelectionChanged += delegate (object sender, SelectionChangedEventArgs e)
            {
                // For example, three selected items show "3 kiválasztva". Until the first
                // selection change, the button has no content.
                _button.Content = String.Format("{0} kiválasztva", _listBox.SelectedItems.Count);
                // Handlers receive this control as sender, together with the ListBox's own event
                // arguments.
                if (SelectionChanged != null) SelectionChanged(this, e);
            };
            Grid grid = new Grid();
            grid.Children.Add(_button);
            grid.Children.Add(_popup);
            Content = grid;
        }

        public IEnumerable ItemsSource
        {
            get { return _listBox.ItemsSource; }
            set { _listBox.ItemsSource = value; }
        }

        public string DisplayMemberPath
        {
            get { return _listBox.DisplayMemberPath; }
            set { _listBox.DisplayMemberPath = value; }
        }

        /// <summary>
        /// Items is used directly when no ItemsSource is set.
        /// </summary>
        public ItemCollection Items
        {
            get { return _listBox.Items; }
        }

        public IList SelectedItems
        {
            get { return _listBox.SelectedItems; }
        }

        /// <summary>
        /// This adds to the current selection without clearing it, so repeated calls select several
        /// items.
        /// </summary>
        public void SetSelectedItem(object item)
        {
            _listBox.SelectedItems.Add(item);
        }

        public void UnselectAll()
        {
            _listBox.UnselectAll();
        }

        public void Sort(string propertyName, ListSortDirection direction = ListSortDirection.Ascending)
        {
            // The code sorts the ItemsSource view if one is set, otherwise the Items collection.
            // propertyName must name a property of the items.
            ICollectionView view = CollectionViewSource.GetDefaultView(_listBox.ItemsSource ?? _listBox.Items);
            // Earlier sort keys are cleared, so only the last one applies.
            view.SortDescriptions.Clear();
            view.SortDescriptions.Add(new SortDescription(propertyName, direction));
        }

        public void Clear()
        {
            // When anything was selected, unselecting raises SelectionChanged, which resets the
            // button to "0 kiválasztva" before the items go.
            UnselectAll();
            // While ItemsSource is set, Items cannot be modified, so the source is detached
            // instead of cleared.
            if (_listBox.ItemsSource != null) _listBox.ItemsSource = null;
            else _listBox.Items.Clear();
        }
    }
}
