/*
 * A user control that queries a device's log records for a date range and optional log types, and
 * shows them in a grid and a multi-series chart. The refresh click reads the selected device, the
 * selected log types and the date filter, then starts the database query on a background delegate
 * and shows a progress bar. The completion callback marshals back through the synchronization
 * context captured in the constructor, fills the chart from the periodic-data records only, and
 * replaces the grid's collection with every returned record. Settings of the grid and chart are
 * saved on dispose.
 */
using TalsaTix.Classes;
using TalsaTix.DatabaseManager;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.WPF.Controls;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Threading;
using Babilon.Display;

namespace TalsaTix.Devices.TalsaTixBSSD
{
	/// <summary>
	/// Interaction logic for UCKimutatasTalsaTixBSSDNaplo.xaml
	/// </summary>
	public partial class UCKimutatasTalsaTixBSSDNaplo : UserControl, IDisposable
	{
		/// <summary>
		/// Captured at construction and used to run the query callback on the creating thread, so
		/// the control must be constructed on the UI thread; if there is no current context this
		/// stays null and the callback's Send fails.
		/// </summary>
		private SynchronizationContext _context;

		/// <summary>
		/// Set only by the DeviceInformation constructor; _device is overwritten by every refresh
		/// with the current combo selection.
		/// </summary>
		protected DeviceInformation _deviceInformation;
		protected DBDevice _device;
		protected string _ucName = "";

		#region Chart

		/// <summary>
		/// One chart series per measured value, 24 in all; _updateEntities adds one point to each
		/// per periodic-data record.
		/// </summary>
		private ChartElement _ceAkku;
		private ChartElement _ceGSMTerero;
		private ChartElement _ceTapfeszultseg;
		private ChartElement _ceAjtoTavolsag;
		private ChartElement _ceMCUHomerseklet, _ceSTSHomerseklet, _ceSHTHomerseklet, _ceSHTParatartalom;
		private ChartElement _ceDSHomerseklet1, _ceDSHomerseklet2, _ceDSHomerseklet3, _ceDSHomerseklet4, _ceDSHomerseklet5, _ceDSHomerseklet6, _ceDSHomerseklet7, _ceDSHomerseklet8;
		private ChartElement _ceOrnoAramerosseg1, _ceOrnoAramerosseg2, _ceOrnoAramerosseg3, _ceOrnoAramerosseg4, _ceOrnoAramerosseg5, _ceOrnoAramerosseg6, _ceOrnoAramerosseg7, _ceOrnoAramerosseg8;
		#endregion

		/// <summary>
		/// Stays null because nothing in this control assigns it.
		/// </summary>
		TalsaTixBSSDDBNaploRekord _lastRekord;

		string _script;

