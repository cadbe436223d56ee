/*
 * Presents one tracked device as a list item, with code-behind that matches the other tracker
 * items. A DeviceInformation set as DataContext is picked up when the item loads. It is kept in
 * _deviceInformation, and the command counter is bound to that device's collection held by
 * DataSources. The settings button later hands the same object to a settings window. Toggling
 * tbSmart opens or closes popUpSmart, and closing the popup unchecks the toggle.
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
    /// Interaction logic for UCKullancs3InfoItemNyomkovetoRFID.xaml
    /// </summary>
    public partial class UCKullancs3InfoItemNyomkovetoRFID : DeviceInfoItem2
    {
        public UCKullancs3InfoItemNyomkovetoRFID()
        {
            this.InitializeComponent();
            // DataContext is read only on Loaded, so it can be assigned after construction or
            // inherited from a parent.
            this.Loaded += new RoutedEventHandler(UCInfoItem_Loaded);
        }

        public UCKullancs3InfoItemNyomkovetoRFID(DeviceInformation di)
            : this()
        {
            // The chained constructor has already attached the Loaded handler before DataContext
            // is assigned here.
            this.DataContext = di;
        }

        void UCInfoItem_Loaded(object sender, RoutedEventArgs e)
        {
            // Removing the handler stops the setup from repeating when the item is re-added to the
            // tree and Loaded fires again.
            Loaded -= UCInfoItem_Loaded;
            DeviceInformation di = DataContext as DeviceInformation;
            _deviceInformation = di;
            // If DataContext is not a DeviceInformation, di is null and the DBDevice access
            // throws.
            lParancsCount.DataContext = DataSources.Instance.DictParancsList[di.DBDevice.Id].OC;
        }

        protected override System.Windows.Controls.Primitives.Popup GetPopupSmart()
        {
            // Provides the base class with this item's popup.
            return popUpSmart;
        }

        protected void bEgyszeruBeallitasok_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Shown without blocking, owned by the main window so it closes with it; errors
                // are logged and shown in a message box.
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
            // When tbSmart itself was clicked, its own click unchecks it; unchecking here too
            // would let that click check it again and reopen the popup.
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
            // Unchecks the four history toggles together, and Handled keeps the click from
            // bubbling further.
            tbMikorVoltBekapcsolva.IsChecked = false;
            tbMikorMozgott.IsChecked = false;
            tbMerreJart.IsChecked = false;
            tbMikorVoltTapon.IsChecked = false;
            e.Handled = true;
        }
    }
}
