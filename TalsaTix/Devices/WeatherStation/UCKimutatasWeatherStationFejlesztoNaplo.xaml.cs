/*
 * Queries log records for one device over a chosen date range, limited to the log types picked in
 * a multi-select list, and shows them through OCEntities. Refresh collects the selected type codes
 * and refreshes the date filter. It then runs the data manager's query on a worker thread through
 * the delegate's BeginInvoke and shows a progress bar. The callback returns to the
 * SynchronizationContext captured in the constructor, replaces OCEntities and closes the progress
 * bar. Refresh reads _device, which only the DeviceInformation constructor sets.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using TalsaTix.Log;
using TalsaTix.WPF.Controls;
using Babilon.Display;
using TalsaTix.DatabaseManager.Entities;
using Babilon.Display.Utils;
using TalsaTix.Classes;
using TalsaTix.DatabaseManager;

namespace TalsaTix.Devices.WeatherStation
{
	public partial class UCKimutatasWeatherStationFejlesztoNaplo : UserControl
	{
		/// <summary>
		/// The default collection in the metadata is one instance shared by every control of this
		/// type until a query assigns a new one.
		/// </summary>
		public static readonly DependencyProperty OCEntitiesProperty = DependencyProperty.Register("OCEntities", typeof(ObservableCollection<ANaploRekord>), typeof(UCKimutatasWeatherStationFejlesztoNaplo), new PropertyMetadata(new ObservableCollection<ANaploRekord>()));

		private SynchronizationContext _context;
		protected string _ucName = "";
		protected DeviceInformation _deviceInformation;
		protected DBDevice _device;

		public UCKimutatasWeatherStationFejlesztoNaplo()
		{
			InitializeComponent();

			_ucName = "eszköz napló";
			// Captured here so the query callback can hand its work back to the thread that built
			// the control.
			_context = SynchronizationContext.Current;
			Loaded += UCKimutatasWeatherStationNaplo_Loaded;

			mddcbLogTipus.ItemsSource = LogType.GetEszkozOsszesLogTipusEnum(46);
			// Sorted by the Nev property after the items are set, so the list shows in name order.
			mddcbLogTipus.Sort("Nev", System.ComponentModel.ListSortDirection.Ascending);
		}

		public UCKimutatasWeatherStationFejlesztoNaplo(DeviceInformation di) : this()
		{
			_deviceInformation = di;
			_device = di.DBDevice;
		}



		public ObservableCollection<ANaploRekord> OCEntities
		{
			get { return (ObservableCollection<ANaploRekord>)GetValue(OCEntitiesProperty); }
			set { SetValue(OCEntitiesProperty, value); }
		}

		private FilterDateTime FDT
		{
			get { return dts.FilterDateTime; }
		}

		#region Init dispose
		public void Init()
		{
			OCEntities.Clear();
			mddcbLogTipus.UnselectAll();
			dts.SelectToday();
		}

		public virtual void Dispose()
		{
			OCEntities.Clear();
		}
		#endregion

		private void UCKimutatasWeatherStationNaplo_Loaded(object sender, RoutedEventArgs e)
		{
			try
			{
				// The handler removes itself, so its body runs only on the first load.
				Loaded -= UCKimutatasWeatherStationNaplo_Loaded;
			}
			catch (Exception ex)
			{
				Program.LogExceptionAndMessageBox(ex, "UCKimutatasWeatherStationNaplo_Loaded", string.Format("Hiba az {0} betöltésekor!", _ucName));
			}
		}

		private void refresh_OnClick(object sender, RoutedEventArgs e)
		{
			try
			{
				// One Tipus per selected item. With nothing selected the list is empty and is
				// passed on unchanged.
				List<int> listLogTipus = new List<int>();
				foreach (EnumEntity item in mddcbLogTipus.SelectedItems)
				{
					listLogTipus.Add(item.Tipus);
				}

				// Refreshed before FDT is read, so the query uses the dates currently chosen.
				dts.RefreshDateTimeFilter();
				LekerdezesAsync(_device.Id, FDT, listLogTipus);
			}
			catch (Exception ex)
			{
				Program.LogExceptionAndMessageBox(ex, "refresh_OnClick", string.Format("Hiba a {0} lekérdezésekor", _ucName));
			}
		}

		private void _updateEntities(List<ANaploRekord> entities)
		{
			// A new collection is assigned rather than the old one refilled, so bindings see a new
			// OCEntities value.
			OCEntities = new ObservableCollection<ANaploRekord>(entities);
		}

		private void export_OnClick(object sender, RoutedEventArgs e)
		{
			try
			{
				Babilon.Display.Utils.Utils.ExportCSV8(dataGrid);
			}
			catch (Exception ex)
			{
				Program.LogExceptionAndMessageBox(ex, "Export", "Hiba az exportáláskor!");
			}
		}

		private void tc_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			var tc = sender as TabControl;
			if (tc == null) return;
			// Every tab is asked to update its image, not just the newly selected one. Each item
			// is cast to MyImageTabItem.
			foreach (MyImageTabItem mitem in tc.Items)
			{
				_changeTabItemIcon(mitem);
			}
		}

		private void _changeTabItemIcon(TabItem ti)
		{
			(ti as MyImageTabItem).ChangeImage();
		}

		#region Async lekerdezés

		public delegate List<ANaploRekord> AsyncLekerdezesDelegate(uint eszkozId, FilterDateTime filter, List<int> listLogTipus);

		private void LekerdezesAsync(uint eszkozId, FilterDateTime filter, List<int> listLogTipus)
		{
			AsyncLekerdezesDelegate d = DataSources.Instance.DataManager.EszkozKimutatasWeatherStationFejlesztoiNaplo;

			// BeginInvoke runs the query on a thread-pool thread. The delegate is passed as the
			// state so the callback can call EndInvoke on it.
			d.BeginInvoke(eszkozId, filter, listLogTipus, new AsyncCallback(LekerdezesCallbackMethod), d);
			Program.ShowProgressBar(string.Format("{0} lekérdezése...", _ucName), 0, true, "Kérem várjon");
		}

		private void LekerdezesCallbackMethod(IAsyncResult ar)
		{
			// Send blocks the worker thread until the UI-thread work finishes. EndInvoke rethrows
			// any exception from the query into the catch below, and finally closes the progress
			// bar in either case.
			_context.Send(o =>
			{
				try
				{
					IAsyncResult ar2 = (IAsyncResult)o;
					AsyncLekerdezesDelegate del = (AsyncLekerdezesDelegate)ar2.AsyncState;

					List<ANaploRekord> entities = del.EndInvoke(ar2);

					_updateEntities(entities);
				}
				catch (Exception ex)
				{
					Program.LogExceptionAndMessageBox(ex, "LekerdezesCallbackMethod", string.Format("Hiba az {0} lekérdezésekor!", _ucName));
				}
				finally
				{
					Program.CloseProgressBar();
				}
			}, ar);
		}
		#endregion

	}
}
