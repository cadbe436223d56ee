/*
 * The click handlers of bSave, bDelete and bCancel pass each click on through SaveEvent,
 * DeleteEvent and CancelEvent. Two dependency properties let a window hide the save or delete
 * button from XAML or code.
 */
using System.Windows;
using System.Windows.Controls;

namespace Babilon.Display.Controls
{
    /// <summary>
    /// Save, delete and cancel buttons of the edit windows; each click is passed on through its
    /// event to the window's handler.
    /// </summary>
    public partial class UCWindowEditButtons : UserControl
    {
        public event RoutedEventHandler SaveEvent;
        public event RoutedEventHandler DeleteEvent;
        public event RoutedEventHandler CancelEvent;

        public UCWindowEditButtons()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Defaults to true. The change callback sets bSave to Visible for true and to Collapsed
        /// for false, so a hidden button takes no room. It runs only on a change, so the default
        /// value alone never triggers it.
        /// </summary>
        public static readonly DependencyProperty IsSaveVisibleProperty = DependencyProperty.Register("IsSaveVisible",
            typeof(bool), typeof(UCWindowEditButtons), new PropertyMetadata(true, (d, e) => ((UCWindowEditButtons)d).bSave.Visibility = (bool)e.NewValue ? Visibility.Visible : Visibility.Collapsed));

        public static readonly DependencyProperty IsDeleteVisibleProperty = DependencyProperty.Register("IsDeleteVisible",
            typeof(bool), typeof(UCWindowEditButtons), new PropertyMetadata(true, (d, e) => ((UCWindowEditButtons)d).bDelete.Visibility = (bool)e.NewValue ? Visibility.Visible : Visibility.Collapsed));

        public bool IsSaveVisible
        {
            get { return (bool)GetValue(IsSaveVisibleProperty); }
            set { SetValue(IsSaveVisibleProperty, value); }
        }

        public bool IsDeleteVisible
        {
            get { return (bool)GetValue(IsDeleteVisibleProperty); }
            set { SetValue(IsDeleteVisibleProperty, value); }
        }

        private void bSave_Click(object sender, RoutedEventArgs e)
        {
            // The window's event fires with this control as sender, not the button. With no
            // subscriber the click is dropped.
            SaveEvent?.Invoke(this, e);
        }

        private void bDelete_Click(object sender, RoutedEventArgs e)
        {
            DeleteEvent?.Invoke(this, e);
        }

        private void bCancel_Click(object sender, RoutedEventArgs e)
        {
            CancelEvent?.Invoke(this, e);
        }
    }
}
