/*
 * Shows a weather-station device's log as a data grid and a multi-series chart. The user picks a
 * device in mddcbEszkoz, optional log types and a date range, and refresh_OnClick hands these to a
 * data-manager query that LekerdezesAsync starts through a delegate's BeginInvoke.
 * LekerdezesCallbackMethod sends the finished result back through the SynchronizationContext
 * captured in the constructor, where _updateEntities fills the chart series and replaces
 * OCEntities. Grid and chart settings come in through LoadSettings and are written back by
 * SaveSettings, which Dispose also calls.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Threading;
using System.Collections.ObjectModel;
using System.ComponentModel;
using Babilon.Display;
using TalsaTix.WPF.Controls;
using TalsaTix.Classes;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.Devices.TalsaTixWeatherStation;

namespace TalsaTix.Devices.TalsaTixWeatherStation
{
    /// <summary>
    /// Interaction logic for UCKimutatasTalsaTixWeatherStationNaplo.xaml
    /// </summary>
    public partial class UCKimutatasTalsaTixWeatherStationNaplo : UserControl, IDisposable
    {
        #region Delegates
        /// <summary>
        /// Has the same shape as the data-manager query that LekerdezesAsync runs, so
        /// BeginInvoke/EndInvoke can run it off the UI thread and return its records to the
        /// callback.
        /// </summary>
        public delegate List<ANaploRekord> AsyncLekerdezesDelegate(uint eszkozId, FilterDateTime filter, List<int> listLogTipus);
        #endregion

        #region Attributes
        /// <summary>
        /// Inserted into every progress and error message this control shows.
        /// </summary>
        protected string _ucName = "";
        private SynchronizationContext _context;
        protected DeviceInformation _deviceInformation;
        /// <summary>
        /// Device to query; it comes from the DeviceInformation constructor and is replaced by the
        /// combo box selection on each refresh.
        /// </summary>
        protected DBDevice _device;

        /// <summary>
        /// One chart series per plotted value, filled in _updateEntities from the matching record
        /// property: the first two from status records, the other twenty from measurement records.
        /// </summary>
        private ChartElement _ceAkku;
        private ChartElement _ceGSMTerero;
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

        #region Dependency properties

        /// <summary>
        /// Registered as a dependency property so that assigning a new collection in
        /// _updateEntities is seen as a property change.
        /// </summary>
        public static readonly DependencyProperty OCEntitiesProperty =
                DependencyProperty.Register("OCEntities", typeof(ObservableCollection<ANaploRekord>), typeof(UCKimutatasTalsaTixWeatherStationNaplo),
                new PropertyMetadata(new ObservableCollection<ANaploRekord>()));

        #endregion

        #region Constructor & Destructor
        /// <summary>
        /// Builds the log-type filter and all chart series, which must exist before SelectEszkoz or
        /// a refresh runs.
        /// </summary>
        public UCKimutatasTalsaTixWeatherStationNaplo()
        {
            this.InitializeComponent();
            _ucName = "eszköz napló";
            // Captured here for the query callback to send its work to, so the control has to be
            // constructed on the UI thread.
            _context = SynchronizationContext.Current;
            // The handler detaches itself, so it runs on the first load only.
            this.Loaded += this.UCKimutatasTalsaTixWeatherStationNaplo_Loaded;

            #region Szűrők beállítása
            mddcbLogTipus.ItemsSource = LogType.GetEszkozOsszesLogTipusEnum(54);
            mddcbLogTipus.Sort("Nev", ListSortDirection.Ascending);
            #endregion

            #region Chart inicializálása
            _ceAkku = new ChartElement(ChartViewType.Vonal, "Tápfeszültség [mV]", System.Windows.Media.Brushes.Black);
            ucChart.AddChartElement(_ceAkku);
            _ceGSMTerero = new ChartElement(ChartViewType.Vonal, "GSM Térerő [%]", System.Windows.Media.Brushes.Blue);
            // Only the GSM signal series gets fixed Y bounds of 0 to 100; the other series set no
            // bounds here.
            _ceGSMTerero.ChartView.MinYValue = 0;
            _ceGSMTerero.ChartView.MaxYValue = 100;
            ucChart.AddChartElement(_ceGSMTerero);
            _ceBattV = new ChartElement(ChartViewType.Vonal, "BattV", System.Windows.Media.Brushes.Red);
            ucChart.AddChartElement(_ceBattV);
            _cePTemp_C = new ChartElement(ChartViewType.Vonal, "PTemp C", System.Windows.Media.Brushes.DarkGreen);
            ucChart.AddChartElement(_cePTemp_C);

            _ceAirTC = new ChartElement(ChartViewType.Vonal, "AirTC", System.Windows.Media.Brushes.Violet);
            ucChart.AddChartElement(_ceAirTC);
            _ceRH = new ChartElement(ChartViewType.Vonal, "RH", System.Windows.Media.Brushes.PaleVioletRed);
            ucChart.AddChartElement(_ceRH);
            _ceSlrw = new ChartElement(ChartViewType.Vonal, "SLRW", System.Windows.Media.Brushes.Turquoise);
            ucChart.AddChartElement(_ceSlrw);
            _ceSlrkj = new ChartElement(ChartViewType.Vonal, "SLRKJ", System.Windows.Media.Brushes.Tomato);
            ucChart.AddChartElement(_ceSlrkj);
            _ceT107_C = new ChartElement(ChartViewType.Vonal, "T107 C", System.Windows.Media.Brushes.DarkOliveGreen);
            ucChart.AddChartElement(_ceT107_C);

            _ceLWmW = new ChartElement(ChartViewType.Vonal, "LWmW", System.Windows.Media.Brushes.Tan);
            ucChart.AddChartElement(_ceLWmW);
            _ceLWMDry = new ChartElement(ChartViewType.Vonal, "LWmDry", System.Windows.Media.Brushes.SteelBlue);
            ucChart.AddChartElement(_ceLWMDry);
            _ceLWMCon = new ChartElement(ChartViewType.Vonal, "LWMCon", System.Windows.Media.Brushes.YellowGreen);
            ucChart.AddChartElement(_ceLWMCon);
            _ceLWMWet = new ChartElement(ChartViewType.Vonal, "LWMWet", System.Windows.Media.Brushes.Brown);
            ucChart.AddChartElement(_ceLWMWet);

            _ceVW_1 = new ChartElement(ChartViewType.Vonal, "VW 1", System.Windows.Media.Brushes.DarkMagenta);
            ucChart.AddChartElement(_ceVW_1);
            _cePA_uS_1 = new ChartElement(ChartViewType.Vonal, "PA uS 1", System.Windows.Media.Brushes.DarkOrange);
            ucChart.AddChartElement(_cePA_uS_1);
            _ceVW_2 = new ChartElement(ChartViewType.Vonal, "VW 2", System.Windows.Media.Brushes.Bisque);
            ucChart.AddChartElement(_ceVW_2);
            _cePA_uS_2 = new ChartElement(ChartViewType.Vonal, "PA uS 2", System.Windows.Media.Brushes.BlanchedAlmond);
            ucChart.AddChartElement(_cePA_uS_2);
            _ceVW_3 = new ChartElement(ChartViewType.Vonal, "VW 3", System.Windows.Media.Brushes.BlueViolet);
            ucChart.AddChartElement(_ceVW_3);
            _cePA_uS_3 = new ChartElement(ChartViewType.Vonal, "PA uS 3", System.Windows.Media.Brushes.BurlyWood);
            ucChart.AddChartElement(_cePA_uS_3);

            _ceWS_ms = new ChartElement(ChartViewType.Vonal, "WS ms", System.Windows.Media.Brushes.CadetBlue);
            ucChart.AddChartElement(_ceWS_ms);
            _ceWindDir = new ChartElement(ChartViewType.Vonal, "Wind dir", System.Windows.Media.Brushes.Chocolate);
            ucChart.AddChartElement(_ceWindDir);
            _ceRain_mm = new ChartElement(ChartViewType.Vonal, "RAIN mm", System.Windows.Media.Brushes.CornflowerBlue);
            ucChart.AddChartElement(_ceRain_mm);
            #endregion
        }

        /// <summary>
        /// this() runs first, so the combo box and the chart exist before SelectEszkoz preselects
        /// the device.
        /// </summary>
        public UCKimutatasTalsaTixWeatherStationNaplo(DeviceInformation di)
            : this()
        {
            _deviceInformation = di;
            _device = di.DBDevice;

            this.SelectEszkoz();
        }
        #endregion

        #region Properties

        public ObservableCollection<ANaploRekord> OCEntities
        {
            get { return (ObservableCollection<ANaploRekord>)GetValue(OCEntitiesProperty); }
            set { SetValue(OCEntitiesProperty, value); }
        }

        /// <summary>
        /// Returns the filter as of the last RefreshDateTimeFilter call; refresh_OnClick calls that
        /// just before reading it.
        /// </summary>
        private FilterDateTime FDT
        {
            get
            {
                return dts.FilterDateTime;
            }
        }



        #endregion

        #region Public methods

        /// <summary>
        /// Empties the view: no rows, no chart points, no log types selected, and the date range
        /// set to today. The device selection is left unchanged.
        /// </summary>
        public void Init()
        {
            OCEntities.Clear();
            ucChart.ResetChart();

            mddcbLogTipus.UnselectAll();

            dts.SelectToday();
        }

        public void LoadSettings(SettingsKimutatasTalsaTixWeatherStationNaplo settings)
        {
            this.dataGrid.Settings = settings.DGS;
            ucChart.Settings = settings.CS;
        }

        /// <summary>
        /// Does nothing when the grid is absent; otherwise it saves the grid settings, then the
        /// chart settings.
        /// </summary>
        public void SaveSettings()
        {
            if (dataGrid == null) return;
            dataGrid.SaveSettings();
            ucChart.SaveSettings();
        }

        /// <summary>
        /// Settings are saved before the rows are cleared and the chart is disposed, so what gets
        /// saved is the layout of the live controls.
        /// </summary>
        public virtual void Dispose()
        {
            SaveSettings();
            OCEntities.Clear();
            ucChart.Dispose();
        }

        /// <summary>
        /// Loads the device list if needed, then selects the entry whose Id equals _device.Id. The
        /// match is by Id, not by reference, and nothing is selected when _device is null or no
        /// entry matches.
        /// </summary>
        public void SelectEszkoz()
        {
            if (_device == null)
                return;

            MaxDropDownComboBoxEszkoz_DropDownEvent(null);

            foreach (DBDevice d in mddcbEszkoz.ItemsSource)
                if (d.Id == _device.Id)
                {
                    mddcbEszkoz.SelectedItem = d;
                    break;
                }

        }

        #endregion

        #region Private methods

        /// <summary>
        /// Loads same-type devices into the combo box once, sorted by Nev; later calls do nothing
        /// while ItemsSource is set. The sender is unused, so callers pass null.
        /// </summary>
        private void MaxDropDownComboBoxEszkoz_DropDownEvent(object sender)
        {
            if (mddcbEszkoz.ItemsSource == null)
            {
                mddcbEszkoz.ItemsSource = DataSources.Instance.GetAzonosTipusuSajatEszkozok(TalsaTixWeatherStationDeviceType.ID);
                mddcbEszkoz.Sort("Nev", ListSortDirection.Ascending);
            }
        }

        private void UCKimutatasTalsaTixWeatherStationNaplo_Loaded(object sender, RoutedEventArgs e)
        {

            try
            {
                this.Loaded -= this.UCKimutatasTalsaTixWeatherStationNaplo_Loaded;
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "UCKimutatasTalsaTixWeatherStationNaplo_Loaded", String.Format("Hiba az {0} betöltésekor!", _ucName));
            }
        }

        private void refresh_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // Loads the list even if the drop-down was never opened, so SelectedItem can be
                // read.
                MaxDropDownComboBoxEszkoz_DropDownEvent(null);

                // The current selection replaces any device given to the constructor.
                _device = mddcbEszkoz.SelectedItem as DBDevice;

                if (_device == null)
                {
                    Program.ShowWarningMessageBox("Kérem válasszon eszközt!", "Figyelmeztetés");
                    return;
                }

                // Stays empty when no log type is selected, and is passed to the query as it is.
                List<int> listLogTipus = new List<int>();
                foreach (EnumEntity ee in mddcbLogTipus.SelectedItems)
                {
                    listLogTipus.Add(ee.Tipus);
                }

                // Copies the picker's current values into the filter before FDT is read.
                dts.RefreshDateTimeFilter();

                this.LekerdezesAsync(_device.Id, FDT, listLogTipus);
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "refresh_OnClick", String.Format("Hiba a {0} lekérdezésekor", _ucName));
            }
        }

        /// <summary>
        /// Rebuilds the chart from scratch for each result: ResetChart drops old points, and
        /// BeginUpdate/EndUpdate bracket the adds. Status records feed 2 series, measurement
        /// records feed 20, and records of any other type only appear in the grid. Example: one
        /// status record and one measurement record give 22 chart points and 2 grid rows.
        /// </summary>
        private void _updateEntities(List<ANaploRekord> entities)
        {
            ucChart.ResetChart();
            ucChart.BeginUpdate();
            foreach (ANaploRekord ap in entities)
            {
                if (ap is TalsaTixWeatherStationDBNaploRekord)
                {
                    TalsaTixWeatherStationDBNaploRekord esdbnaplorekord = ap as TalsaTixWeatherStationDBNaploRekord;
                    _ceAkku.Add(ap.DatumIdo, esdbnaplorekord.Tapfeszultseg);
                    _ceGSMTerero.Add(ap.DatumIdo, esdbnaplorekord.GSMTerero);
                }
                else if (ap is TalsaTixWeatherStationDBNaploMeresRekord)
                {
                    TalsaTixWeatherStationDBNaploMeresRekord esdbnaplomeresrekord = ap as TalsaTixWeatherStationDBNaploMeresRekord;
                    _ceBattV.Add(ap.DatumIdo, esdbnaplomeresrekord.BattV);
                    _cePTemp_C.Add(ap.DatumIdo, esdbnaplomeresrekord.PTemp_C);
                    _ceAirTC.Add(ap.DatumIdo, esdbnaplomeresrekord.AirTC);
                    _ceRH.Add(ap.DatumIdo, esdbnaplomeresrekord.RH);
                    _ceSlrw.Add(ap.DatumIdo, esdbnaplomeresrekord.SlrW);
                    _ceSlrkj.Add(ap.DatumIdo, esdbnaplomeresrekord.Slrkj);
                    _ceT107_C.Add(ap.DatumIdo, esdbnaplomeresrekord.T107_C);
                    _ceLWmW.Add(ap.DatumIdo, esdbnaplomeresrekord.LWmW);
                    _ceLWMDry.Add(ap.DatumIdo, esdbnaplomeresrekord.LWMDry);
                    _ceLWMCon.Add(ap.DatumIdo, esdbnaplomeresrekord.LWMCon);
                    _ceLWMWet.Add(ap.DatumIdo, esdbnaplomeresrekord.LWMWet);
                    _ceVW_1.Add(ap.DatumIdo, esdbnaplomeresrekord.VW_1);
                    _cePA_uS_1.Add(ap.DatumIdo, esdbnaplomeresrekord.PA_uS_1);
                    _ceVW_2.Add(ap.DatumIdo, esdbnaplomeresrekord.VW_2);
                    _cePA_uS_2.Add(ap.DatumIdo, esdbnaplomeresrekord.PA_uS_2);
                    _ceVW_3.Add(ap.DatumIdo, esdbnaplomeresrekord.VW_3);
                    _cePA_uS_3.Add(ap.DatumIdo, esdbnaplomeresrekord.PA_uS_3);
                    _ceWS_ms.Add(ap.DatumIdo, esdbnaplomeresrekord.WS_ms);
                    _ceWindDir.Add(ap.DatumIdo, esdbnaplomeresrekord.WindDir);
                    _ceRain_mm.Add(ap.DatumIdo, esdbnaplomeresrekord.Rain_mm);
                }
            }
            ucChart.EndUpdate();
            // Replaces the whole collection in one property set instead of refilling the existing
            // one.
            this.OCEntities = new ObservableCollection<ANaploRekord>(entities);
        }

        private void export_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // Exports the grid's rows through ExportCSV8; any exception is logged and shown.
                Babilon.Display.Utils.Utils.ExportCSV8(dataGrid);
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "Export", "Hiba az exportáláskor!");
            }
        }

        private void tc_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            TabControl tc = sender as TabControl;
            if (tc == null)
                return;

            // The typed foreach needs every tab to be a MyImageTabItem. All tabs get ChangeImage,
            // not just the newly selected one.
            foreach (MyImageTabItem tabItem in tc.Items)
            {
                _changeTabItemIcon(tabItem);
            }
        }

        private void _changeTabItemIcon(TabItem ti)
        {
            ((ti as MyImageTabItem) as MyImageTabItem).ChangeImage();
        }
        #endregion

        #region Async
        /// <summary>
        /// Passes the delegate itself as AsyncState so the callback can call EndInvoke on it.
        /// BeginInvoke returns at once, and the progress bar stays open until the callback's
        /// finally block closes it, on success or failure.
        /// </summary>
        private void LekerdezesAsync(uint eszkozId, FilterDateTime filter, List<int> listLogTipus)
        {
            AsyncLekerdezesDelegate d = DataSources.Instance.DataManager.EszkozKimutatasTalsaTixWeatherStationFejlesztoiNaplo;
            d.BeginInvoke(eszkozId, filter, listLogTipus, new AsyncCallback(LekerdezesCallbackMethod), d);

            Program.ShowProgressBar(String.Format("{0} lekérdezése...", this._ucName), 100, false, "Kérem várjon");
        }

        /// <summary>
        /// Runs on the worker thread that finished the query. Send runs cb synchronously on the
        /// captured UI context, so EndInvoke, the grid and chart updates and closing the progress
        /// bar all happen on the UI thread. EndInvoke rethrows any exception from the query, and cb
        /// logs and shows it.
        /// </summary>
        private void LekerdezesCallbackMethod(IAsyncResult ar)
        {
            SendOrPostCallback cb = delegate(object o)
            {
                try
                {
                    // Retrieve the delegate. 
                    IAsyncResult iar = (IAsyncResult)o;
                    AsyncLekerdezesDelegate d = (AsyncLekerdezesDelegate)iar.AsyncState;
                    List<ANaploRekord> result = d.EndInvoke(iar);

                    _updateEntities(result);

                }
                catch (Exception ex)
                {
                    Program.LogExceptionAndMessageBox(ex, "LekerdezesCallbackMethod", String.Format("Hiba az {0} lekérdezésekor!", this._ucName));
                }
                finally
                {
                    Program.CloseProgressBar();
                }
            };

            // execute callback method in the right context
            _context.Send(cb, ar);
        }

        #endregion
    }
}
