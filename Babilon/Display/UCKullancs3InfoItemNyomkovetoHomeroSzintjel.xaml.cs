/*
 * Displays one tracked device as a list item, with the same code-behind as the plain tracker item.
 * The DeviceInformation comes in as DataContext, either from the constructor or from a parent.
 * Once the item loads, the handler stores it in _deviceInformation and points the command counter
 * at the device's collection in DataSources. From then on, the settings button opens the tracker
 * settings window for that device. The tbSmart toggle and popUpSmart mirror each other's state.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using TalsaTix.DatabaseManager.Entities;
using System.Timers;
using TalsaTix.Devices.Kullancs3;
using System.Windows.Threading;
using TalsaTix.WPF.Controls;

namespace Babilon.Display
{
    /// <summary>
    /// Interaction logic for UCKullancs3InfoItemNyomkovetoHomeroSzintjel.xaml
    /// </summary>
    public partial class UCKullancs3InfoItemNyomkovetoHomeroSzintjel : DeviceInfoItem2
    {
        public UCKullancs3InfoItemNyomkovetoHomeroSzintjel()
        {
            this.InitializeComponent();
            // Binding is deferred to Loaded so that a DataContext assigned later, or inherited
            // from a parent, is still used.
            this.Loaded += new RoutedEventHandler(UCInfoItem_Loaded);
        }
                
        public UCKullancs3InfoItemNyomkovetoHomeroSzintjel(DeviceInformation di)
            : this()
        {
            // this() runs first, so the Loaded handler is already attached when DataContext is set
            // here.
            this.DataContext = di;
        }

        void UCInfoItem_Loaded(object sender, RoutedEventArgs e)
        {
            // Unsubscribing keeps the binding from being redone when the item is re-attached to
            // the tree and Loaded fires again.
            Loaded -= UCInfoItem_Loaded;
            DeviceInformation di = DataContext as DeviceInformation;
            _deviceInformation = di;
            // Requires a DeviceInformation as DataContext; any other value makes the cast return
            // null and the DBDevice access throw.
            lParancsCount.DataContext = DataSources.Instance.DictParancsList[di.DBDevice.Id].OC;
        }
        protected override System.Windows.Controls.Primitives.Popup GetPopupSmart()
        {
            // Lets the base class reach this item's popup.
            return popUpSmart;
        }

        protected void bEgyszeruBeallitasok_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Opened without blocking, owned by the main window and kept off the taskbar; an
                // exception is logged and reported to the user rather than rethrown.
                WindowKullancs3BeallitasNyomkoveto weba = new WindowKullancs3BeallitasNyomkoveto(_deviceInformation) { Owner = Application.Current.MainWindow, ShowInTaskbar = false };
                weba.Show();
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "bEgyszeruBeallitasok_Click", "Hiba az eszköz beállítások ablak megnyitásakor!", null);
            }
        }

        private void popUpSmart_Closed(object sender, EventArgs e)
        {
            // A click on tbSmart that closes the popup already unchecks the toggle; doing it here
            // as well would let that click re-check it and reopen the popup.
            if (!tbSmart.IsMouseOver) tbSmart.IsChecked = false;
        }

        private void tbSmart_Checked(object sender, RoutedEventArgs e)
        {
            popUpSmart.IsOpen = true;
        }

        private void tbSmart_Unchecked(object sender, RoutedEventArgs e)
        {
            popUpSmart.IsOpen = false;
        }

        private void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Resets the four history toggles at once; marking the event handled keeps the press
            // from reaching parent elements.
            tbMikorVoltBekapcsolva.IsChecked = false;
            tbMikorMozgott.IsChecked = false;
            tbMerreJart.IsChecked = false;
            tbMikorVoltTapon.IsChecked = false;
            e.Handled = true;
        }

      
    }
}
