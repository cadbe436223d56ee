/*
 * Shows one RFID PIN reader device as a list item. A constructor puts the DeviceInformation in
 * DataContext, and the first Loaded event copies it into _deviceInformation and binds
 * lParancsCount to the device's DictParancsList entry. The tbSmart toggle drives popUpSmart. The
 * popup's log and settings actions both use _deviceInformation, so they rely on Loaded having run.
 */
#region Using directives

using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using TalsaTix.DatabaseManager.Entities;

#endregion

namespace Babilon.Display
{
	/// <summary>
	/// Interaction logic for UCRFIDReader4PinInfoItem.xaml
	/// </summary>
	public partial class UCRFIDReader4PinInfoItem : DeviceInfoItem2
	{
        public UCRFIDReader4PinInfoItem()
            : base()
		{
			InitializeComponent();
			this.Loaded += new RoutedEventHandler(UCInfoItem_Loaded);
		}

		public UCRFIDReader4PinInfoItem(DeviceInformation di)
			: this()
		{
			this.DataContext = di;
		}

		/// <summary>
		/// Object initialization func after Loaded event
		/// </summary>
		private void UCInfoItem_Loaded(object sender, RoutedEventArgs e)
		{
			// This runs once. DataContext must by now be a DeviceInformation whose DBDevice.Id is
			// a key in DictParancsList.
			this.Loaded -= new RoutedEventHandler(UCInfoItem_Loaded);
			DeviceInformation di = this.DataContext as DeviceInformation;
			_deviceInformation = di;

			// Command Label DataContext
            lParancsCount.DataContext = DataSources.Instance.DictParancsList[di.DBDevice.Id].OC;
		}

		protected override void bNaplo_Click(object sender, RoutedEventArgs e)
		{
			base.bNaplo_Click(sender, e);
			// Closing the popup raises popUpSmart_Closed, which unchecks tbSmart when the pointer
			// is not over it.
			popUpSmart.IsOpen = false;
		}

		#region Eszköz INFO funkciók

		#region Beállítások

		protected void bEgyszeruBeallitasok_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				TalsaTix.Devices.RFIDReader4Pin.WindowRFIDReader4PinBeallitas wbeallitas = new TalsaTix.Devices.RFIDReader4Pin.WindowRFIDReader4PinBeallitas(_deviceInformation);
                // The window is modeless and owned by the main window, so it stays above it and is
                // kept off the taskbar. Exceptions are logged and shown rather than leaving the
                // handler.
                wbeallitas.Owner = App.Current.MainWindow;
				wbeallitas.ShowInTaskbar = false;
				wbeallitas.Show();
			}
			catch (Exception exc)
			{
				Program.LogExceptionAndMessageBox(exc, "bEgyszeruBeallitasok_Click", "Hiba az eszköz beállítások ablak megnyitásakor!");
			}
		}
		#endregion

		#region Rokon popup

		private void popUpSmart_Closed(object sender, EventArgs e)
		{
			// The close is left to tbSmart's own click when the pointer is over it, so the toggle
			// is not checked again.
			if (tbSmart.IsMouseOver == false)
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
		#endregion
        #endregion


        private void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Handling the mouse-down keeps it from reaching the containing elements.
            e.Handled = true;
        }
    }

}
