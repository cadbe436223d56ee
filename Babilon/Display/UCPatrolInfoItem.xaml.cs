/*
 * Shows one patrol device as a list item. A constructor puts the DeviceInformation in DataContext,
 * and the first Loaded event copies it into the inherited _deviceInformation field and binds
 * lParancsCount to that device's entry in DataSources.Instance.DictParancsList. The tbSmart toggle
 * and popUpSmart mirror each other's open state. The settings button passes _deviceInformation on,
 * so it depends on Loaded having run.
 */
#region Using directives

using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using TalsaTix.DatabaseManager.Entities;

#endregion

namespace Babilon.Display
{
	/// <summary>
	/// Interaction logic for UCPatrolInfoItem.xaml
	/// </summary>
	public partial class UCPatrolInfoItem : DeviceInfoItem2
	{
        public UCPatrolInfoItem()
            : base()
		{
			InitializeComponent();
			this.Loaded += new RoutedEventHandler(UCPatrolInfoItem_Loaded);
		}

		public UCPatrolInfoItem(DeviceInformation di)
			: this()
		{
			this.DataContext = di;
		}

		/// <summary>
		/// Object initialization func after Loaded event
		/// </summary>
		private void UCPatrolInfoItem_Loaded(object sender, RoutedEventArgs e)
		{
			// Detaching makes this setup run only once, even if the control is loaded again after
			// being moved in the visual tree. Removing with a new delegate works because delegates
			// compare by target and method.
			this.Loaded -= new RoutedEventHandler(UCPatrolInfoItem_Loaded);
			DeviceInformation di = this.DataContext as DeviceInformation;
			_deviceInformation = di;

			// Command Label DataContext
            lParancsCount.DataContext = DataSources.Instance.DictParancsList[di.DBDevice.Id].OC;

		}

		/// <summary>
		/// Supplies the inherited code with this control's popUpSmart.
		/// </summary>
		protected override Popup GetPopupSmart()
		{
			return popUpSmart;
		}

		#region Eszköz INFO funkciók

		#region Beállítások

		protected void bEgyszeruBeallitasok_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				TalsaTix.Devices.Patrol.WindowPatrolBeallitas wbeallitas = new TalsaTix.Devices.Patrol.WindowPatrolBeallitas(_deviceInformation);
                // The owned window is modeless, stays above the main window and is left out of the
                // taskbar. Each click opens a new window.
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
			// This is skipped while the pointer is over tbSmart, because the click on tbSmart then
			// toggles it itself.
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
            // Átvételkor a itemtől ne ugorjon a keresztülható gombok
            tbMikorVoltBekapcsolva.IsChecked = false;
            tbMikorMozgott.IsChecked = false;
            tbMerreJart.IsChecked = false;
            tbMikorVoltTapon.IsChecked = false;
            // Marking the event handled stops it bubbling to the containing elements.
            e.Handled = true;
        }
	}
}
