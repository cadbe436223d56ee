/*
 * Shows one device from a DeviceInformation. On first load it binds lParancsCount to that device's
 * OC entry in DataSources.Instance.DictParancsList. It exposes popUpSmart to base-class code
 * through GetPopupSmart and opens a modeless WindowWeatherStationBeallitas on request. Four small
 * handlers keep the tbSmart toggle and popUpSmart in step.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Xml.Serialization;

using TalsaTix.DatabaseManager;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.WPF.Controls;

using TalsaTix.Devices.WeatherStation;

namespace Babilon.Display
{
    /// <summary>
    /// Interaction logic for UCWeatherStationInfoItem.xaml
    /// </summary>
    public partial class UCWeatherStationInfoItem
    {
        #region KONSTRUKTOROK

        public UCWeatherStationInfoItem()
        {
            InitializeComponent();
            Loaded += UCInfoItem_Loaded;
        }

        public UCWeatherStationInfoItem(DeviceInformation di)
            : this()
        {
            DataContext = di;
        }

        #endregion

        #region EVENTHANDLERS

        private void UCInfoItem_Loaded(object sender, RoutedEventArgs e)
        {
            // This runs once. It throws if DataContext is not a DeviceInformation or if the device
            // Id is missing from DictParancsList.
            Loaded -= UCInfoItem_Loaded;
            DeviceInformation di = DataContext as DeviceInformation;
            _deviceInformation = di;
            lParancsCount.DataContext = DataSources.Instance.DictParancsList[di.DBDevice.Id].OC;
        }

        #endregion

        #region KÖZÖS MŰKÖDÉSEK

        /// <summary>
        /// Any base-class code that asks for the popup through GetPopupSmart gets this item's
        /// popUpSmart.
        /// </summary>
        protected override Popup GetPopupSmart() { return popUpSmart; }

        #endregion

        #region EGYEDI KÖZÖS MŰKÖDÉSEK

        protected void bEgyszeruBeallitasok_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                WindowWeatherStationBeallitas window = new WindowWeatherStationBeallitas(_deviceInformation);
                // The window is not centred on its owner. Show does not block, so each click opens
                // another window.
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
            // This is left alone while the mouse is over tbSmart. A press on the toggle that
            // closed the popup then unchecks it, instead of checking it again.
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