		#region Constructor
		public UCKimutatasTalsaTixBSSDNaplo()
		{
			InitializeComponent();
			_ucName = "eszköz napló";
			// Must be read here, while still on the thread that creates the control.
			_context = SynchronizationContext.Current;

			Loaded += UCKimutatasTalsaTixBSSDDBNaplo_Loaded;

			mddcbLogTipus.ItemsSource = LogType.GetEszkozOsszesLogTipusEnum(150);
			mddcbLogTipus.Sort("Nev", System.ComponentModel.ListSortDirection.Ascending);

			#region Chart

			//Akku szint [%]
			_ceAkku = new ChartElement(ChartViewType.Vonal, "Akku szint [%]", System.Windows.Media.Brushes.Black) { IsShowOnChart = false };
			// The battery and GSM series have a fixed Y range of 0 to 100 instead of scaling to
			// the data.
			_ceAkku.ChartView.IsMinMaxYValue = true;
			_ceAkku.ChartView.MinYValue = 0.0;
			_ceAkku.ChartView.MaxYValue = 100.0;
			ucChart.AddChartElement(_ceAkku);

			//GSM Térerő [%]
			_ceGSMTerero = new ChartElement(ChartViewType.Vonal, "GSM Térerő [%]", System.Windows.Media.Brushes.Blue) { IsShowOnChart = false };
			_ceGSMTerero.ChartView.IsMinMaxYValue = true;
			_ceGSMTerero.ChartView.MinYValue = 0.0;
			_ceGSMTerero.ChartView.MaxYValue = 100.0;
			ucChart.AddChartElement(_ceGSMTerero);

			//Tápfeszültség [mV]
			_ceTapfeszultseg = new ChartElement(ChartViewType.Vonal, "Tápfeszültség [mV]", System.Windows.Media.Brushes.Red);
			ucChart.AddChartElement(_ceTapfeszultseg);

			//Ajtó távolság [cm]
			_ceAjtoTavolsag = new ChartElement(ChartViewType.Vonal, "Ajtó távolság [cm]", System.Windows.Media.Brushes.Aqua) { IsShowOnChart = false };
			ucChart.AddChartElement(_ceAjtoTavolsag);

			_ceMCUHomerseklet = new ChartElement(ChartViewType.Vonal, "MCU hőmérséklet [C°]", System.Windows.Media.Brushes.Brown) { IsShowOnChart = false };
			ucChart.AddChartElement(_ceMCUHomerseklet);

			_ceSTSHomerseklet = new ChartElement(ChartViewType.Vonal, "STS szenzor hőmérséklet [C°]", System.Windows.Media.Brushes.CadetBlue) { IsShowOnChart = false };
			ucChart.AddChartElement(_ceSTSHomerseklet);

			_ceSHTHomerseklet = new ChartElement(ChartViewType.Vonal, "Hum/Temp szenzor hőmérséklet [C°]", System.Windows.Media.Brushes.Chartreuse) { IsShowOnChart = false };
			ucChart.AddChartElement(_ceSHTHomerseklet);

			_ceSHTParatartalom = new ChartElement(ChartViewType.Vonal, "Hum/Temp szenzor páratartalom [%]", System.Windows.Media.Brushes.Coral) { IsShowOnChart = false };
			ucChart.AddChartElement(_ceSHTParatartalom);

			_ceDSHomerseklet1 = new ChartElement(ChartViewType.Vonal, "Hőmérséklet 1 [C°]", System.Windows.Media.Brushes.DarkBlue) { IsShowOnChart = false };
			ucChart.AddChartElement(_ceDSHomerseklet1);

			_ceDSHomerseklet2 = new ChartElement(ChartViewType.Vonal, "Hőmérséklet 2 [C°]", System.Windows.Media.Brushes.DarkGray) { IsShowOnChart = false };
			ucChart.AddChartElement(_ceDSHomerseklet2);

			_ceDSHomerseklet3 = new ChartElement(ChartViewType.Vonal, "Hőmérséklet 3 [C°]", System.Windows.Media.Brushes.DarkGreen) { IsShowOnChart = false };
			ucChart.AddChartElement(_ceDSHomerseklet3);

			_ceDSHomerseklet4 = new ChartElement(ChartViewType.Vonal, "Hőmérséklet 4 [C°]", System.Windows.Media.Brushes.BlueViolet) { IsShowOnChart = false };
			ucChart.AddChartElement(_ceDSHomerseklet4);

			_ceDSHomerseklet5 = new ChartElement(ChartViewType.Vonal, "Hőmérséklet 5 [C°]", System.Windows.Media.Brushes.DarkOrange) { IsShowOnChart = false };
			ucChart.AddChartElement(_ceDSHomerseklet5);

			_ceDSHomerseklet6 = new ChartElement(ChartViewType.Vonal, "Hőmérséklet 6 [C°]", System.Windows.Media.Brushes.Fuchsia) { IsShowOnChart = false };
			ucChart.AddChartElement(_ceDSHomerseklet6);

			_ceDSHomerseklet7 = new ChartElement(ChartViewType.Vonal, "Hőmérséklet 7 [C°]", System.Windows.Media.Brushes.MediumSlateBlue) { IsShowOnChart = false };
			ucChart.AddChartElement(_ceDSHomerseklet7);

			_ceDSHomerseklet8 = new ChartElement(ChartViewType.Vonal, "Hőmérséklet 8 [C°]", System.Windows.Media.Brushes.LightGreen) { IsShowOnChart = false };
			ucChart.AddChartElement(_ceDSHomerseklet8);

			_ceOrnoAramerosseg1 = new ChartElement(ChartViewType.Vonal, "Orno áramerősség 1 [C°]", System.Windows.Media.Brushes.LightSalmon) { IsShowOnChart = false };
			ucChart.AddChartElement(_ceOrnoAramerosseg1);

			_ceOrnoAramerosseg2 = new ChartElement(ChartViewType.Vonal, "Orno áramerősség 2 [C°]", System.Windows.Media.Brushes.Thistle) { IsShowOnChart = false };
			ucChart.AddChartElement(_ceOrnoAramerosseg2);

			_ceOrnoAramerosseg3 = new ChartElement(ChartViewType.Vonal, "Orno áramerősség 3 [C°]", System.Windows.Media.Brushes.YellowGreen) { IsShowOnChart = false };
			ucChart.AddChartElement(_ceOrnoAramerosseg3);

			_ceOrnoAramerosseg4 = new ChartElement(ChartViewType.Vonal, "Orno áramerősség 4 [C°]", System.Windows.Media.Brushes.Peru) { IsShowOnChart = false };
			ucChart.AddChartElement(_ceOrnoAramerosseg4);

			_ceOrnoAramerosseg5 = new ChartElement(ChartViewType.Vonal, "Orno áramerősség 5 [C°]", System.Windows.Media.Brushes.OrangeRed) { IsShowOnChart = false };
			ucChart.AddChartElement(_ceOrnoAramerosseg5);

			_ceOrnoAramerosseg6 = new ChartElement(ChartViewType.Vonal, "Orno áramerősség 6 [C°]", System.Windows.Media.Brushes.OliveDrab) { IsShowOnChart = false };
			ucChart.AddChartElement(_ceOrnoAramerosseg6);

			_ceOrnoAramerosseg7 = new ChartElement(ChartViewType.Vonal, "Orno áramerősség 7 [C°]", System.Windows.Media.Brushes.Purple) { IsShowOnChart = false };
			ucChart.AddChartElement(_ceOrnoAramerosseg7);

			_ceOrnoAramerosseg8 = new ChartElement(ChartViewType.Vonal, "Orno áramerősség 8 [C°]", System.Windows.Media.Brushes.Teal) { IsShowOnChart = false };
			ucChart.AddChartElement(_ceOrnoAramerosseg8);

			#endregion Chart

		}

