/*
 * WPF code-behind for a device control offering a settings window chosen by ParserDisplay and a
 * command count. The DeviceInformation given to the constructor becomes the DataContext. Loaded
 * then copies it into _deviceInformation, which the settings handler needs, and binds
 * lParancsCount. Three handlers keep tbSmart and popUpSmart in step.
 */
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.Devices;
using Babilon.Display;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Babilon.Display;

namespace Elvelor.Display
{
    /// <summary>
    /// Interaction logic for UCTalsaTixWeatherStationRTKBazisInfoItem.xaml
    /// </summary>
    public partial class UCTalsaTixWeatherStationRTKBazisInfoItem : DeviceInfoItem2
    {
        public UCTalsaTixWeatherStationRTKBazisInfoItem()
        {
            InitializeComponent();
            this.Loaded += UCInfoItem_Loaded;
        }
        public UCTalsaTixWeatherStationRTKBazisInfoItem(DeviceInformation di)
            : this()
        {
            this.DataContext = di;
        }

        /// <summary>
        /// Detaching first means this runs once per control. The DictParancsList lookup requires an
        /// entry for this device's Id.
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
        /// The settings window is owned by the main window and shown modeless, and failures are
        /// logged and reported.
        /// </summary>
        protected void bEgyszeruBeallitasok_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Window w = ParserDisplay.GetWindowEszkozBeallitas(_deviceInformation);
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
        /// When the popup closes with the pointer away from tbSmart, the toggle is unchecked to
        /// match. Otherwise the toggle's own click sets it.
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
        /// Handling the press stops it from bubbling past this grid.
        /// </summary>
        private void Grid_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            e.Handled = true;
        }
    }
}
