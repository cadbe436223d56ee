/*
 * Shows one device's measurement log records as a multi-series line chart and as a data grid, for
 * a date range picked in the dts control. A refresh click runs the data manager query on a
 * thread-pool thread through a delegate's BeginInvoke and shows a progress bar. The completion
 * callback switches back to the SynchronizationContext captured in the constructor, ends the call,
 * and rebuilds the chart series and the grid's collection. Grid and chart settings come in through
 * LoadSettings and are saved again when the control is disposed.
 */
namespace TalsaTix.Devices.Kullancs3
{
	#region using
	using System;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using System.Threading;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Media;
	using TalsaTix.DatabaseManager.Entities;
	using TalsaTix.WPF.Controls;
	using Babilon.Display.Utils;
	#endregion

	/// <summary>
	/// Interaction logic for UCKimutatasKullancs3NaploMeres.xaml
	/// </summary>
	public partial class UCKimutatasKullancs3NaploMeres : UserControl, IDisposable
	{
		#region DP regs
		/// <summary>
		/// The default value is replaced by _updateEntities with a new collection after each query,
		/// so bindings see a property change rather than item changes.
		/// </summary>
		public static readonly DependencyProperty OCEntitiesProperty = DependencyProperty.Register("OCEntities", typeof(ObservableCollection<Kullancs3DBNaploMeresRekord>), typeof(UCKimutatasKullancs3NaploMeres), new PropertyMetadata(new ObservableCollection<Kullancs3DBNaploMeresRekord>()));

		#endregion

		protected String _ucName = "";
		/// <summary>
		/// Captured on the thread that creates the control, normally the UI thread, so the query
		/// callback can run its chart and grid updates there.
		/// </summary>
		private SynchronizationContext _context;
		protected DeviceInformation _deviceInformation;
		protected DBDevice _device;

		#region ChartElements
		ChartElement _ceMozgas;
		ChartElement _ceAT30;
		ChartElement _ceW1;
		ChartElement _ceSzintjel1;
		ChartElement _ceAnalogFeny;
		ChartElement _ceAnalog1;
		ChartElement _ceAnalog2;
		ChartElement _ceFrekvencia1;
		ChartElement _ceFrekvencia2;
		#endregion

		public UCKimutatasKullancs3NaploMeres()
		{
			InitializeComponent();
			_ucName = "eszköz mérés napló";

			_context = SynchronizationContext.Current;

			Loaded += UCKimutatasKullancs3Naplo_Loaded;

			#region ChartElements
			// feltöltjük a chart elemeket
			_ceMozgas = new ChartElement(ChartViewType.Vonal, "Mozgás intenzitás", Brushes.Black);
			// Each series is created and registered once; every query result later adds its points
			// to these same elements.
			ucChart.AddChartElement(_ceMozgas);
			_ceW1 = new ChartElement(ChartViewType.Vonal, "W1 hőmérséklet [°C]", Brushes.Blue);
			ucChart.AddChartElement(_ceW1);
			_ceAT30 = new ChartElement(ChartViewType.Vonal, "AT30 Hőmérséklet [°C]", Brushes.Red);
			ucChart.AddChartElement(_ceAT30);
			_ceSzintjel1 = new ChartElement(ChartViewType.Vonal, "Szintjel 1", Brushes.DarkGreen);
			ucChart.AddChartElement(_ceSzintjel1);
			_ceAnalog1 = new ChartElement(ChartViewType.Vonal, "Analóg 1", Brushes.Violet);
			ucChart.AddChartElement(_ceAnalog1);
			_ceAnalog2 = new ChartElement(ChartViewType.Vonal, "Analóg 2", Brushes.SteelBlue);
			ucChart.AddChartElement(_ceAnalog2);
			_ceAnalogFeny = new ChartElement(ChartViewType.Vonal, "Analóg fény", Brushes.YellowGreen);
			ucChart.AddChartElement(_ceAnalogFeny);
			_ceFrekvencia1 = new ChartElement(ChartViewType.Vonal, "Frekvencia 1", Brushes.Brown);
			ucChart.AddChartElement(_ceFrekvencia1);
			_ceFrekvencia2 = new ChartElement(ChartViewType.Vonal, "Frekvencia 2", Brushes.DarkMagenta);
			ucChart.AddChartElement(_ceFrekvencia2);
			#endregion
		}

