/*
 * WPF control that lists a selected device's log records in a grid and plots the extended debug
 * values on a chart. A refresh click collects the chosen device, log codes and date range, runs
 * the database query on a background thread through a delegate's BeginInvoke, and shows a progress
 * bar. The completion callback returns to the UI thread through the SynchronizationContext
 * captured at construction, fills the chart series, replaces OCEntities and always closes the
 * progress bar.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;

using Babilon.Display;

using TalsaTix.DatabaseManager.Entities;

using TalsaTix.WPF.Controls;

namespace TalsaTix.Devices.ZonaVezerlo
{
	public partial class UCKimutatasZonaVezerloNaplo : UserControl, IDisposable
	{
		/// <summary>
		/// Matches the data manager's query method, so the query can run through BeginInvoke and
		/// return its list through EndInvoke.
		/// </summary>
		public delegate List<ZonaVezerloDBNaploRekord> AsyncLekerdezesDelegate(uint eszkozId, FilterDateTime filter, List<int> listLogTipus);

		/// <summary>
		/// Taken from the constructing thread; if the control is built where Current is null, the
		/// callback's Send throws NullReferenceException.
		/// </summary>
		private System.Threading.SynchronizationContext _context;

		protected DeviceInformation _deviceInformation = null;
		protected DBDevice _device = null;
		/// <summary>
		/// The default value is one collection shared by every instance of this control until
		/// OCEntities is set, so calling Init or Dispose before the first query clears that shared
		/// instance.
		/// </summary>
		public static readonly DependencyProperty OCEntitiesProperty = DependencyProperty.Register("OCEntities",
			typeof(ObservableCollection<ZonaVezerloDBNaploRekord>),
			typeof(UCKimutatasZonaVezerloNaplo),
			new PropertyMetadata(new ObservableCollection<ZonaVezerloDBNaploRekord>()));

		public ObservableCollection<ZonaVezerloDBNaploRekord> OCEntities
		{
			get { return (ObservableCollection<ZonaVezerloDBNaploRekord>)GetValue(OCEntitiesProperty); }
			set { SetValue(OCEntitiesProperty, value); }
		}

		private ChartElement _ceDebugTipus = null;
		private ChartElement _ceDebugVal = null;
		private ChartElement _ceDebugId = null;
		private ChartElement _ceDebugSerial = null;
		private ChartElement _ceDebugError = null;
		private ChartElement _ceDebugOut = null;
		private ChartElement _ceDebugAnalog = null;
		private ChartElement _ceDebugAnalogMin = null;
		private ChartElement _ceDebugAnalogMax = null;
		private ChartElement _ceDebugSzoftverVerzio = null;

		protected string _ucName = "";
		public UCKimutatasZonaVezerloNaplo()
		{
			InitializeComponent();
			_ucName = "eszköz napló";

			_context = System.Threading.SynchronizationContext.Current;
			this.Loaded += new RoutedEventHandler(UCKimutatasNaplo_Loaded);

			// Filter choices come from every named log code; their EnumEntity.Tipus values are
			// what refresh_OnClick sends to the query.
			mddcbLogTipus.ItemsSource = ZonaVezerloLogType.GetEszkozOsszesLogTipusEnum();
			mddcbLogTipus.Sort("Nev", ListSortDirection.Ascending);

			// Each series keeps its own field so _updateEntities can add one point per debug
			// record to it.
			_ceDebugTipus = new ChartElement(ChartViewType.Vonal, "Debug.Tipus", System.Windows.Media.Brushes.Black);
			ucChart.AddChartElement(_ceDebugTipus);
			_ceDebugVal = new ChartElement(ChartViewType.Vonal, "Debug.Val", System.Windows.Media.Brushes.Blue);
			ucChart.AddChartElement(_ceDebugVal);
			_ceDebugId = new ChartElement(ChartViewType.Vonal, "Debug.Id", System.Windows.Media.Brushes.Red);
			ucChart.AddChartElement(_ceDebugId);
			_ceDebugSerial = new ChartElement(ChartViewType.Vonal, "Debug.Serial", System.Windows.Media.Brushes.DarkGreen);
			ucChart.AddChartElement(_ceDebugSerial);
			_ceDebugError = new ChartElement(ChartViewType.Vonal, "Debug.Error", System.Windows.Media.Brushes.Violet);
			ucChart.AddChartElement(_ceDebugError);
			_ceDebugOut = new ChartElement(ChartViewType.Vonal, "Debug.Out", System.Windows.Media.Brushes.Black);
			ucChart.AddChartElement(_ceDebugOut);
			_ceDebugAnalog = new ChartElement(ChartViewType.Vonal, "Debug.Analog", System.Windows.Media.Brushes.Blue);
			ucChart.AddChartElement(_ceDebugAnalog);
			_ceDebugAnalogMin = new ChartElement(ChartViewType.Vonal, "Debug.AnalogMin", System.Windows.Media.Brushes.Red);
			ucChart.AddChartElement(_ceDebugAnalogMin);
			_ceDebugAnalogMax = new ChartElement(ChartViewType.Vonal, "Debug.AnalogMax", System.Windows.Media.Brushes.DarkGreen);
			ucChart.AddChartElement(_ceDebugAnalogMax);
			_ceDebugSzoftverVerzio = new ChartElement(ChartViewType.Vonal, "Debug.Szoftver", System.Windows.Media.Brushes.Violet);
			ucChart.AddChartElement(_ceDebugSzoftverVerzio);
		}

		public UCKimutatasZonaVezerloNaplo(DeviceInformation di) : this()
		{
			_deviceInformation = di;
			_device = di.DBDevice;

			SelectEszkoz();
		}

		private FilterDateTime FDT
		{
			get
			{
				return dts.FilterDateTime;
			}
		}

		public void Init()
		{
			// Clears the grid and the log-code selection and resets the date range to today; the
			// chart is not reset here.
			OCEntities.Clear();
			mddcbLogTipus.UnselectAll();
			dts.SelectToday();
		}

		public virtual void Dispose()
		{
			OCEntities.Clear();
		}

		public void SelectEszkoz()
		{
			if (_device == null)
				return;

			// Loads the device list first so the loop below has items; the handler ignores its
			// sender, so passing null is fine.
			MaxDropDownComboBoxEszkoz_DropDownEvent(null);

			// Matches by Id, not by reference; if no device matches, the selection stays as it
			// was.
			foreach (DBDevice d in mddcbEszkoz.ItemsSource)
			{
				if (d.Id == _device.Id)
				{
					mddcbEszkoz.SelectedItem = d;
					break;
				}
			}
		}

		private void UCKimutatasNaplo_Loaded(object sender, RoutedEventArgs e)
		{
			try
			{
				// Unsubscribes itself so the handler runs only on the first Loaded event.
				this.Loaded -= new RoutedEventHandler(UCKimutatasNaplo_Loaded);
			}
			catch (Exception ex)
			{
				Program.LogExceptionAndMessageBox(ex, "UCKimutatasNaplo_Loaded", $"Hiba az {_ucName} betöltésekor!");
			}
		}

		private void MaxDropDownComboBoxEszkoz_DropDownEvent(object sender)
		{
			// The list is loaded only once; later calls keep the existing items.
			if (mddcbEszkoz.ItemsSource == null)
			{
				mddcbEszkoz.ItemsSource = DataSources.Instance.GetAzonosTipusuSajatEszkozok(ZonaVezerloDeviceType.ID);
				mddcbEszkoz.Sort("Nev", ListSortDirection.Ascending);
			}
		}

		void refresh_OnClick(object sender, System.Windows.RoutedEventArgs e)
		{
			try
			{
				MaxDropDownComboBoxEszkoz_DropDownEvent(null);
				// The combo box selection, not the device given to the constructor, decides which
				// device is queried.
				_device = mddcbEszkoz.SelectedItem as DBDevice;

				if (_device == null)
				{
					Program.ShowWarningMessageBox("Kérem válasszon eszközt!", "Figyelmeztetés");
					return;
				}

				List<int> listLogTipus = new List<int>();
				// If no log codes are selected, the list stays empty and is passed on as it is.
				foreach (TalsaTix.Classes.EnumEntity mode in mddcbLogTipus.SelectedItems)
				{
					listLogTipus.Add(mode.Tipus);
				}

				// Runs before FDT is read, so any change it makes to the filter reaches the query.
				dts.RefreshDateTimeFilter();
				LekerdezesAsync(_device.Id, FDT, listLogTipus);
			}
			catch (Exception ex)
			{
				Program.LogExceptionAndMessageBox(ex, "refresh_OnClick", $"Hiba a {_ucName} lekérdezésekor");
			}
		}

		private void _updateEntities(List<ZonaVezerloDBNaploRekord> entities)
		{
			// Old points are dropped before the new ones are added between BeginUpdate and
			// EndUpdate.
			ucChart.ResetChart();
			ucChart.BeginUpdate();

			foreach (ZonaVezerloDBNaploRekord entity in entities)
			{
				// Only DEBUG_EXTENDED records carry Debug, so other records appear in the grid but
				// add no chart points.
				if (entity.Debug != null)
				{
					_ceDebugTipus.Add(entity.DatumIdo, entity.Debug.Type);
					_ceDebugVal.Add(entity.DatumIdo, entity.Debug.Val);
					_ceDebugId.Add(entity.DatumIdo, entity.Debug.Id);
					_ceDebugSerial.Add(entity.DatumIdo, entity.Debug.Serial);
					_ceDebugError.Add(entity.DatumIdo, entity.Debug.Error);
					_ceDebugOut.Add(entity.DatumIdo, entity.Debug.Out);
					_ceDebugAnalog.Add(entity.DatumIdo, entity.Debug.Analog);
					_ceDebugAnalogMin.Add(entity.DatumIdo, entity.Debug.AnalogMin);
					_ceDebugAnalogMax.Add(entity.DatumIdo, entity.Debug.AnalogMax);
					_ceDebugSzoftverVerzio.Add(entity.DatumIdo, entity.Debug.SzoftverVerzio);
				}
			}

			ucChart.EndUpdate();

			// A new collection is assigned rather than refilling the old one, so the shared
			// default collection is left untouched.
			OCEntities = new ObservableCollection<ZonaVezerloDBNaploRekord>(entities);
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
			TabControl tc = (sender as TabControl);
			if (tc == null) return;

			// Every tab item is cast to MyImageTabItem, so any other item type throws
			// InvalidCastException here.
			foreach (MyImageTabItem ti in tc.Items)
			{
				_changeTabItemIcon(ti);
			}
		}
		private void _changeTabItemIcon(TabItem ti)
		{
			((ti as MyImageTabItem) as MyImageTabItem).ChangeImage();
		}

		private void LekerdezesAsync(uint eszkozId, FilterDateTime filter, List<int> listLogTipus)
		{
			var task = new AsyncLekerdezesDelegate(DataSources.Instance.DataManager.EszkozKimutatasZonaVezerloFejlesztoiNaplo);
			// The delegate itself is passed as state so the callback can fetch it for EndInvoke.
			task.BeginInvoke(eszkozId, filter, listLogTipus, LekerdezesCallbackMethod, task);
			Program.ShowProgressBar(string.Format("{0} lekérdezése...", _ucName), 0, true, "Kérem várjon");
		}
		private void LekerdezesCallbackMethod(IAsyncResult ar)
		{
			System.Threading.SendOrPostCallback callback = new System.Threading.SendOrPostCallback((o) =>
				{
					try
					{
						IAsyncResult a = (IAsyncResult)o;
						AsyncLekerdezesDelegate d = (AsyncLekerdezesDelegate)a.AsyncState;
						// EndInvoke rethrows any exception from the query, and the catch below
						// logs and reports it.
						List<ZonaVezerloDBNaploRekord> entities = d.EndInvoke(a);
						_updateEntities(entities);
					}
					catch (Exception ex)
					{
						Program.LogExceptionAndMessageBox(ex, "LekerdezesCallbackMethod", $"Hiba az {_ucName} lekérdezésekor!");
					}
					finally
					{
						Program.CloseProgressBar();
					}
				});
			// Send blocks this pool thread until the UI thread has run the update.
			_context.Send(callback, ar);
		}
	}
}
