/*
 * Shows a weather station device's log records as a data grid plus a chart of 22 line series, and
 * queries them in the background. The constructor builds the series; the DeviceInformation
 * constructor also preselects that device. A refresh click collects the chosen device, the chosen
 * log types and the date filter, then starts the data manager query on a thread-pool thread
 * through the delegate's BeginInvoke. The completion callback hands the result back to the
 * SynchronizationContext captured in the constructor, where _updateEntities fills the chart and
 * replaces OCEntities. Grid and chart settings are loaded through LoadSettings and saved again on
 * Dispose.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Babilon.Display;
using TalsaTix.Classes;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.WPF.Controls;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Threading;

namespace TalsaTix.Devices.WeatherStation
{
    public partial class UCKimutatasWeatherStationNaplo : UserControl, IDisposable
    {
        /// <summary>
        /// The default collection is created once at registration, so every instance that has not
        /// been given its own collection reads that same object; _updateEntities assigns a fresh
        /// collection after each query.
        /// </summary>
        public static readonly DependencyProperty OCEntitiesProperty = DependencyProperty.Register(
            "OCEntities",
            typeof(ObservableCollection<ANaploRekord>),
            typeof(UCKimutatasWeatherStationNaplo),
            new PropertyMetadata(new ObservableCollection<ANaploRekord>()));

        /// <summary>
        /// Captured on the thread that runs the constructor; LekerdezesCallbackMethod posts query
        /// results back to it with Send, so chart and grid updates happen there.
        /// </summary>
        private SynchronizationContext _context;

        /// <summary>
        /// Inserted into progress and error message texts.
        /// </summary>
        protected string _ucName = "";

        protected DeviceInformation _deviceInformation;
        /// <summary>
        /// Set from the DeviceInformation constructor, then overwritten by each refresh with the
        /// device picked in mddcbEszkoz.
        /// </summary>
        protected DBDevice _device;

        public ObservableCollection<ANaploRekord> OCEntities
        {
            get { return (ObservableCollection<ANaploRekord>)GetValue(OCEntitiesProperty); }
            set { SetValue(OCEntitiesProperty, value); }
        }

        #region Chart

        /// <summary>
        /// One line series per value; the first two are fed from WeatherStationDBNaploRekord rows
        /// and the other twenty from WeatherStationDBNaploMeresRekord rows in _updateEntities.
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
        

        public UCKimutatasWeatherStationNaplo()
        {
            InitializeComponent();

                _ucName = "eszköz napló";
                // Must run on the thread that owns the controls, because results are later
                // marshalled to whatever context is current here.
                this._context = SynchronizationContext.Current;

                Loaded += UCKimutatasWeatherStationNaplo_Loaded;
                // Log-type choices for the multi-select, sorted by their Nev property.
                this.mddcbLogTipus.ItemsSource = LogType.GetEszkozOsszesLogTipusEnum(46);
                mddcbLogTipus.Sort("Nev", ListSortDirection.Ascending);

                #region Chart

                _ceAkku = new ChartElement(ChartViewType.Vonal, "Tápfeszültség [mV]", System.Windows.Media.Brushes.Black);
                    ucChart.AddChartElement(_ceAkku);

                    _ceGSMTerero = new ChartElement(ChartViewType.Vonal, "GSM Térerő [%]", Brushes.Blue);
                    // Fixed 0..100 axis, since the series is a percentage.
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
        /// The chained this() call runs first, so the combo boxes and chart series exist before
        /// SelectEszkoz uses them.
        /// </summary>
        public UCKimutatasWeatherStationNaplo(DeviceInformation di)
            : this()
        {
            _deviceInformation = di;
            _device = di.DBDevice;
            SelectEszkoz();
        }

        private FilterDateTime FDT
        {
            get { return dts.FilterDateTime; }
        }

        /// <summary>
        /// Returns the control to an empty state: no rows, empty chart, no log-type filter and a
        /// date range of today.
        /// </summary>
        public void Init()
        {
            OCEntities.Clear();

            ucChart.ResetChart();

            mddcbLogTipus.UnselectAll();

            dts.SelectToday();
        }

        public void LoadSettings(SettingsKimutatasWeatherStationNaplo settings)
        {
            dataGrid.Settings = settings.DGS;
            ucChart.Settings = settings.CS;
        }

        /// <summary>
        /// Returns at once while dataGrid is still null, so neither the grid nor the chart settings
        /// are written in that case.
        /// </summary>
        public void SaveSettings()
        {
            if(dataGrid == null) return;
            dataGrid.SaveSettings();
            ucChart.SaveSettings();
        }

        /// <summary>
        /// Settings are saved before the collection is cleared and the chart disposed, so the saved
        /// layout reflects the control as it was shown.
        /// </summary>
        public virtual void Dispose()
        {
                SaveSettings();

                OCEntities.Clear();

                ucChart.Dispose();
        }

        #region Selects

        /// <summary>
        /// Matches on Id rather than by reference, because the list items come from the data source
        /// and are separate objects from _device; the first match wins, and with no match the
        /// selection is left unchanged.
        /// </summary>
        public void SelectEszkoz()
        {
            if (_device == null) return;

            // Makes sure the device list is loaded before it is searched; the null sender is
            // unused.
            MaxDropDownComboBoxEszkoz_DropDownEvent(null);

            foreach (DBDevice d in mddcbEszkoz.ItemsSource)
            {
                if (d.Id == _device.Id)
                {
                    mddcbEszkoz.SelectedItem = d;
                    break;
                }
            }
        }

        #endregion

        #region EventHandlers

        /// <summary>
        /// Loads the list of same-type devices only on the first call; later drop-downs keep the
        /// list and sort order already set.
        /// </summary>
        private void MaxDropDownComboBoxEszkoz_DropDownEvent(object sender)
        {
            if (mddcbEszkoz.ItemsSource == null)
            {
                mddcbEszkoz.ItemsSource = DataSources.Instance.GetAzonosTipusuSajatEszkozok(WeatherStationDeviceType.ID);
                mddcbEszkoz.Sort("Nev", ListSortDirection.Ascending);
            }
        }


        private void UCKimutatasWeatherStationNaplo_Loaded(object sender, RoutedEventArgs e)
            {
                try
                {
                    // The handler removes itself, so it runs only on the first Loaded event even
                    // if the control is loaded again.
                    Loaded -= UCKimutatasWeatherStationNaplo_Loaded;
                }
                catch (Exception ex)
                {
                    Program.LogExceptionAndMessageBox(ex, "UCKimutatasWeatherStationNaplo_Loaded", string.Format("Hiba az {0} betöltésekor!", _ucName));
                }
            }
        


        #endregion


        #region Button events

        private void refresh_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // Without a loaded list SelectedItem would be null and the user would always get
                // the warning below.
                MaxDropDownComboBoxEszkoz_DropDownEvent(null);
                _device = mddcbEszkoz.SelectedItem as DBDevice;
                if (_device == null)
                {
                    Program.ShowWarningMessageBox("Kérem válasszon eszközt!", "Figyelmeztetés");     
                    return;
                }

                // Collects the Tipus code of every checked log type; with nothing checked an empty
                // list is passed to the query.
                var listLogTipus = new List<int>();
                foreach (EnumEntity entity in mddcbLogTipus.SelectedItems)
                {
                    listLogTipus.Add(entity.Tipus);
                }

                // Brings the filter up to date with the picker before FDT reads it.
                dts.RefreshDateTimeFilter();

                // Returns immediately; the rows arrive later through LekerdezesCallbackMethod, so
                // exceptions thrown by the query itself are not caught here.
                LekerdezesAsync(_device.Id, FDT, listLogTipus);

            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "refresh_OnClick", string.Format("Hiba a {0} lekérdezésekor",_ucName));
            }                      
        }

        

        /// <summary>
        /// Runs on the captured context. The chart is cleared first so series from an earlier query
        /// do not mix with the new rows, and points are added between BeginUpdate and EndUpdate.
        /// </summary>
        private void _updateEntities(List<ANaploRekord> entities)
        {
                ucChart.ResetChart();
                ucChart.BeginUpdate();

                // Each row feeds only the series of its own runtime type; rows of any other
                // ANaploRekord type skip the chart but still appear in the grid.
                foreach (ANaploRekord row in entities)
                    {
                        //ANAPLO
                        if (row is WeatherStationDBNaploRekord)
                        {
                            WeatherStationDBNaploRekord item = row as WeatherStationDBNaploRekord;

                            _ceAkku.Add(row.DatumIdo, item.Tapfeszultseg);
                            _ceGSMTerero.Add(row.DatumIdo, item.GSMTerero);
                        }

                        //ANAPLOMERES
                        else if (row is WeatherStationDBNaploMeresRekord)
                        {
                            WeatherStationDBNaploMeresRekord item = row as WeatherStationDBNaploMeresRekord;

                            _ceBattV.Add(row.DatumIdo, item.BattV);
                            _cePTemp_C.Add(row.DatumIdo, item.PTemp_C);
                            _ceAirTC.Add(row.DatumIdo, item.AirTC);
                            _ceRH.Add(row.DatumIdo, item.RH);
                            _ceSlrw.Add(row.DatumIdo, item.SlrW);
                            _ceSlrkj.Add(row.DatumIdo, item.Slrkj);
                            _ceT107_C.Add(row.DatumIdo, item.T107_C);
                            _ceLWmW.Add(row.DatumIdo, item.LWmW);
                            _ceLWMDry.Add(row.DatumIdo, item.LWMDry);
                            _ceLWMCon.Add(row.DatumIdo, item.LWMCon);
                            _ceLWMWet.Add(row.DatumIdo, item.LWMWet);
                            _ceVW_1.Add(row.DatumIdo, item.VW_1_Szazalek);
                            _cePA_uS_1.Add(row.DatumIdo, item.PA_uS_1);
                            _ceVW_2.Add(row.DatumIdo, item.VW_2_Szazalek);
                            _cePA_uS_2.Add(row.DatumIdo, item.PA_uS_2);
                            _ceVW_3.Add(row.DatumIdo, item.VW_3_Szazalek);
                            _cePA_uS_3.Add(row.DatumIdo, item.PA_uS_3);
                            _ceWS_ms.Add(row.DatumIdo, item.WS_ms);
                            _ceWindDir.Add(row.DatumIdo, item.WindDir);
                            _ceRain_mm.Add(row.DatumIdo, item.Rain_mm);
                        }
                    }

                ucChart.EndUpdate();
                // Assigning a new collection goes through SetValue, so bindings to OCEntities see
                // the change, and the shared default collection is no longer used by this
                // instance.
                OCEntities = new ObservableCollection<ANaploRekord>(entities);
         

        }


        private void export_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // Writes the grid's current contents out as CSV.
                Babilon.Display.Utils.Utils.ExportCSV8(dataGrid);
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "Export", "Hiba az exportáláskor!");
            }
        }

        /// <summary>
        /// On every selection change each tab refreshes its image, so the selected and unselected
        /// icons stay in step.
        /// </summary>
        private void tc_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            TabControl tc = sender as TabControl;
            if (tc == null) return;

            foreach (MyImageTabItem item in tc.Items)
            {
                _changeTabItemIcon(item);
            }
        }

        private void _changeTabItemIcon(TabItem ti)
        {
            (ti as MyImageTabItem).ChangeImage();
        }

        #endregion



        #region Async lekérdezés
        /// <summary>
        /// Signature matches the data manager's query method so it can be wrapped and run with
        /// BeginInvoke.
        /// </summary>
        public delegate List<ANaploRekord> AsyncLekerdezesDelegate(uint eszkozId, FilterDateTime filter, List<Int32> listLogTipus);
        private void LekerdezesAsync(uint eszkozId, FilterDateTime filter, List<Int32> listLogTipus)
        {
            AsyncLekerdezesDelegate alDelegate = new AsyncLekerdezesDelegate(DataSources.Instance.DataManager.EszkozKimutatasWeatherStationFejlesztoiNaplo);
            // The delegate itself is passed as the async state so the callback can retrieve it and
            // call EndInvoke on the same instance.
            alDelegate.BeginInvoke(eszkozId, filter, listLogTipus,
                                    new AsyncCallback(LekerdezesCallbackMethod), alDelegate);

            // Closed in the callback's finally block, whether the query succeeds or throws.
            Program.ShowProgressBar(string.Format("{0} lekérdezése...", _ucName), 100, false, "Kérem várjon");
        }

        /// <summary>
        /// Called on a thread-pool thread when the query ends; the work is wrapped and sent to the
        /// captured context because the chart and grid can only be touched there.
        /// </summary>
        private void LekerdezesCallbackMethod(IAsyncResult ar)
        {
            SendOrPostCallback callbackMethod = new SendOrPostCallback(
                delegate(object o)
                {
                    try
                    {
                        AsyncLekerdezesDelegate alDelegate = (AsyncLekerdezesDelegate)((IAsyncResult)o).AsyncState;
                        // EndInvoke returns the list, or rethrows any exception the query threw on
                        // the worker thread, which the catch below logs and shows.
                        List<ANaploRekord> entities = alDelegate.EndInvoke((IAsyncResult)o);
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
                }
                );
            // Send is synchronous, so the worker thread waits until the update has finished on the
            // captured context.
            this._context.Send(callbackMethod, ar);
        }

        #endregion

    }
}