		/// <summary>
		/// Refresh reads _device.Id, so this constructor has to be used for the control to run
		/// queries.
		/// </summary>
		public UCKimutatasKullancs3NaploMeres(DeviceInformation di)
			: this()
		{
			_deviceInformation = di;
			_device = di.DBDevice;
		}

		#region Properties

		public ObservableCollection<Kullancs3DBNaploMeresRekord> OCEntities
		{
			get { return (ObservableCollection<Kullancs3DBNaploMeresRekord>)GetValue(OCEntitiesProperty); }
			set { SetValue(OCEntitiesProperty, value); }
		}

		private FilterDateTime FDT
		{
			get { return dts.FilterDateTime; }
		}

		#endregion
		
		#region Public methods

		/// <summary>Inicializálás</summary>
		/// <remarks>2014.01.30. 18:00:39 - Létrehozva</remarks>
		public void Init()
		{
			// Clears old rows and chart points before resetting the date selector to today; no
			// query is run here.
			OCEntities.Clear();
			ucChart.ResetChart();
			dts.SelectToday();
		}

		/// <summary>Beállítások betöltése</summary>
		/// <param name="settings">beállítások</param>
		/// <remarks>2014.01.30. 18:01:18 - Létrehozva</remarks>
		public void LoadSettings(SettingsKimutatasKullancs3NaploMeres settings)
		{
			dataGrid.Settings = settings.DGS;
			ucChart.Settings = settings.CS;
		}

		/// <summary>Beállítások mentése</summary>
		/// <remarks>2014.01.30. 18:04:24 - Létrehozva</remarks>
		public void SaveSettings()
		{
			// When the grid field is null nothing is saved, the chart settings included.
			if (dataGrid == null)
				return;

			// datagrid
			dataGrid.SaveSettings();
			// chart
			ucChart.SaveSettings();
		}

		/// <summary>
		/// Settings are saved first, while the grid and chart still hold their current state, then
		/// the data is cleared and the chart disposed.
		/// </summary>
		public virtual void Dispose()
		{
			// elmentjük a beállításokat
			SaveSettings();

			OCEntities.Clear();
			ucChart.Dispose();
		}

		#endregion

		#region Methods

		private void UCKimutatasKullancs3Naplo_Loaded(object sender, RoutedEventArgs e)
		{
			try
			{
				// Unsubscribing makes this handler run only on the first Loaded event.
				Loaded -= UCKimutatasKullancs3Naplo_Loaded;
			}
			catch (Exception ex)
			{
				Babilon.Display.Program.LogExceptionAndMessageBox(ex, "UCKimutatasKullancs3Naplo_Loaded", String.Format("Hiba az {0} betöltésekor!", _ucName));
			}
		}

		private void refresh_OnClick(object sender, RoutedEventArgs e)
		{
			try
			{
				// The filter is refreshed before FDT is read, so the query uses the range
				// currently shown; the template list is copied, so the worker thread gets its own
				// list.
				dts.RefreshDateTimeFilter();

				// aszinkron lekérdezzük az adatokat
				LekerdezesAsync(_device.Id, new List<DBEszkozNaploAdat>(Kullancs3Template.TESZT.ListEszkozNaploAdatMeres), FDT);

			}
			catch (Exception ex)
			{
				Babilon.Display.Program.LogExceptionAndMessageBox(ex, "refresh_OnClick", String.Format("Hiba a {0} lekérdezésekor", _ucName));
			}
		}

