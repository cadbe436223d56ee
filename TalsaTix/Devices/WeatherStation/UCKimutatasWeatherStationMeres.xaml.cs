/*
 * A WPF control that queries a weather-station device's measurement log over a chosen date range
 * and shows the records in a data grid and in a line chart of twenty series. On a refresh click it
 * loads the device list if needed, takes the selected device and the date filter, and starts the
 * query on a pool thread through a delegate's BeginInvoke while a progress bar is shown. The
 * callback marshals back through the SynchronizationContext captured in the constructor, ends the
 * call, fills the chart and replaces OCEntities. The constructor that takes a DeviceInformation
 * preselects that device, and Dispose saves the grid and chart settings.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Collections.ObjectModel;
using TalsaTix.DatabaseManager.Entities;
using Babilon.Display;
using Babilon.Display.Utils;
using TalsaTix.WPF.Controls;
using System.Windows.Media;

namespace TalsaTix.Devices.WeatherStation
{
	public partial class UCKimutatasWeatherStationMeres : UserControl, IDisposable
	{
		#region --- DependencyProperty ---
		/// <summary>
		/// The metadata default is one collection instance shared by every instance of this control
		/// until _updateEntities assigns a new collection to OCEntities.
		/// </summary>
		public static readonly DependencyProperty OCEntitiesProperty = DependencyProperty.Register("OCEntities", typeof(ObservableCollection<ANaploRekord>), typeof(UCKimutatasWeatherStationMeres), new PropertyMetadata(new ObservableCollection<ANaploRekord>()));
		#endregion

		/// <summary>
		/// Munkaszál.
		/// </summary>
		private SynchronizationContext _context;
		/// <summary>
		/// Modulnév
		/// </summary>
		protected string _ucName = "";

		protected DeviceInformation _deviceInformation;
		#region --- Properyk ---
		/// <summary>
		/// Set by the DeviceInformation constructor, then overwritten on each refresh with the
		/// combo box selection; null means no device is chosen.
		/// </summary>
		protected DBDevice _device;

		/// <summary>
		/// Kimutatott rekordok.
		/// </summary>
		public ObservableCollection<ANaploRekord> OCEntities
		{
			get { return (ObservableCollection<ANaploRekord>)GetValue(OCEntitiesProperty); } 
			set { SetValue(OCEntitiesProperty, value); }
		}

		/// <summary>
		/// Read only after dts.RefreshDateTimeFilter so the query gets the picker's current values.
		/// </summary>
		private FilterDateTime FDT
		{
			get { return dts.FilterDateTime; }
		}
		#endregion		

		#region --- Konstruktorok ---
		public UCKimutatasWeatherStationMeres()
		{
			InitializeComponent();

			_ucName = "eszköz mérés";
			// Must be read here: on the pool thread that runs the query callback,
			// SynchronizationContext.Current would not be the UI context.
			_context = SynchronizationContext.Current;
			Loaded += new RoutedEventHandler(UCKimutatasWeatherStationMeres_Loaded);
			
			// Each of the twenty series gets a legend name and a brush, and is registered with the
			// chart once; _updateEntities fills them field by field.
			_ceBattV = new ChartElement(ChartViewType.Vonal, "BattV", Brushes.Red);
			ucChart.AddChartElement(_ceBattV);
			_cePTemp_C = new ChartElement(ChartViewType.Vonal, "PTemp C", Brushes.DarkGreen);
			ucChart.AddChartElement(_cePTemp_C);
			_ceAirTC = new ChartElement(ChartViewType.Vonal, "AirTC", Brushes.Violet);
			ucChart.AddChartElement(_ceAirTC);
			_ceRH = new ChartElement(ChartViewType.Vonal, "RH", Brushes.PaleVioletRed);
			ucChart.AddChartElement(_ceRH);
			_ceSlrw = new ChartElement(ChartViewType.Vonal, "SLRW", Brushes.Turquoise);
			ucChart.AddChartElement(_ceSlrw);
			_ceSlrkj = new ChartElement(ChartViewType.Vonal, "SLRKJ", Brushes.Tomato);
			ucChart.AddChartElement(_ceSlrkj);
			_ceT107_C = new ChartElement(ChartViewType.Vonal, "T107 C", Brushes.DarkOliveGreen);
			ucChart.AddChartElement(_ceT107_C);
			_ceLWmW = new ChartElement(ChartViewType.Vonal, "LWmW", Brushes.Tan);
			ucChart.AddChartElement(_ceLWmW);
			_ceLWMDry = new ChartElement(ChartViewType.Vonal, "LWmDry", Brushes.SteelBlue);
			ucChart.AddChartElement(_ceLWMDry);
			_ceLWMCon = new ChartElement(ChartViewType.Vonal, "LWMCon", Brushes.YellowGreen);
			ucChart.AddChartElement(_ceLWMCon);
			_ceLWMWet = new ChartElement(ChartViewType.Vonal, "LWMWet", Brushes.Brown);
			ucChart.AddChartElement(_ceLWMWet);
			_ceVW_1 = new ChartElement(ChartViewType.Vonal, "VW 1", Brushes.DarkMagenta);
			ucChart.AddChartElement(_ceVW_1);
			_cePA_uS_1 = new ChartElement(ChartViewType.Vonal, "PA uS 1", Brushes.DarkOrange);
			ucChart.AddChartElement(_cePA_uS_1);
			_ceVW_2 = new ChartElement(ChartViewType.Vonal, "VW 2", Brushes.DarkOrchid);
			ucChart.AddChartElement(_ceVW_2);
			_cePA_uS_2 = new ChartElement(ChartViewType.Vonal, "PA uS 2", Brushes.DeepPink);
			ucChart.AddChartElement(_cePA_uS_2);
			_ceVW_3 = new ChartElement(ChartViewType.Vonal, "VW 3", Brushes.DodgerBlue);
			ucChart.AddChartElement(_ceVW_3);
			_cePA_uS_3 = new ChartElement(ChartViewType.Vonal, "PA uS 3", Brushes.Cyan);
			ucChart.AddChartElement(_cePA_uS_3);
			_ceWS_ms = new ChartElement(ChartViewType.Vonal, "WS ms", Brushes.CadetBlue);
			ucChart.AddChartElement(_ceWS_ms);
			_ceWindDir = new ChartElement(ChartViewType.Vonal, "Wind dir", Brushes.Chocolate);
			ucChart.AddChartElement(_ceWindDir);
			_ceRain_mm = new ChartElement(ChartViewType.Vonal, "RAIN mm", Brushes.CornflowerBlue);
			ucChart.AddChartElement(_ceRain_mm);
		}

		public UCKimutatasWeatherStationMeres(DeviceInformation di)
			: this()
		{
			_deviceInformation = di;
			_device = di.DBDevice;
			
			// Loads the device list if needed and selects the entry matching _device.
			SelectEszkoz();
		}
		#endregion

		/// <summary>
		/// Clears the records, empties the chart and sets the date picker to today; it does not
		/// start a query.
		/// </summary>
		public void Init()
		{
			OCEntities.Clear();
			ucChart.ResetChart();
			dts.SelectToday();
		}
		
		public void LoadSettings(SettingsKimutatasWeatherStationMeres settings)
		{
			dataGrid.Settings = settings.DGS;
			ucChart.Settings = settings.CS;
		}

		/// <summary>
		/// Returns without saving when dataGrid is null; otherwise it saves the grid settings, then
		/// the chart settings.
		/// </summary>
		public void SaveSettings()
		{
			if (dataGrid == null)
				return;
			dataGrid.SaveSettings();
			ucChart.SaveSettings();
		}

		public virtual void Dispose()
		{
			// Settings are saved before the records and chart are cleared, so the current layout
			// is kept.
			this.SaveSettings();
			OCEntities.Clear();
			ucChart.Dispose();
		}

		public void SelectEszkoz()
		{
			if (_device == null) return;

			// The device list is filled lazily, so it is forced here before the loop reads
			// ItemsSource.
			MaxDropDownComboBoxEszkoz_DropDownEvent(null);
			foreach (DBDevice d in mddcbEszkoz.ItemsSource)
			{
				// Matches by Id rather than by reference; the first match is selected and the loop
				// stops.
				if (d.Id == _device.Id)
				{
					mddcbEszkoz.SelectedItem = d;
					break;
				}
			}
		}

		#region --- Events ---
		private void MaxDropDownComboBoxEszkoz_DropDownEvent(Object sender)
		{
			// The list is loaded only once; later calls leave ItemsSource as it is, so it is not
			// reloaded. It holds the own devices of the weather-station type, sorted by "Nev"
			// ascending.
			if (mddcbEszkoz.ItemsSource == null)
			{
				mddcbEszkoz.ItemsSource = DataSources.Instance.GetAzonosTipusuSajatEszkozok(WeatherStationDeviceType.ID);
				mddcbEszkoz.Sort("Nev", System.ComponentModel.ListSortDirection.Ascending);
			}
		}

		// Modul betöltése.
		private void UCKimutatasWeatherStationMeres_Loaded(object sender, RoutedEventArgs e)
		{
			try
			{
				// The handler removes itself, so its body runs only on the first Loaded event.
				Loaded -= new RoutedEventHandler(UCKimutatasWeatherStationMeres_Loaded);
			}
			catch (Exception ex)
			{
				Program.LogExceptionAndMessageBox(ex, "UCKimutatasWeatherStationMeres_Loaded", String.Format("Hiba az {0} betöltésekor!", this._ucName));
			}
		}

		// Lekérdezés indítása.
		private void refresh_OnClick(object sender, RoutedEventArgs e)
		{
			try
			{
				// Makes sure the list exists even if the dropdown was never opened.
				MaxDropDownComboBoxEszkoz_DropDownEvent(null);
				_device = mddcbEszkoz.SelectedItem as DBDevice;
				if (_device == null)
				{
					Program.ShowWarningMessageBox("Kérem válasszon eszközt!", "Figyelmeztetés");
					return;
				}

				// The query is limited to the single log type code in this list.
				List<int> kigyujtendo = new List<int> { 710 };
                // Must come before FDT is read in the next line.
                dts.RefreshDateTimeFilter();
				LekerdezesAsync(_device.Id, FDT, kigyujtendo);
			}
			catch (Exception ex)
			{
				Program.LogExceptionAndMessageBox(ex, "refresh_OnClick", String.Format("Hiba a {0} lekérdezésekor", this._ucName));
			}
		}
		#endregion

		#region --- Private metódusok ---
		/// <summary>
		/// Records that are not WeatherStationDBNaploMeresRekord add no chart points but still
		/// appear in the grid. For example, with three records of which one has another type, each
		/// series gets two points and the grid shows three rows.
		/// </summary>
		private void _updateEntities(List<ANaploRekord> entities)
		{
			ucChart.ResetChart();
			// The points are added between BeginUpdate and EndUpdate, so the chart is updated once
			// for the whole batch.
			ucChart.BeginUpdate();
			foreach (var x in entities)
			{
				WeatherStationDBNaploMeresRekord r = x as WeatherStationDBNaploMeresRekord;
				if (r != null)
				{
					_ceBattV.Add(x.DatumIdo, (double)r.BattV);
					_cePTemp_C.Add(x.DatumIdo, (double)r.PTemp_C);
					_ceAirTC.Add(x.DatumIdo, (double)r.AirTC);
					_ceRH.Add(x.DatumIdo, (double)r.RH);
					_ceSlrw.Add(x.DatumIdo, (double)r.SlrW);
					_ceSlrkj.Add(x.DatumIdo, (double)r.Slrkj);
					_ceT107_C.Add(x.DatumIdo, (double)r.T107_C);
					_ceLWmW.Add(x.DatumIdo, (double)r.LWmW);
					_ceLWMDry.Add(x.DatumIdo, (double)r.LWMDry);
					_ceLWMCon.Add(x.DatumIdo, (double)r.LWMCon);
					_ceLWMWet.Add(x.DatumIdo, (double)r.LWMWet);
					_ceVW_1.Add(x.DatumIdo, (double)r.VW_1_Szazalek);
					_cePA_uS_1.Add(x.DatumIdo, (double)r.PA_uS_1);
					_ceVW_2.Add(x.DatumIdo, (double)r.VW_2_Szazalek);
					_cePA_uS_2.Add(x.DatumIdo, (double)r.PA_uS_2);
					_ceVW_3.Add(x.DatumIdo, (double)r.VW_3_Szazalek);
					_cePA_uS_3.Add(x.DatumIdo, (double)r.PA_uS_3);
					_ceWS_ms.Add(x.DatumIdo, (double)r.WS_ms);
					_ceWindDir.Add(x.DatumIdo, (double)r.WindDir);
					_ceRain_mm.Add(x.DatumIdo, (double)r.Rain_mm);
				}
			}
			ucChart.EndUpdate();
			// Assigns a new collection instead of filling the old one, which replaces the shared
			// default value and rebinds the grid.
			OCEntities = new ObservableCollection<ANaploRekord>(entities);
		}

		private void export_OnClick(object sender, RoutedEventArgs e)
		{
			try
			{
				// Exports the grid's contents to CSV; any failure is logged and shown to the user.
				Utils.ExportCSV8(dataGrid);
			}
			catch (Exception ex)
			{
				Program.LogExceptionAndMessageBox(ex, "Export", "Hiba az exportáláskor!");
			}
		}

		private void tc_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			TabControl tabControl = sender as TabControl;
			if (tabControl == null)
				return;
			// Every tab item is cast to MyImageTabItem and updates its own image, not only the
			// selected one; an item of any other type would throw here.
			foreach (MyImageTabItem item in tabControl.Items)
			{
				_changeTabItemIcon(item);
			}
		}

		private void _changeTabItemIcon(TabItem ti)
		{
			(ti as MyImageTabItem).ChangeImage();
		}
		#endregion

		#region --- Asynchrounus lekérdezés ---
		/// <summary>
		/// Matches the signature of DataManager.EszkozKimutatasWeatherStationFejlesztoiNaplo so it
		/// can wrap that method.
		/// </summary>
		public delegate List<ANaploRekord> AsyncLekerdezesDelegate(UInt32 eszkozId, FilterDateTime filter, List<int> listLogTipus);
		private void LekerdezesAsync(UInt32 eszkozId, FilterDateTime filter, List<int> listLogTipus)
		{
			AsyncLekerdezesDelegate d = new AsyncLekerdezesDelegate(DataSources.Instance.DataManager.EszkozKimutatasWeatherStationFejlesztoiNaplo);
			// BeginInvoke runs the query on a pool thread; the delegate is passed as the state so
			// the callback can call EndInvoke on it.
			d.BeginInvoke(eszkozId, filter, listLogTipus, new AsyncCallback(LekerdezesCallbackMethod), d);
			Babilon.Display.Program.ShowProgressBar(String.Format("{0} lekérdezése...", _ucName), 0, true, "Kérem várjon");
		}

		private void LekerdezesCallbackMethod(IAsyncResult ar)
		{

			// Runs on the pool thread; the lambda it builds runs on the UI thread.
			SendOrPostCallback successCallback = new SendOrPostCallback(
			o =>
			{
				try
				{
					IAsyncResult result = (IAsyncResult)o;
					AsyncLekerdezesDelegate del = (AsyncLekerdezesDelegate)result.AsyncState;
					// EndInvoke rethrows any exception from the query, and the catch below handles
					// it.
					List<ANaploRekord> entities = del.EndInvoke(result);
					// A DataGrid feltöltése.
					_updateEntities(entities);
				}
				catch (Exception ex)
				{
					Program.LogExceptionAndMessageBox(ex, "LekerdezesCallbackMethod", String.Format("Hiba az {0} lekérdezésekor!", _ucName));
				}
				finally
				{
				// The progress bar is closed whether the update succeeded or failed.
				Program.CloseProgressBar();
				}
			}
			);
			// Send blocks the pool thread until the UI thread has finished the update.
			_context.Send(successCallback, ar);
		}

		#endregion

		#region --- Grafikon ---
		/// <summary>
		/// Chart series created in the constructor and filled in _updateEntities, one per measured
		/// quantity.
		/// </summary>
		private ChartElement _ceBattV;
		private ChartElement _cePTemp_C;
		private ChartElement _ceAirTC;
		private ChartElement _ceRH;
		private ChartElement _ceSlrw;
		private ChartElement _ceSlrkj;
		private ChartElement _ceT107_C;
		private ChartElement _ceLWmW;
		private ChartElement _ceLWMDry;
		private ChartElement _ceLWMCon;
		private ChartElement _ceLWMWet;
		private ChartElement _ceVW_1;
		private ChartElement _cePA_uS_1;
		private ChartElement _ceVW_2;
		private ChartElement _cePA_uS_2;
		private ChartElement _ceVW_3;
		private ChartElement _cePA_uS_3;
		private ChartElement _ceWS_ms;
		private ChartElement _ceWindDir;
		private ChartElement _ceRain_mm;
		#endregion
	}
}
