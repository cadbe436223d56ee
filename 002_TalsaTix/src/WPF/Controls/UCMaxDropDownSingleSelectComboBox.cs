using System;
using System.Collections;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace TalsaTix.WPF.Controls
{
    public delegate void MaxDropDownEventHandler(object sender);

    /// <summary>
    /// Single-select drop-down list. DropDownEvent is raised each time the list opens, so the owner
    /// can fill ItemsSource just before it is shown.
    /// </summary>
    public class UCMaxDropDownSingleSelectComboBox : UserControl
    {
        private ComboBox _comboBox;

        public event MaxDropDownEventHandler DropDownEvent;
        public event SelectionChangedEventHandler SelectionChanged;

        public UCMaxDropDownSingleSelectComboBox()
        {
            _comboBox = new ComboBox() { MinWidth = 200 };
            _comboBox.DropDownOpened += delegate (object sender, EventArgs e)
            {
                if (DropDownEvent != null) DropDownEvent(this);
            };
            _comboBox.SelectionChanged += delegate (object sender, SelectionChangedEventArgs e)
            {
                if (SelectionChanged != null) SelectionChanged(this, e);
            };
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

        public void UnselectAll()
        {
            _comboBox.SelectedIndex = -1;
        }

        public void Sort(string propertyName, ListSortDirection direction)
        {
            ICollectionView view = CollectionViewSource.GetDefaultView(_comboBox.ItemsSource ?? _comboBox.Items);
            view.SortDescriptions.Clear();
            view.SortDescriptions.Add(new SortDescription(propertyName, direction));
        }

        public void Clear()
        {
            UnselectAll();
            if (_comboBox.ItemsSource != null) _comboBox.ItemsSource = null;
            else _comboBox.Items.Clear();
        }
    }
}
