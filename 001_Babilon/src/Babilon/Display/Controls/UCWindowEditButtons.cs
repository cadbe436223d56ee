using System.Windows;
using System.Windows.Controls;
using TalsaTix.WPF.Controls;

namespace Babilon.Display.Controls
{
    /// <summary>
    /// The save / cancel / delete buttons at the bottom of an edit window; the window handles
    /// SaveClick, CancelClick and DeleteClick, and hides what it does not offer.
    /// </summary>
    public class UCWindowEditButtons : UserControl
    {
        private MyButton _bSave;
        private MyButton _bCancel;
        private MyButton _bDelete;

        public event RoutedEventHandler SaveClick;
        public event RoutedEventHandler CancelClick;
        public event RoutedEventHandler DeleteClick;

        public UCWindowEditButtons()
        {
            _bSave = new MyButton() { Content = "Mentés", Width = 90, Margin = new Thickness(2), IsDefault = true };
            _bCancel = new MyButton() { Content = "Mégse", Width = 90, Margin = new Thickness(2), IsCancel = true };
            _bDelete = new MyButton() { Content = "Törlés", Width = 90, Margin = new Thickness(2) };
            _bSave.Click += delegate (object sender, RoutedEventArgs e) { if (SaveClick != null) SaveClick(this, e); };
            _bCancel.Click += delegate (object sender, RoutedEventArgs e) { if (CancelClick != null) CancelClick(this, e); };
            _bDelete.Click += delegate (object sender, RoutedEventArgs e) { if (DeleteClick != null) DeleteClick(this, e); };

            StackPanel sp = new StackPanel() { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            sp.Children.Add(_bDelete);
            sp.Children.Add(_bSave);
            sp.Children.Add(_bCancel);
            Content = sp;
        }

        public bool IsSaveVisible
        {
            get { return _bSave.Visibility == Visibility.Visible; }
            set { _bSave.Visibility = value ? Visibility.Visible : Visibility.Collapsed; }
        }

        public bool IsDeleteVisible
        {
            get { return _bDelete.Visibility == Visibility.Visible; }
            set { _bDelete.Visibility = value ? Visibility.Visible : Visibility.Collapsed; }
        }
    }
}