		/// <summary>
		/// Runs on the UI thread from the query callback; the chart is filled first and then the
		/// grid gets a fresh collection of the same records.
		/// </summary>
		private void _updateEntities(List<Kullancs3DBNaploMeresRekord> entities)
		{
			// chart
			ucChart.ResetChart();
			// BeginUpdate and EndUpdate bracket the point additions for all nine series.
			ucChart.BeginUpdate();
			// Every record adds one point to each series at its own timestamp, so an empty result
			// leaves the chart reset and the grid empty.
			foreach (var rec in entities)
			{
				// mozgas
				_ceMozgas.Add(rec.DatumIdo, rec.MozgasIntenzitas);

				// w1
				_ceW1.Add(rec.DatumIdo, (int)rec.W1Homerseklet);

				// AT30
				_ceAT30.Add(rec.DatumIdo, (int)rec.AT30Homerseklet);

				// szintjel
				_ceSzintjel1.Add(rec.DatumIdo, rec.Szintjel1Konvertalt);

				// Analóg1
				_ceAnalog1.Add(rec.DatumIdo, rec.Analog1);

				// Analóg2
				_ceAnalog2.Add(rec.DatumIdo, rec.Analog2);

				// AnalóFény
				_ceAnalogFeny.Add(rec.DatumIdo, rec.AnalogFeny);

				// Frekvencia1
				_ceFrekvencia1.Add(rec.DatumIdo, rec.Frekvencia1);

				// Frekvencia2
				_ceFrekvencia2.Add(rec.DatumIdo, rec.Frekvencia2);
			}
			ucChart.EndUpdate();

			// lista
			OCEntities = new ObservableCollection<Kullancs3DBNaploMeresRekord>(entities);
		}

		private void export_OnClick(object sender, RoutedEventArgs e)
		{
			try
			{
				// The export reads the rows from the grid, not from OCEntities.
				Utils.ExportCSV8(dataGrid);
			}
			catch (Exception ex)
			{
				Babilon.Display.Program.LogExceptionAndMessageBox(ex, "Export", "Hiba az exportáláskor!");
			}
		}

		private void tc_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			var tabControl = sender as TabControl;
			if (tabControl == null) return;
			// On any tab change every item's icon is updated, not only the newly selected tab.
			foreach (MyImageTabItem item in tabControl.Items)
			{
				_changeTabItemIcon(item);
			}
		}

		private void _changeTabItemIcon(TabItem ti)
		{
			var tabItem = ti as MyImageTabItem;

			tabItem.ChangeImage();
		}

		private void LekerdezesAsync(UInt32 eszkozId, List<DBEszkozNaploAdat> listAdat, FilterDateTime filter)
		{
			// delegate létrehozása és aszinkron meghívása
			var asyncCall = new AsyncLekerdezesDelegate(Babilon.Display.DataSources.Instance.DataManager.EszkozKimutatasKullancs3Meres);
			// The delegate itself is passed as the state object so the callback can recover it and
			// call EndInvoke.
			asyncCall.BeginInvoke(eszkozId, listAdat, filter, LekerdezesCallbackMethod, asyncCall);

			// töltésjelző
			Babilon.Display.Program.ShowProgressBar(String.Format("{0} lekérdezése...", _ucName), 0, true, "Kérem várjon");
		}

		/// <summary>Aszinkron válasz - SYNC between threads with .NET 4.0: SynchronizationContext</summary>
		/// <param name="ar"></param>
		/// <remarks>2013.05.08. 15:12:50 - Létrehozva</remarks>
		private void LekerdezesCallbackMethod(IAsyncResult ar)
		{
			// The callback runs on a thread-pool thread; this inner delegate does the UI work once
			// it is marshalled.
			SendOrPostCallback callback = delegate(object o)
			{
				try
				{
					var result = (IAsyncResult)o;

					var delegat = (AsyncLekerdezesDelegate)result.AsyncState;

					// EndInvoke returns the query's list or rethrows the query's exception, which
					// the catch below logs and shows.
					var entities = delegat.EndInvoke(result);

					// megjelenítjük az eredményt
					_updateEntities(entities);
				}
				catch (Exception ex)
				{
					Babilon.Display.Program.LogExceptionAndMessageBox(ex, "LekerdezesCallbackMethod", String.Format("Hiba az {0} lekérdezésekor!", _ucName));
				}
				finally
				{
					// progress bar bezárása
					Babilon.Display.Program.CloseProgressBar();
				}
			};

			// Send blocks the worker thread until the UI thread has run the callback, and the
			// finally block closes the progress bar whether the update succeeded or failed.
			_context.Send(callback, ar);
		}


		#endregion

		#region Nested classes


		/// <summary>
		/// Matches the data manager query method, so BeginInvoke and EndInvoke are generated for
		/// those arguments and return type.
		/// </summary>
		public delegate List<Kullancs3DBNaploMeresRekord> AsyncLekerdezesDelegate(UInt32 eszkozId, List<DBEszkozNaploAdat> listAdat, FilterDateTime filter);

		#endregion
	}
}
