/*
 * WPF code-behind for a device control that opens a log view or the
 * WindowTalsaTixWeatherStationNagyNodeBeallitas settings window, and binds a command count. The
 * constructor sets the DeviceInformation as DataContext. The one-time Loaded handler copies it
 * into _deviceInformation for the click handlers and binds lParancsCount to this device's OC from
 * DictParancsList. The tbSmart toggle opens and closes popUpSmart, and closing the popup resets
 * the toggle.
 */
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.Devices;
using TalsaTix.Devices.TalsaTixWeatherStationNagyNode;
using Babilon.Display;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Babilon.Display.Windows;
using Babilon.Display;

namespace Elvelor.Display
{
    /// <summary>
    /// Interaction logic for UCTalsaTixWeatherStationNagyNodeInfoItem.xaml
    /// </summary>
    public partial class UCTalsaTixWeatherStationNagyNodeInfoItem : DeviceInfoItem2
    {
        public UCTalsaTixWeatherStationNagyNodeInfoItem()
        {
            InitializeComponent();
            this.Loaded += UCInfoItem_Loaded;
        }
        public UCTalsaTixWeatherStationNagyNodeInfoItem(DeviceInformation di)
            : this()
        {
            this.DataContext = di;
        }

        /// <summary>
        /// Removing the handler before doing the work stops it from rerunning when the control is
        /// reloaded. If the DataContext is not a DeviceInformation, the DBDevice access throws.
        /// </summary>
        void UCInfoItem_Loaded(object sender, RoutedEventArgs e)
        {
            this.Loaded -= UCInfoItem_Loaded;

            var deviceInformation = this.DataContext as DeviceInformation;
            _deviceInformation = deviceInformation;

            lParancsCount.DataContext = DataSources.Instance.DictParancsList[deviceInformation.DBDevice.Id].OC;
        }

        protected override Popup GetPopupSmart()
        {
            return this.popUpSmart;
        }

        /// <summary>
        /// Replaces the inherited press handler and does not call it: a press opens
        /// WindowEszkozKimutatas in Naplo mode with the main window as owner.
        /// </summary>
        protected override void bCsatlakozas_PreviewMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            try
            {
                var w = new Babilon.Display.Windows.WindowEszkozKimutatas(_deviceInformation, Babilon.Display.Windows.EszkozKimutatasTipus.Naplo);
                w.Owner = System.Windows.Application.Current.MainWindow;
                w.ShowInTaskbar = false;
                w.Show();
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "bCsatlakozas_PreviewMouseLeftButtonDown", "Hiba a kimutatások ablak megnyitásakor!");
            }
        }
        /// <summary>
        /// The window is modeless, so the handler returns straight away. Exceptions from building
        /// or showing it are logged and shown rather than propagated.
        /// </summary>
        protected void bEgyszeruBeallitasok_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var w = new WindowTalsaTixWeatherStationNagyNodeBeallitas(_deviceInformation);
                w.Owner = System.Windows.Application.Current.MainWindow;
                w.ShowInTaskbar = false;
                w.Show();
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "bEgyszeruBeallitasok_Click", "Hiba az eszköz beállítások ablak megnyitásakor!");
            }
        }
        /// <summary>
        /// The check is skipped while the pointer is over tbSmart, so that the toggle's own click
        /// controls its state.
        /// </summary>
        private void popUpSmart_Closed(object sender, EventArgs e)
        {
            if (!tbSmart.IsMouseOver)
                tbSmart.IsChecked = false;
        }
        private void tbSmart_Checked(object sender, RoutedEventArgs e)
        {
            this.popUpSmart.IsOpen = true;
        }
        private void tbSmart_Unchecked(object sender, RoutedEventArgs e)
        {
            this.popUpSmart.IsOpen = false;
        }
        /// <summary>
        /// The press is marked handled so it does not bubble beyond this grid.
        /// </summary>
        private void Grid_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            e.Handled = true;
        }
    }
}
