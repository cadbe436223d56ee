/*
 * Shows one device from a DeviceInformation. On first load it binds lParancsCount to that device's
 * OC entry in DataSources.Instance.DictParancsList. bSMSKuldes_Click opens a modeless
 * WindowSMSKuldoCommand for the same device.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

using TalsaTix.DatabaseManager.Entities;
using TalsaTix.WPF.Controls;

using TalsaTix.Devices.SMSKuldo;

namespace Babilon.Display
{
    /// <summary>
    /// Interaction logic for UCSMSKuldoInfoItem.xaml
    /// </summary>
    public partial class UCSMSKuldoInfoItem
    {
        #region KONSTRUKTOROK

        public UCSMSKuldoInfoItem()
        {
            InitializeComponent();
            Loaded += InfoItem_Loaded;
        }

        public UCSMSKuldoInfoItem(DeviceInformation di)
            : this()
        {
            DataContext = di;
        }

        #endregion

        #region EVENTHANDLERS

        private void InfoItem_Loaded(object sender, RoutedEventArgs e)
        {
            // This runs once. It throws if DataContext is not a DeviceInformation or if the device
            // Id is missing from DictParancsList.
            Loaded -= InfoItem_Loaded;
            DeviceInformation di = DataContext as DeviceInformation;
            _deviceInformation = di;
            lParancsCount.DataContext = DataSources.Instance.DictParancsList[di.DBDevice.Id].OC;
        }
        protected void bSMSKuldes_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Babilon.Display.Windows.WindowSMSKuldoCommand window = new Babilon.Display.Windows.WindowSMSKuldoCommand(_deviceInformation);
                // The window is owned by the main window and kept off the taskbar. Show does not
                // block, so each click opens another window. Construction errors go to the catch.
                window.Owner = Application.Current.MainWindow;
                window.ShowInTaskbar = false;
                window.Show();
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "bSMSKuldes_Click", "Hiba az SMS küldő ablak megnyitásakor!");
            }
        }

        #endregion
    }
}