		/// <summary>
		/// Stores the device and preselects it in the device combo, so a refresh can run without
		/// the user picking a device.
		/// </summary>
		public UCKimutatasTalsaTixBSSDNaplo(DeviceInformation di) : this()
		{
			_deviceInformation = di;
			_device = di.DBDevice;
			SelectEszkoz();
		}

		#endregion Constructor

		#region DependencyProperty's

		/// <summary>
		/// The default in PropertyMetadata is one collection instance shared by every instance of
		/// this control until a query result replaces it with a new collection.
		/// </summary>
		public static readonly DependencyProperty OCEntitiesProperty = DependencyProperty.Register("OCEntities", typeof(ObservableCollection<TalsaTixBSSDDBNaploRekord>),
			typeof(UCKimutatasTalsaTixBSSDNaplo),
			new PropertyMetadata(new ObservableCollection<TalsaTixBSSDDBNaploRekord>()));
		public ObservableCollection<TalsaTixBSSDDBNaploRekord> OCEntities
		{
			get { return (ObservableCollection<TalsaTixBSSDDBNaploRekord>)GetValue(OCEntitiesProperty); }
			set { SetValue(OCEntitiesProperty, value); }
		}

		#endregion DependencyProperty's

		#region Properties

		private FilterDateTime FDT
		{
			get { return dts.FilterDateTime; }
		}

		#endregion Properties

		#region Public methods
		/// <summary>
		/// Resets the view to an empty grid and chart, no log-type filter and today's date range.
		/// </summary>
		public void Init()
		{
			OCEntities.Clear();
			ucChart.ResetChart();
			mddcbLogTipus.UnselectAll();
			dts.SelectToday();
		}

		public void SaveSettings()
		{
			// Returns before saving anything, including the chart settings, when the grid is not
			// available.
			if (dataGrid == null) return;
			dataGrid.SaveSettings();
			ucChart.SaveSettings();
		}

		public virtual void Dispose()
		{
			// Settings are saved before the chart is disposed, since the chart saves its own
			// settings in SaveSettings.
			SaveSettings();
			OCEntities.Clear();
			ucChart.Dispose();
		}

		/// <summary>
		/// Loads the device list if needed, then selects the entry whose Id matches _device;
		/// matching by Id finds the list's own instance even when _device is a different object.
		/// With no match the selection is left unchanged.
		/// </summary>
		public void SelectEszkoz()
		{
			if (_device == null) return;
			MaxDropDownComboBoxEszkoz_DropDownEvent(null);
			foreach (DBDevice dbd in mddcbEszkoz.ItemsSource)
			{
				if (dbd.Id == _device.Id)
				{
					mddcbEszkoz.SelectedItem = dbd;
					break;
				}
			}
		}
		#endregion Public methods

