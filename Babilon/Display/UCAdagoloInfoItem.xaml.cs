/*
 * A WPF card for one device: it receives a DeviceInformation as its DataContext and, on its first
 * Loaded event, stores it in _deviceInformation and points lParancsCount at that device's OC entry
 * in DataSources.Instance.DictParancsList. Two buttons insert the RELE_BE or RELE_KI command for
 * the device through ParancsRepository and keep the inserted result in
 * DataSources.Instance.DBParancsAct. The tbSmart toggle and popUpSmart keep their open state in
 * step, and every popup action closes the popup. Failures in the actions are logged and shown in a
 * message box instead of being rethrown.
 */
using System;
using System.Windows;
using System.Windows.Input;

namespace Babilon.Display
{
    /// <summary>
    /// Interaction logic for UCAdagoloInfoItem.xaml
    /// </summary>
    public partial class UCAdagoloInfoItem : DeviceInfoItem2
    {
        public UCAdagoloInfoItem()
        {
            InitializeComponent();
            // The handler removes itself on its first run, so the setup it does happens once even
            // if the control is loaded again.
            this.Loaded += new RoutedEventHandler(UCInfoItem_Loaded);
        }

        public UCAdagoloInfoItem(TalsaTix.DatabaseManager.Entities.DeviceInformation di)
            : this()
        {
            // Setting DataContext here, before Loaded fires, is required, because the Loaded
            // handler reads the device from it.
            this.DataContext = di;
        }

        private void UCInfoItem_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            this.Loaded -= new RoutedEventHandler(UCInfoItem_Loaded);
            // The as cast yields null when DataContext is not a DeviceInformation, and
            // dev.DBDevice then throws.
            TalsaTix.DatabaseManager.Entities.DeviceInformation dev = this.DataContext as TalsaTix.DatabaseManager.Entities.DeviceInformation;
            // The click handlers below read _deviceInformation, so it is unset until this handler
            // has run.
            _deviceInformation = dev;

            // The dictionary indexer throws if this device's Id has no entry in DictParancsList.
            lParancsCount.DataContext = DataSources.Instance.DictParancsList[dev.DBDevice.Id].OC;
        }
        protected override void bNaplo_Click(object sender, RoutedEventArgs e)
        {
            base.bNaplo_Click(sender, e);
            popUpSmart.IsOpen = false;
        }
        private void bReleBe_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The command's parameter string is looked up in DictParancs by the same command
                // code; DBParancsAct is assigned only if InsertParancs returns, so on an exception
                // it keeps its previous value.
                DataSources.Instance.DBParancsAct = new TalsaTix.DatabaseManager.ParancsRepository(DataSources.Instance.CreateRepositoryInfo()).InsertParancs(_deviceInformation.DBDevice, TalsaTix.Devices.Command.RELE_BE, TalsaTix.Devices.Command.DictParancs[TalsaTix.Devices.Command.RELE_BE].ParameterekString, 0);
                Program.ShowInformationMessageBox("Relé be parancs kiadva!");
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "bReleBe_Click", "Hiba a Relé be parancs kiadásakor!");
            }
        }

        private void bReleKi_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                DataSources.Instance.DBParancsAct = new TalsaTix.DatabaseManager.ParancsRepository(DataSources.Instance.CreateRepositoryInfo()).InsertParancs(_deviceInformation.DBDevice, TalsaTix.Devices.Command.RELE_KI, TalsaTix.Devices.Command.DictParancs[TalsaTix.Devices.Command.RELE_KI].ParameterekString, 0);
                Program.ShowInformationMessageBox("Relé ki parancs kiadva!");
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "bReleKi_Click", "Hiba a Relé ki parancs kiadásakor!");
            }
        }
        protected void bEgyszeruBeallitasok_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                popUpSmart.IsOpen = false;
                // The main window owns this window, and Show is modeless, so this handler returns
                // at once and more than one settings window can be open.
                TalsaTix.Devices.Adagolo.WindowAdagoloBeallitas win = new TalsaTix.Devices.Adagolo.WindowAdagoloBeallitas(_deviceInformation) { Owner = Application.Current.MainWindow, ShowInTaskbar = false };
                win.Show();
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "bEgyszeruBeallitasok_Click", "Hiba az eszköz beállítások ablak megnyitásakor!");
            }
        }

        private void popUpSmart_Closed(object sender, EventArgs e)
        {
            // While the pointer is over tbSmart, IsChecked is left alone, so a click on the toggle
            // itself decides its state instead of being undone here.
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
            // Marking left clicks on the grid handled stops them from bubbling to the ancestor
            // elements.
            e.Handled = true;
        }
    }
}
