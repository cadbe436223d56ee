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

        public bool IsSaveVisible
        {
            get { return bSave.Visibility == Visibility.Visible; }
            set { bSave.Visibility = value ? Visibility.Visible : Visibility.Collapsed; }
        }

        public bool IsDeleteVisible
        {
            get { return bDelete.Visibility == Visibility.Visible; }
            set { bDelete.Visibility = value ? Visibility.Visible : Visibility.Collapsed; }
        }

        private void bSave_Click(object sender, RoutedEventArgs e)
        {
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