		#region Private methods

		/// <summary>
		/// Loads the device list only on the first call; later calls leave the existing list,
		/// sorted by name, untouched.
		/// </summary>
		private void MaxDropDownComboBoxEszkoz_DropDownEvent(object sender)
		{
			if (mddcbEszkoz.ItemsSource == null)
			{
				mddcbEszkoz.ItemsSource = DataSources.Instance.GetAzonosTipusuSajatEszkozok(TalsaTixBSSDDeviceType.ID);
				mddcbEszkoz.Sort("Nev", System.ComponentModel.ListSortDirection.Ascending);
			}
		}

		#endregion Private methods

		#region Events
		private void UCKimutatasTalsaTixBSSDDBNaplo_Loaded(object sender, RoutedEventArgs e)
		{
			try
			{
				// Detaches itself so the handler body runs at most once, even if the control is
				// loaded again.
				Loaded -= UCKimutatasTalsaTixBSSDDBNaplo_Loaded;
			}
			catch (Exception exp)
			{
				Program.LogExceptionAndMessageBox(exp, "UCKimutatasTalsaTixBSSDDBNaplo_Loaded", string.Format("Hiba az {0} betöltésekor!", _ucName));
			}
		}

		private void refresh_OnClick(object sender, RoutedEventArgs e)
		{
			try
			{
				// Makes sure the device list exists before its selection is read.
				MaxDropDownComboBoxEszkoz_DropDownEvent(null);

				_device = mddcbEszkoz.SelectedItem as DBDevice;
				if (_device == null)
				{
					Program.ShowWarningMessageBox("Kérem válasszon eszközt!", "Figyelmeztetés");
					return;
				}

				// Collects the numeric types of the selected log types; with nothing selected the
				// list is empty.
				List<int> listLogTipus = new List<int>();
				foreach (EnumEntity logTipus in mddcbLogTipus.SelectedItems)
				{
					listLogTipus.Add(logTipus.Tipus);
				}

				// Refreshes the filter before FDT reads it, so the query uses the current
				// date-range settings.
				dts.RefreshDateTimeFilter();
				LekerdezesAsync(_device.Id, FDT, listLogTipus);
			}
			catch (Exception exp)
			{
				Program.LogExceptionAndMessageBox(exp, "refresh_OnClick", string.Format("Hiba a {0} lekérdezésekor", _ucName));
			}
		}

		private void export_OnClick(object sender, System.Windows.RoutedEventArgs e)
		{
			try
			{
				// Exports what the grid currently holds, not a new query.
				Babilon.Display.Utils.Utils.ExportCSV8(dataGrid);
			}
			catch (Exception exp)
			{
				Program.LogExceptionAndMessageBox(exp, "Export", "Hiba az exportáláskor!");
			}
		}

		#endregion Events

		/// <summary>
		/// Runs on the UI thread through the callback. The chart is cleared and rebuilt inside
		/// BeginUpdate/EndUpdate, and only BSSD_PERIODIKUS_ADATOK records add points. Example: 10
		/// returned records with 4 periodic ones give 4 points in each of the 24 series, while the
		/// grid lists all 10.
		/// </summary>
		private void _updateEntities(List<TalsaTixBSSDDBNaploRekord> entities)
		{
			ucChart.ResetChart();
			ucChart.BeginUpdate();

			foreach (TalsaTixBSSDDBNaploRekord e in entities)
			{
				if (e.LogTipus == (int)LogTipusModel150Kesz.BSSD_PERIODIKUS_ADATOK)
				{
					_ceAkku.Add(e.DatumIdo, e.Battery);
					_ceGSMTerero.Add(e.DatumIdo, e.GsmSignal);
					_ceTapfeszultseg.Add(e.DatumIdo, e.Vin);
					_ceAjtoTavolsag.Add(e.DatumIdo, e.Distance);

					_ceMCUHomerseklet.Add(e.DatumIdo, e.McuTemp);
					_ceSTSHomerseklet.Add(e.DatumIdo, e.Sts);
					_ceSHTHomerseklet.Add(e.DatumIdo, e.ShtTemp);
					_ceSHTParatartalom.Add(e.DatumIdo, e.ShtHum);

					_ceDSHomerseklet1.Add(e.DatumIdo, e.DsTemp1);
					_ceDSHomerseklet2.Add(e.DatumIdo, e.DsTemp2);
					_ceDSHomerseklet3.Add(e.DatumIdo, e.DsTemp3);
					_ceDSHomerseklet4.Add(e.DatumIdo, e.DsTemp4);
					_ceDSHomerseklet5.Add(e.DatumIdo, e.DsTemp5);
					_ceDSHomerseklet6.Add(e.DatumIdo, e.DsTemp6);
					_ceDSHomerseklet7.Add(e.DatumIdo, e.DsTemp7);
					_ceDSHomerseklet8.Add(e.DatumIdo, e.DsTemp8);

					_ceOrnoAramerosseg1.Add(e.DatumIdo, e.OrnoActivePower1);
					_ceOrnoAramerosseg2.Add(e.DatumIdo, e.OrnoActivePower2);
					_ceOrnoAramerosseg3.Add(e.DatumIdo, e.OrnoActivePower3);
					_ceOrnoAramerosseg4.Add(e.DatumIdo, e.OrnoActivePower4);
					_ceOrnoAramerosseg5.Add(e.DatumIdo, e.OrnoActivePower5);
					_ceOrnoAramerosseg6.Add(e.DatumIdo, e.OrnoActivePower6);
					_ceOrnoAramerosseg7.Add(e.DatumIdo, e.OrnoActivePower7);
					_ceOrnoAramerosseg8.Add(e.DatumIdo, e.OrnoActivePower8);
				}
			}

			ucChart.EndUpdate();
			// Assigns a new collection rather than refilling the old one, so the grid binding sees
			// a single property change.
			OCEntities = new ObservableCollection<TalsaTixBSSDDBNaploRekord>(entities);
		}

