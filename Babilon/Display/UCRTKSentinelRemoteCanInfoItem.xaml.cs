/*
 * Shows one device from a DeviceInformation and issues commands to it. On first load lParancsCount
 * is bound to the device's OC entry in DataSources.Instance.DictParancsList. Each of the four
 * command buttons inserts a DBParancs row through a new ParancsRepository and makes that row
 * DataSources.Instance.DBParancsAct. Other handlers open modeless settings or WindowGSDisplay
 * windows. The tbSmart toggle and popUpSmart are kept in step, so either one can close the other.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

using TalsaTix.DatabaseManager;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.WPF.Controls;

using TalsaTix.Devices;
using TalsaTix.Devices.RTKSentinelRemoteCan;

namespace Babilon.Display
{
    /// <summary>
    /// Interaction logic for UCRTKSentinelRemoteCanInfoItem.xaml
    /// </summary>
    public partial class UCRTKSentinelRemoteCanInfoItem
    {
        #region KONSTRUKTOROK

        public UCRTKSentinelRemoteCanInfoItem()
        {
            InitializeComponent();
            Loaded += UCInfoItem_Loaded;
        }

        public UCRTKSentinelRemoteCanInfoItem(DeviceInformation di)
            : this()
        {
            DataContext = di;
        }

        #endregion

        #region EVENTHANDLERS

        private void UCInfoItem_Loaded(object sender, RoutedEventArgs e)
        {
            // Unsubscribing first makes this run once, even though Loaded can fire again. A
            // DataContext that is not a DeviceInformation leaves di null, so di.DBDevice throws. A
            // device Id missing from DictParancsList throws KeyNotFoundException.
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
            // Closes the popup once the base handling has run.
            popUpSmart.IsOpen = false;
        }

        #endregion

        #region EGYEDI KÖZÖS MŰKÖDÉSEK

        protected void bEgyszeruBeallitasok_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                WindowRTKSentinelRemoteCanBeallitas window = new WindowRTKSentinelRemoteCanBeallitas(_deviceInformation);
                window.Owner = Application.Current.MainWindow;
                // Unlike the settings windows of the other info items, this one is centred on its
                // owner. Show does not block, so repeated clicks open more windows.
                window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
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
            // This is left alone while the mouse is over tbSmart. A press on the toggle that
            // closed the popup then unchecks it, instead of checking it again and reopening the
            // popup.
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

        private void bReleBe_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                ParancsRepository pRepo = new ParancsRepository(DataSources.Instance.CreateRepositoryInfo());
                // The parameters come from Command.DictParancs under the same code. If that code
                // is missing there, KeyNotFoundException is thrown before anything is inserted,
                // and the catch logs it.
                DBParancs parancs = pRepo.InsertParancs(_deviceInformation.DBDevice, Command.RELE_BE, Command.DictParancs[Command.RELE_BE].ParameterekString);
                // Only a row that was inserted becomes DBParancsAct. The confirmation below
                // appears only after both steps succeed.
                DataSources.Instance.DBParancsAct = parancs;
                Program.ShowInformationMessageBox("Relé be parancs kiadva!");
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "bReleBe_Click", "Hiba a Relé be parancs kiadásakor!");
            }
        }

        /// <summary>
        /// Same sequence as bReleBe_Click, using Command.RELE_KI.
        /// </summary>
        private void bReleKi_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                ParancsRepository pRepo = new ParancsRepository(DataSources.Instance.CreateRepositoryInfo());
                DBParancs parancs = pRepo.InsertParancs(_deviceInformation.DBDevice, Command.RELE_KI, Command.DictParancs[Command.RELE_KI].ParameterekString);
                DataSources.Instance.DBParancsAct = parancs;
                Program.ShowInformationMessageBox("Relé ki parancs kiadva!");
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "bReleKi_Click", "Hiba a Relé ki parancs kiadásakor!");
            }
        }

        /// <summary>
        /// Same sequence, using Command.OC_BE.
        /// </summary>
        private void bOCBe_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                ParancsRepository pRepo = new ParancsRepository(DataSources.Instance.CreateRepositoryInfo());
                DBParancs parancs = pRepo.InsertParancs(_deviceInformation.DBDevice, Command.OC_BE, Command.DictParancs[Command.OC_BE].ParameterekString);
                DataSources.Instance.DBParancsAct = parancs;
                Program.ShowInformationMessageBox("OC be parancs kiadva!");
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "bOCBe_Click", "Hiba az OC be parancs kiadásakor!");
            }
        }

        /// <summary>
        /// Same sequence, using Command.OC_KI.
        /// </summary>
        private void bOCKi_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                ParancsRepository pRepo = new ParancsRepository(DataSources.Instance.CreateRepositoryInfo());
                DBParancs parancs = pRepo.InsertParancs(_deviceInformation.DBDevice, Command.OC_KI, Command.DictParancs[Command.OC_KI].ParameterekString);
                DataSources.Instance.DBParancsAct = parancs;
                Program.ShowInformationMessageBox("OC ki parancs kiadva!");
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "bOCKi_Click", "Hiba az OC ki parancs kiadásakor!");
            }
        }

        /// <summary>
        /// This uses the tunnelling preview event and leaves it unhandled, so the press keeps
        /// routing after this handler. Each press opens a new WindowGSDisplay.
        /// </summary>
        private void GSDisplay_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                WindowGSDisplay window = new WindowGSDisplay(_deviceInformation);
                window.Owner = Application.Current.MainWindow;
                window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                window.ShowInTaskbar = false;
                window.Show();
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "GSDisplay_PreviewMouseLeftButtonDown", "Hiba a GS Display ablak megnyitásakor!");
            }
        }
        #endregion
    }
}
