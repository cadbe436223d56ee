using Babilon.Display;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Controls.Primitives;
using TalsaTix.Devices;
using TalsaTix.WPF.Controls;
using Babilon.Display;

namespace Elvelor.Display
{
	/// <summary>
	/// Interaction logic for UCTalsaTixWeatherStationInfoItem.xaml
	/// </summary>
	public partial class UCTalsaTixWeatherStationInfoItem : DeviceInfoItem2
    {
        /// <summary>
        /// Létrehozza a usercontrolt.
        /// </summary>
        public UCTalsaTixWeatherStationInfoItem()
            : base()
        {
            InitializeComponent();

            this.Loaded += new RoutedEventHandler(UCInfoItem_Loaded);
        }

        /// <summary>
        /// Létrehozza a usercontrolt és beállítja a visszatérési információk objektumot.
        /// </summary>
        /// <param name="di">Eszköz visszatérési információk objektum</param>
        public UCTalsaTixWeatherStationInfoItem(TalsaTix.DatabaseManager.Entities.DeviceInformation di)
            : this()
        {
            this.DataContext = di;
        }

		#region Loaded

        /// <summary>
        /// Ez hajtódik végre, amikor a User Control teljesen be van töltve.
        /// </summary>
        /// <param name="sender">Ki küldte.</param>
        /// <param name="e">Parancs.</param>
        void UCInfoItem_Loaded(object sender, RoutedEventArgs e)
        {
            // Loaded fires again each time the tile is re-added to the visual tree, so the handler
            // unhooks itself to bind the command count only once.
            this.Loaded -= new RoutedEventHandler(UCInfoItem_Loaded);

            // DataContext must be a DeviceInformation whose device already has an entry in
            // DictParancsList; otherwise the lookup below throws on null or a missing key.
            TalsaTix.DatabaseManager.Entities.DeviceInformation di = this.DataContext as TalsaTix.DatabaseManager.Entities.DeviceInformation;
            _deviceInformation = di;
            lParancsCount.DataContext = DataSources.Instance.DictParancsList[di.DBDevice.Id].OC;
        }

        #endregion Loaded

        #region Popup

        /// <summary>
        /// Visszaadja a szmart popup-ot.
        /// </summary>
        /// <returns>Popup vezérlő.</returns>
        protected override Popup GetPopupSmart()
        {
            // The base class reaches the popup only through this override, so it must return the
            // same instance the toggle button opens.
            return popUpSmart;
        }

        #endregion Popup

        #region Command

        #region EgyszeruBeallitasok

        /// <summary>
        /// A Beállítás vezérlőn lenyomták.
        /// Beállítások ablak megjelenítésére szolgál.
        /// </summary>
        /// <param name="sender">BeállításokButton (BSDialog.FunctionButton)</param>
        /// <param name="e">Parancs</param>
        protected void bEgyszeruBeallitasok_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Show is non-modal, so the window keeps its own reference to the device
                // information while the tile stays usable.
                TalsaTix.Devices.TalsaTixWeatherStation.WindowTalsaTixWeatherStationBeallitas win =
                    new TalsaTix.Devices.TalsaTixWeatherStation.WindowTalsaTixWeatherStationBeallitas(_deviceInformation);
                // With MainWindow as owner, the settings window stays above it and closes with it.
                win.Owner = Application.Current.MainWindow;
                win.ShowInTaskbar = false;
                win.Show();
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "bEgyszeruBeallitasok_Click", "Hiba az eszköz beállítások ablak megnyitásakor!");
            }
        }
        #endregion EgyszeruBeallitasok
		#endregion Command

        #region popUpSmart

        #region popUpSmart_Closed

        /// <summary>
        /// A Popup vezérlő bezárásakor következik be ez az esemény.
        /// </summary>
        /// <param name="sender">PopUp (Popup)</param>
        /// <param name="e">Parancs.</param>
        private void popUpSmart_Closed(object sender, EventArgs e)
        {
            // A click on the toggle button itself also closes the popup first. Unchecking here
            // would let that click re-check the button and reopen the popup, so the button is left
            // to uncheck itself.
            if (!tbSmart.IsMouseOver)
                tbSmart.IsChecked = false;
        }

        #endregion popUpSmart_Closed

        #region tbSmart_Checked

        /// <summary>
        /// Ha a ToggleButtont bekapcsolták.
        /// Megnyítja a popup vezérlőt.
        /// </summary>
        /// <param name="sender">tbSmart (ToggleButton)</param>
        /// <param name="e">Parancs</param>
        private void tbSmart_Checked(object sender, RoutedEventArgs e)
        {
            popUpSmart.IsOpen = true;
        }

        #endregion tbSmart_Checked

        #region tbSmart_Unchecked

        /// <summary>
        /// Ha a ToggleButtont kikapcsolták.
        /// Bezárja a popup vezérlőt.
        /// </summary>
        /// <param name="sender">ToggleButton</param>
        /// <param name="e">Parancs</param>
        private void tbSmart_Unchecked(object sender, RoutedEventArgs e)
        {
            popUpSmart.IsOpen = false;
        }

        #endregion tbSmart_Unchecked

        #endregion popUpSmart

        #region Border_MouseLeftButtonDown

        /// <summary>
        /// A borderPopUp-on (Border) kattintottak 1x.
        /// </summary>
        /// <param name="sender">borderPopUp (Border)</param>
        /// <param name="e">Parancs</param>
        private void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Marking the click handled stops it reaching elements beneath the popup content, so a
            // click inside the popup does not act on the tile.
            e.Handled = true;
        }

        #endregion Border_MouseLeftButtonDown

    }
}