		/// <summary>
		/// Every tab item's image is refreshed on each selection change, not only the newly
		/// selected and deselected ones.
		/// </summary>
		private void tc_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			TabControl tabControl = sender as TabControl;
			if (tabControl == null) return;

			// The foreach casts each item to MyImageTabItem, so every item of the tab control has
			// to be of that type or the cast throws.
			foreach (MyImageTabItem ti in tabControl.Items)
			{
				_changeTabItemIcon(ti);
			}
		}

		private void _changeTabItemIcon(TabItem ti)
		{
			((ti as MyImageTabItem)).ChangeImage();
		}

		#region LOKÁLIS ADATBÁZIS FUNKCIÓK

		#region LEKÉRDEZÉS
		/// <summary>
		/// Signature of the data manager's query method, so it can be run with
		/// BeginInvoke/EndInvoke.
		/// </summary>
		public delegate List<TalsaTixBSSDDBNaploRekord> AsyncLekerdezesDelegate(uint eszkozId, FilterDateTime filter, List<int> listLogTipus);

		private void LekerdezesAsync(uint eszkozId, FilterDateTime filter, List<int> listLogTipus)
		{
			// The delegate is passed as the async state so the callback can call EndInvoke on this
			// same instance.
			var caller = new AsyncLekerdezesDelegate(Babilon.Display.DataSources.Instance.DataManager.EszkozKimutatasTalsaTixBSSDBSSDNaplo);
			caller.BeginInvoke(eszkozId, filter, listLogTipus, LekerdezesCallbackMethod, caller);
			Program.ShowProgressBar(string.Format("{0} lekérdezése...", _ucName), 0, true, "Kérem várjon");
		}

		/// <summary>
		/// Called on a worker thread when the query ends. EndInvoke returns the records or rethrows
		/// the query's exception, which is logged. The progress bar is closed in finally whether
		/// the query succeeded or failed.
		/// </summary>
		private void LekerdezesCallbackMethod(IAsyncResult ar)
		{
			SendOrPostCallback callback = delegate (object o)
			{
				try
				{
					var res = (IAsyncResult)o;
					var caller = (AsyncLekerdezesDelegate)res.AsyncState;
					List<TalsaTixBSSDDBNaploRekord> tff = caller.EndInvoke(res);
					_updateEntities(tff);
				}
				catch (Exception exp)
				{
					Program.LogExceptionAndMessageBox(exp, "LekerdezesCallbackMethod", string.Format("Hiba az {0} lekérdezésekor!", _ucName));
				}
				finally
				{
					Program.CloseProgressBar();
				}
			};

			// Send blocks the worker thread until the UI thread has run the callback, so the chart
			// and grid are only touched on the UI thread.
			_context.Send(callback, ar);
		}

		#endregion LEKÉRDEZÉS

		#endregion LOKÁLIS ADATBÁZIS FUNKCIÓK
	}
}
