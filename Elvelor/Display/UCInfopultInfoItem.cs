using Babilon.Display;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Controls.Primitives;
using TalsaTix.WPF.Controls;
using TalsaTix.Devices;
using TalsaTix.DatabaseManager;
using Babilon.Display;

namespace Elvelor.Display
{
	/// <summary>
	/// Interaction logic for UCInfopultInfoItem.xaml
	/// </summary>
	public partial class UCInfopultInfoItem : DeviceInfoItem2
	{
		/// <summary>
		/// Létrehozza a usercontrolt.
		/// </summary>
		public UCInfopultInfoItem()
			: base()
		{
			InitializeComponent();

			// Loaded is hooked here so that DataContext, which the second constructor sets after
			// this one returns, is already in place when the handler runs.
			this.Loaded += new RoutedEventHandler(UCInfoItem_Loaded);
		}

		/// <summary>
		/// Létrehozza a usercontrolt és beállítja a visszatérési információk objektumot.
		/// </summary>
		/// <param name="di">Eszköz visszatérési információk objektum</param>
		public UCInfopultInfoItem(TalsaTix.DatabaseManager.Entities.DeviceInformation di)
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

        #region GetPopupSmart

        /// <summary>
        /// Visszaadja a szmart popup-ot.
        /// </summary>
        /// <returns>Popup vezérlő.</returns>
        protected override System.Windows.Controls.Primitives.Popup GetPopupSmart()
        {
            return popUpSmart;
        }

        #endregion GetPopupSmart

		#endregion Popup

        #region Command

		#region bNaplo_Click

        /// <summary>
        /// A Részletes vezérlőn lenyomták.
        /// </summary>
        /// <param name="sender">RészletesButton (FunctionButton)</param>
        /// <param name="e">Parancs</param>
		protected override void bNaplo_Click(object sender, RoutedEventArgs e)
		{
            // The base handler runs first. The popup is then closed so it does not stay over the
            // log view that was just opened.
            base.bNaplo_Click(sender, e);
            popUpSmart.IsOpen = false;
		}

		#endregion bNaplo_Click

        #region bReleBe_Click

        /// <summary>
        /// Relé be parancsot ad ki.
        /// </summary>
        /// <param name="sender">bReleBe (FunctionButton)</param>
        /// <param name="e">Parancs</param>
        private void bReleBe_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Each click builds a new repository, so no connection is held by the tile between
                // commands.
                ParancsRepository repository = new ParancsRepository(DataSources.Instance.CreateRepositoryInfo());
                // The new command is stored as the current command in DataSources. Its parameters
                // are the default ones registered for the relay-on type in DictParancs, and that
                // type must be present there or the lookup throws.
                DataSources.Instance.DBParancsAct =
                    repository.InsertParancs(this._deviceInformation.DBDevice, TalsaTix.Devices.Command.RELE_BE, TalsaTix.Devices.Command.DictParancs[TalsaTix.Devices.Command.RELE_BE].ParameterekString, 0);
                // The message only confirms that the command was saved; it says nothing about
                // whether the device has run it.
                Program.ShowInformationMessageBox("Relé be parancs kiadva!");
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "bReleBe_Click", "Hiba a Relé be parancs kiadásakor!");
            }
        }

        #endregion bReleBe_Click

        #region bReleKi_Click

        /// <summary>
        /// Relé ki parancsot ad ki.
        /// </summary>
        /// <param name="sender">bReleKi (FunctionButton)</param>
        /// <param name="e">Parancs</param>
        private void bReleKi_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                ParancsRepository repository = new ParancsRepository(DataSources.Instance.CreateRepositoryInfo());
                // The new command replaces the current one in DataSources. Its parameters are the
                // defaults for the relay-off type, which must be present in DictParancs.
                DataSources.Instance.DBParancsAct =
                    repository.InsertParancs(this._deviceInformation.DBDevice, TalsaTix.Devices.Command.RELE_KI, TalsaTix.Devices.Command.DictParancs[TalsaTix.Devices.Command.RELE_KI].ParameterekString, 0);
                // The message only confirms that the command was saved, not that the device has
                // run it.
                Program.ShowInformationMessageBox("Relé ki parancs kiadva!");
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "bReleKi_Click", "Hiba a Relé ki parancs kiadásakor!");
            }
        }

        #endregion bReleKi_Click

		#region bEgyszeruBeallitasok_Click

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
                // The popup is closed before the window opens so it does not float above the new
                // window.
                popUpSmart.IsOpen = false;
				TalsaTix.Devices.Infopult.WindowInfopultBeallitas win =
					new TalsaTix.Devices.Infopult.WindowInfopultBeallitas(_deviceInformation);
				win.Owner = Application.Current.MainWindow;
				win.ShowInTaskbar = false;
				win.Show();
			}
			catch (Exception ex)
			{
				Program.LogExceptionAndMessageBox(ex, "bEgyszeruBeallitasok_Click", "Hiba az eszköz beállítások ablak megnyitásakor!");
			}
		}

		#endregion bEgyszeruBeallitasok_Click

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
			// A click on the toggle button also closes the popup first. Unchecking here would let
			// that click re-check the button and reopen the popup.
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
            // Marking the click handled stops it reaching elements beneath the popup content, so
            // clicks inside the popup do not act on the tile.
            e.Handled = true;
        }

        #endregion Border_MouseLeftButtonDown

	}
}
