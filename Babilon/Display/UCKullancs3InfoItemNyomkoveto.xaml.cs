/*
 * Shows one tracked device as a list item. The XAML part lays out the controls, and this code
 * wires them once the item has loaded. A DeviceInformation arrives as DataContext, either through
 * the second constructor or from a parent. The Loaded handler copies it to _deviceInformation and
 * binds the command counter to that device's collection in DataSources. The settings button opens
 * a window for the same device, and the tbSmart toggle and popUpSmart are kept in step with each
 * other.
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
    /// Interaction logic for UCKullancs3InfoItemNyomkoveto.xaml
    /// </summary>
    public partial class UCKullancs3InfoItemNyomkoveto : DeviceInfoItem2
    {
        public UCKullancs3InfoItemNyomkoveto()
        {
            this.InitializeComponent();
            // Setup waits for Loaded because DataContext may be set after construction, or
            // inherited from a parent element.
            this.Loaded += new RoutedEventHandler(UCInfoItem_Loaded);
        }
                
        public UCKullancs3InfoItemNyomkoveto(DeviceInformation di)
            : this()
        {
            // Chaining to this() attaches the Loaded handler first, so this DataContext is the one
            // read when the item loads.
            this.DataContext = di;
        }

        void UCInfoItem_Loaded(object sender, RoutedEventArgs e)
        {
            // Detaching first makes the setup run once, even if the item is removed and re-added
            // to the visual tree, which raises Loaded again.
            Loaded -= UCInfoItem_Loaded;
            DeviceInformation di = DataContext as DeviceInformation;
            _deviceInformation = di;
            // DataContext must be a DeviceInformation; for any other type the cast yields null,
            // and reading DBDevice then throws.
            lParancsCount.DataContext = DataSources.Instance.DictParancsList[di.DBDevice.Id].OC;
        }
        protected override System.Windows.Controls.Primitives.Popup GetPopupSmart()
        {
            // Gives the base class this item's popup.
            return popUpSmart;
        }

        protected void bEgyszeruBeallitasok_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Opened without blocking, owned by the main window so it stays above it and
                // closes with it; any failure is logged and shown in a message box instead of
                // propagating.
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
            // If the click that closed the popup landed on tbSmart, the toggle's own click
            // unchecks it; clearing it here too would let that click check it again and reopen the
            // popup.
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
            // Clears all four history toggles together; Handled stops the press from bubbling to
            // parent elements.
            tbMikorVoltBekapcsolva.IsChecked = false;
            tbMikorMozgott.IsChecked = false;
            tbMerreJart.IsChecked = false;
            tbMikorVoltTapon.IsChecked = false;
            e.Handled = true;
        }

    
    }
}
