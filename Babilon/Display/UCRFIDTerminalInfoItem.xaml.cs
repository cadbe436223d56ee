/*
 * Shows one device from a DeviceInformation. On first load it binds lParancsCount to that device's
 * OC entry in DataSources.Instance.DictParancsList. Its buttons open a modeless settings window or
 * pass to base handling. Four small handlers keep the tbSmart toggle and popUpSmart in step.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

using TalsaTix.DatabaseManager;
using TalsaTix.DatabaseManager.Entities;

namespace Babilon.Display
{
    /// <summary>
    /// Interaction logic for UCRFIDTerminalInfoItem.xaml
    /// </summary>
    public partial class UCRFIDTerminalInfoItem
    {
        #region KONSTRUKTOROK

        public UCRFIDTerminalInfoItem()
        {
            InitializeComponent();
            Loaded += UCInfoItem_Loaded;
        }

        public UCRFIDTerminalInfoItem(DeviceInformation di)
            : this()
        {
            DataContext = di;
        }

        #endregion

        #region EVENTHANDLERS

        private void UCInfoItem_Loaded(object sender, RoutedEventArgs e)
        {
            // Unsubscribing first makes the binding run once, although Loaded fires again whenever
            // the control re-enters a visual tree. If DataContext is not a DeviceInformation, di
            // is null and di.DBDevice throws. A device Id absent from DictParancsList throws
            // KeyNotFoundException.
            Loaded -= UCInfoItem_Loaded;
            DeviceInformation di = DataContext as DeviceInformation;
            _deviceInformation = di;
            lParancsCount.DataContext = DataSources.Instance.DictParancsList[di.DBDevice.Id].OC;
        }

        #endregion

        #region KÖZÖS MŰKÖDÉSEK

        protected override void bNaplo_Click(object sender, RoutedEventArgs e)
        {
            base.bNaplo_Click(sender, e);
            popUpSmart.IsOpen = false;
        }

        #endregion

        #region EGYEDI KÖZÖS MŰKÖDÉSEK

        protected void bEgyszeruBeallitasok_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                TalsaTix.Devices.RFIDTerminal.WindowRFIDTerminalBeallitas window = new TalsaTix.Devices.RFIDTerminal.WindowRFIDTerminalBeallitas(_deviceInformation);
                // The window is owned by the main window and kept off the taskbar. Show does not
                // block, so every click opens another window.
                window.Owner = Application.Current.MainWindow;
                window.ShowInTaskbar = false;
                window.Show();
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "bEgyszeruBeallitasok_Click", "Hiba az eszköz beállítások ablak megnyitásakor!");
            }
        }

        #endregion

        #region EGYÉB ESEMÉNYEK

        private void popUpSmart_Closed(object sender, EventArgs e)
        {
            // This is skipped while the mouse is over tbSmart. If a press on the toggle closed the
            // popup, that press unchecks the toggle itself. Unchecking here first would let the
            // same press check it again and reopen the popup.
            if (!tbSmart.IsMouseOver)
                tbSmart.IsChecked = false;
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
            // Marks the press as handled, so it stops bubbling to ancestor elements.
            e.Handled = true;
        }

        #endregion
        
    }
}
