/*
 * Builds a drop-down multi-select list in code. A toggle button and a popup holding the list box
 * LB share one grid. The popup's IsOpen is bound two-way to the button's IsChecked, so pressing
 * the button opens the list, and the popup closing on an outside click (StaysOpen false) unchecks
 * the button. Each selection change rewrites the button caption, and the public properties pass
 * straight through to LB.
 */
using System;
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;

namespace TalsaTix.WPF.Controls
{
    /// <summary>
    /// Drop-down list of a column filter: a toggle button opens the list box LB, in which one or
    /// more items can be selected (SelectionMode).
    /// </summary>
    public class UCMultiSelectComboBox : UserControl
    {
        private ToggleButton _button;

        public ListBox LB { get; private set; }

        public UCMultiSelectComboBox()
        {
            LB = new ListBox() { SelectionMode = SelectionMode.Multiple, MaxHeight = 400 };
            _button = new ToggleButton() { HorizontalContentAlignment = HorizontalAlignment.Left };
            Popup popup = new Popup() { Child = LB, PlacementTarget = _button, StaysOpen = false };
            popup.SetBinding(Popup.IsOpenProperty, new Binding("IsChecked") { Source = _button, Mode = BindingMode.TwoWay });
            LB.SelectionChanged += delegate (object sender, SelectionChangedEventArgs e)
            {
                // With exactly one item selected, the caption is that item's text; otherwise it is
                // the count, so 0 selected shows "0 kiválasztva" and 3 shows "3 kiválasztva".
                _button.Content = LB.SelectedItems.Count == 1 ? Convert.ToString(LB.SelectedItem) : String.Format("{0} kiválasztva", LB.SelectedItems.Count);
            };
            Grid grid = new Grid();
            grid.Children.Add(_button);
            grid.Children.Add(popup);
            Content = grid;
        }

        public IEnumerable ItemsSource
        {
            get { return LB.ItemsSource; }
            set { LB.ItemsSource = value; }
        }

        public ItemCollection Items
        {
            get { return LB.Items; }
        }

        public IList SelectedItems
        {
            get { return LB.SelectedItems; }
        }

        public object SelectedItem
        {
            get { return LB.SelectedItem; }
            set { LB.SelectedItem = value; }
        }

        public SelectionMode SelectionMode
        {
            get { return LB.SelectionMode; }
            set { LB.SelectionMode = value; }
        }
    }
}
