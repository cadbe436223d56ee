/*
 * A user control that queries logged measurement records for one selected device over a date range
 * and shows them in a data grid and on a multi-series line chart. The constructor builds 20 chart
 * series, and the second constructor also preselects a device. Pressing refresh runs the query on
 * a thread-pool thread through the delegate's BeginInvoke. The callback marshals the result back
 * to the context captured at construction, where _updateEntities fills each series and replaces
 * OCEntities. Settings for the grid and chart are applied through LoadSettings and written back by
 * SaveSettings, which Dispose also calls.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Babilon.Display;
using Babilon.Display.Utils;
using TalsaTix.DatabaseManager.Entities;
using System.Collections.ObjectModel;
using System.Threading;
using TalsaTix.WPF.Controls;

namespace TalsaTix.Devices.TalsaTixWeatherStation
{
    public partial class UCKimutatasTalsaTixWeatherStationMeres : UserControl, IDisposable
    {
        #region protected

        /// <summary>
        /// Captured in the constructor so the query callback can run its UI work on the thread that
        /// created the control; the control must therefore be constructed on the UI thread.
        /// </summary>
        private SynchronizationContext _context = null;
        /// <summary>
        /// Inserted into progress and error message texts; set once in the constructor.
        /// </summary>
        protected string _ucName = "";
        #endregion protected

        #region Ctrl

        /// <summary>
        /// Backing property for the record collection shown in the grid; _updateEntities assigns a
        /// new collection to it rather than filling the existing one.
        /// </summary>
        public static readonly DependencyProperty OCEntitiesProperty = DependencyProperty.Register("OCEntities", typeof(ObservableCollection<ANaploRekord>), typeof(UCKimutatasTalsaTixWeatherStationMeres), new PropertyMetadata(new ObservableCollection<ANaploRekord>()));

        #endregion Ctrl

        #region Properties

        public ObservableCollection<ANaploRekord> OCEntities
        {
            // Returns whatever collection is currently stored, so callers holding an earlier
            // reference will not see collections assigned later.
            get { return (ObservableCollection<ANaploRekord>)GetValue(OCEntitiesProperty); }
            set { SetValue(OCEntitiesProperty, value); }
        }
        #endregion Properties

        #region privates

        /// <summary>
        /// Set only by the DeviceInformation constructor; the rest of the class reads the device
        /// through _device instead.
        /// </summary>
        protected DeviceInformation _deviceInformation = null;
        /// <summary>
        /// Starts as the device passed to the constructor and is overwritten by the combo box
        /// selection on every refresh.
        /// </summary>
        protected DBDevice _device = null;

        /// <summary>
        /// One chart series per measured field; each is filled from the same-named property of the
        /// record type in _updateEntities.
        /// </summary>
        private TalsaTix.WPF.Controls.ChartElement _ceBattV;
        private TalsaTix.WPF.Controls.ChartElement _cePTemp_C;
        private TalsaTix.WPF.Controls.ChartElement _ceAirTC;
        private TalsaTix.WPF.Controls.ChartElement _ceRH;
        private TalsaTix.WPF.Controls.ChartElement _ceSlrw;
        private TalsaTix.WPF.Controls.ChartElement _ceSlrkj;
        private TalsaTix.WPF.Controls.ChartElement _ceT107_C;
        private TalsaTix.WPF.Controls.ChartElement _ceLWmW;
        private TalsaTix.WPF.Controls.ChartElement _ceLWMDry;
        private TalsaTix.WPF.Controls.ChartElement _ceLWMCon;
        private TalsaTix.WPF.Controls.ChartElement _ceLWMWet;
        private TalsaTix.WPF.Controls.ChartElement _ceVW_1;
        private TalsaTix.WPF.Controls.ChartElement _cePA_uS_1;
        private TalsaTix.WPF.Controls.ChartElement _ceVW_2;
        private TalsaTix.WPF.Controls.ChartElement _cePA_uS_2;
        private TalsaTix.WPF.Controls.ChartElement _ceVW_3;
        private TalsaTix.WPF.Controls.ChartElement _cePA_uS_3;
        private TalsaTix.WPF.Controls.ChartElement _ceWS_ms;
        private TalsaTix.WPF.Controls.ChartElement _ceWindDir;
        private TalsaTix.WPF.Controls.ChartElement _ceRain_mm;

        /// <summary>
        /// Read after dts.RefreshDateTimeFilter so the query gets the range currently entered in
        /// the date selector.
        /// </summary>
        private FilterDateTime FDT
        {
            get { return dts.FilterDateTime; }
        }
        #endregion privates

        #region Constructor

        public UCKimutatasTalsaTixWeatherStationMeres()
        {
            InitializeComponent();

            _ucName = @"eszköz mérés";

            // SynchronizationContext.Current is null when no context is installed, so the
            // callback's Send depends on this constructor running where WPF has set one up.
            _context = SynchronizationContext.Current;
            Loaded += UCKimutatasTalsaTixWeatherStationMeres_Loaded;

            // Series are added in this order, each as a line series with a fixed label and brush;
            // the legend and settings presumably follow the same order.
            _ceBattV = new TalsaTix.WPF.Controls.ChartElement(TalsaTix.WPF.Controls.ChartViewType.Vonal, "BattV", Brushes.Red);
            ucChart.AddChartElement(_ceBattV);
            _cePTemp_C = new TalsaTix.WPF.Controls.ChartElement(TalsaTix.WPF.Controls.ChartViewType.Vonal, "PTemp C", Brushes.DarkGreen);
            ucChart.AddChartElement(_cePTemp_C);
            _ceAirTC = new TalsaTix.WPF.Controls.ChartElement(TalsaTix.WPF.Controls.ChartViewType.Vonal, "AirTC", Brushes.Violet);
            ucChart.AddChartElement(_ceAirTC);
            _ceRH = new TalsaTix.WPF.Controls.ChartElement(TalsaTix.WPF.Controls.ChartViewType.Vonal, "RH", Brushes.PaleVioletRed);
            ucChart.AddChartElement(_ceRH);
            _ceSlrw = new TalsaTix.WPF.Controls.ChartElement(TalsaTix.WPF.Controls.ChartViewType.Vonal, "SLRW", Brushes.Turquoise);
            ucChart.AddChartElement(_ceSlrw);
            _ceSlrkj = new TalsaTix.WPF.Controls.ChartElement(TalsaTix.WPF.Controls.ChartViewType.Vonal, "SLRKJ", Brushes.Tomato);
            ucChart.AddChartElement(_ceSlrkj);
            _ceT107_C = new TalsaTix.WPF.Controls.ChartElement(TalsaTix.WPF.Controls.ChartViewType.Vonal, "T107 C", Brushes.DarkOliveGreen);
            ucChart.AddChartElement(_ceT107_C);
            _ceLWmW = new TalsaTix.WPF.Controls.ChartElement(TalsaTix.WPF.Controls.ChartViewType.Vonal, "LWmW", Brushes.Tan);
            ucChart.AddChartElement(_ceLWmW);
            _ceLWMDry = new TalsaTix.WPF.Controls.ChartElement(TalsaTix.WPF.Controls.ChartViewType.Vonal, "LWmDry", Brushes.SteelBlue);
            ucChart.AddChartElement(_ceLWMDry);
            _ceLWMCon = new TalsaTix.WPF.Controls.ChartElement(TalsaTix.WPF.Controls.ChartViewType.Vonal, "LWMCon", Brushes.YellowGreen);
            ucChart.AddChartElement(_ceLWMCon);
            _ceLWMWet = new TalsaTix.WPF.Controls.ChartElement(TalsaTix.WPF.Controls.ChartViewType.Vonal, "LWMWet", Brushes.Brown);
            ucChart.AddChartElement(_ceLWMWet);
            _ceVW_1 = new TalsaTix.WPF.Controls.ChartElement(TalsaTix.WPF.Controls.ChartViewType.Vonal, "VW 1", Brushes.DarkMagenta);
            ucChart.AddChartElement(_ceVW_1);
            _cePA_uS_1 = new TalsaTix.WPF.Controls.ChartElement(TalsaTix.WPF.Controls.ChartViewType.Vonal, "PA uS 1", Brushes.DarkOrange);
            ucChart.AddChartElement(_cePA_uS_1);
            _ceVW_2 = new TalsaTix.WPF.Controls.ChartElement(TalsaTix.WPF.Controls.ChartViewType.Vonal, "VW 2", Brushes.DarkOrchid);
            ucChart.AddChartElement(_ceVW_2);
            _cePA_uS_2 = new TalsaTix.WPF.Controls.ChartElement(TalsaTix.WPF.Controls.ChartViewType.Vonal, "PA uS 2", Brushes.DeepPink);
            ucChart.AddChartElement(_cePA_uS_2);
            _ceVW_3 = new TalsaTix.WPF.Controls.ChartElement(TalsaTix.WPF.Controls.ChartViewType.Vonal, "VW 3", Brushes.DodgerBlue);
            ucChart.AddChartElement(_ceVW_3);
            _cePA_uS_3 = new TalsaTix.WPF.Controls.ChartElement(TalsaTix.WPF.Controls.ChartViewType.Vonal, "PA uS 3", Brushes.Cyan);
            ucChart.AddChartElement(_cePA_uS_3);
            _ceWS_ms = new TalsaTix.WPF.Controls.ChartElement(TalsaTix.WPF.Controls.ChartViewType.Vonal, "WS ms", Brushes.CadetBlue);
            ucChart.AddChartElement(_ceWS_ms);
            _ceWindDir = new TalsaTix.WPF.Controls.ChartElement(TalsaTix.WPF.Controls.ChartViewType.Vonal, "Wind dir", Brushes.Chocolate);
            ucChart.AddChartElement(_ceWindDir);
            _ceRain_mm = new TalsaTix.WPF.Controls.ChartElement(TalsaTix.WPF.Controls.ChartViewType.Vonal, "RAIN mm", Brushes.CornflowerBlue);
            ucChart.AddChartElement(_ceRain_mm);
        }

        /// <summary>
        /// The DeviceInformation must not be null, since its DBDevice is read immediately.
        /// </summary>
        public UCKimutatasTalsaTixWeatherStationMeres(DeviceInformation di)
            : this()
        {
            _deviceInformation = di;
            _device = di.DBDevice;
            
            // Runs after this() so the combo box from InitializeComponent exists before its items
            // are loaded and searched.
            SelectEszkoz();
        }

        #endregion

        #region convert functions

        /// <summary>
        /// Clears grid data and all chart series and sets the date selector to today; it does not
        /// touch the device selection.
        /// </summary>
        public void Init()
        {
            OCEntities.Clear();
            ucChart.ResetChart();
            dts.SelectToday();
        }

        /// <summary>
        /// The settings object must not be null; its grid and chart parts are handed to the
        /// controls, which save them back in SaveSettings.
        /// </summary>
        public void LoadSettings(SettingsKimutatasTalsaTixWeatherStationMeres settings)
        {
            dataGrid.Settings = settings.DGS;
            ucChart.Settings = settings.CS;
        }

        #endregion convert functions

        #region IDisposable Members

        public void SaveSettings()
        {
            // Guards the case where the grid was never created, so neither the grid nor the chart
            // saves.
            if (dataGrid == null) return;
            dataGrid.SaveSettings();
            ucChart.SaveSettings();
        }

        public virtual void Dispose()
        {
            // Settings are saved before the chart is disposed, because ucChart.SaveSettings needs
            // the chart still alive.
            SaveSettings();
            OCEntities.Clear();
            ucChart.Dispose();
        }
        #endregion IDisposable Members

        /// <summary>
        /// Does nothing when no device is set. Otherwise it loads the items if needed and selects
        /// the one whose Id equals _device.Id; if no item matches, the selection is left as it was.
        /// </summary>
        public void SelectEszkoz()
        {
            if (_device == null) return;

            MaxDropDownComboBoxEszkoz_DropDownEvent(null);

            // Every item is cast to DBDevice, so the source must contain only that type.
            foreach (DBDevice d in mddcbEszkoz.ItemsSource)
            {
                if (d.Id == _device.Id)
                {
                    mddcbEszkoz.SelectedItem = d;
                    break;
                }
            }
        }

        /// <summary>
        /// Loads the list only the first time, when ItemsSource is still null; later drop-downs and
        /// calls reuse it. The list holds devices of the weather-station device type, sorted by the
        /// "Nev" property in ascending order.
        /// </summary>
        private void MaxDropDownComboBoxEszkoz_DropDownEvent(object sender)
        {
            if (mddcbEszkoz.ItemsSource == null)
            {
                mddcbEszkoz.ItemsSource = DataSources.Instance.GetAzonosTipusuSajatEszkozok(TalsaTixWeatherStationDeviceType.ID);
                mddcbEszkoz.Sort("Nev", ListSortDirection.Ascending);
            }
        }

        /// <summary>
        /// The handler removes itself, so whatever follows runs at most once even if the control is
        /// loaded again after being moved in the visual tree.
        /// </summary>
        private void UCKimutatasTalsaTixWeatherStationMeres_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                Loaded -= UCKimutatasTalsaTixWeatherStationMeres_Loaded;
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "UCKimutatasTalsaTixWeatherStationMeres_Loaded",
                                                    String.Format("Hiba az {0} betöltésekor!", _ucName));
            }
        }

        /// <summary>
        /// Ensures the device list exists, takes the current selection and warns without querying
        /// when nothing is selected. It then refreshes the date filter and starts the asynchronous
        /// query; any exception raised before the query starts is logged and shown.
        /// </summary>
        private void refresh_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                MaxDropDownComboBoxEszkoz_DropDownEvent(null);
                _device = mddcbEszkoz.SelectedItem as DBDevice;
                if (_device == null)
                {
                    Program.ShowWarningMessageBox("Kérem válasszon eszközt!", "Figyelmeztetés");
                    return;
                }

                // The query is limited to this single log type value.
                List<int> listLogTipus = new List<int> { 710 };

                dts.RefreshDateTimeFilter();
                LekerdezesAsync(_device.Id, FDT, listLogTipus);
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "refresh_OnClick", String.Format("Hiba a {0} lekérdezésekor", _ucName));
            }
        }

        /// <summary>
        /// Rebuilds the chart from scratch, then hands the full list to the grid. BeginUpdate and
        /// EndUpdate bracket the additions so the chart is not redrawn for each point.
        /// </summary>
        private void _updateEntities(List<ANaploRekord> entities)
        {
            ucChart.ResetChart();
            ucChart.BeginUpdate();
            foreach (ANaploRekord entity in entities)
            {
                TalsaTixWeatherStationDBNaploMeresRekord rekord = entity as TalsaTixWeatherStationDBNaploMeresRekord;
                // Records of another type are not charted but still reach the grid: with 3
                // entities, one of a different type, each of the 20 series gets 2 points while the
                // grid shows 3 rows.
                if (rekord != null)
                {
                    _ceBattV.Add(entity.DatumIdo, rekord.BattV);
                    _cePTemp_C.Add(entity.DatumIdo, rekord.PTemp_C);
                    _ceAirTC.Add(entity.DatumIdo, rekord.AirTC);
                    _ceRH.Add(entity.DatumIdo, rekord.RH);
                    _ceSlrw.Add(entity.DatumIdo, rekord.SlrW);
                    _ceSlrkj.Add(entity.DatumIdo, rekord.Slrkj);
                    _ceT107_C.Add(entity.DatumIdo, rekord.T107_C);
                    _ceLWmW.Add(entity.DatumIdo, rekord.LWmW);
                    _ceLWMDry.Add(entity.DatumIdo, rekord.LWMDry);
                    _ceLWMCon.Add(entity.DatumIdo, rekord.LWMCon);
                    _ceLWMWet.Add(entity.DatumIdo, rekord.LWMWet);
                    _ceVW_1.Add(entity.DatumIdo, rekord.VW_1);
                    _cePA_uS_1.Add(entity.DatumIdo, rekord.PA_uS_1);
                    _ceVW_2.Add(entity.DatumIdo, rekord.VW_2);
                    _cePA_uS_2.Add(entity.DatumIdo, rekord.PA_uS_2);
                    _ceVW_3.Add(entity.DatumIdo, rekord.VW_3);
                    _cePA_uS_3.Add(entity.DatumIdo, rekord.PA_uS_3);
                    _ceWS_ms.Add(entity.DatumIdo, rekord.WS_ms);
                    _ceWindDir.Add(entity.DatumIdo, rekord.WindDir);
                    _ceRain_mm.Add(entity.DatumIdo, rekord.Rain_mm);
                }
            }
            ucChart.EndUpdate();

            // Assigning a new collection gives bindings one property change instead of one
            // notification per added row.
            OCEntities = new ObservableCollection<ANaploRekord>(entities);
        }

        private void export_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {

                // Exports what the grid currently shows, so it reflects the last successful query.
                Utils.ExportCSV8(dataGrid);
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "Export", "Hiba az exportáláskor!");
            }
        }

        /// <summary>
        /// On any selection change every tab's image is refreshed, not only the tabs whose
        /// selection changed.
        /// </summary>
        private void tc_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            TabControl tc = sender as TabControl;
            if (tc == null) return;

            // The foreach cast requires every tab item to be a MyImageTabItem; any other item type
            // throws.
            foreach (WPF.Controls.MyImageTabItem ti in tc.Items)
            {
                _changeTabItemIcon(ti);
            }
        }

        private void _changeTabItemIcon(TabItem ti)
        {
            (ti as MyImageTabItem).ChangeImage();
        }

        #region Async Fuggvenyek

        /// <summary>
        /// Its signature matches the data manager's query method, so that method group can be
        /// assigned to it and called with BeginInvoke.
        /// </summary>
        public delegate List<ANaploRekord> AsyncLekerdezesDelegate(uint eszkozId, FilterDateTime filter, List<int> listLogTipus);
        
        /// <summary>
        /// The query runs on a thread-pool thread. The delegate itself is passed as the async state
        /// so the callback can call EndInvoke on it, and the progress bar is shown while the query
        /// is running.
        /// </summary>
        private void LekerdezesAsync(uint eszkozId, FilterDateTime filter, List<int> listLogTipus)
        {
            AsyncLekerdezesDelegate del = DataSources.Instance.DataManager.EszkozKimutatasTalsaTixWeatherStationFejlesztoiNaplo;
            del.BeginInvoke(eszkozId, filter, listLogTipus, LekerdezesCallbackMethod, del);

            Program.ShowProgressBar(String.Format("{0} lekérdezése...", _ucName), 0, true, "Kérem várjon");
        }

        /// <summary>
        /// Runs on the worker thread that finished the query. Send blocks that thread until the
        /// UI-side callback has finished.
        /// </summary>
        private void LekerdezesCallbackMethod(IAsyncResult ar)
        {
            SendOrPostCallback callback = delegate(object o)
            {
                try
                {
                    IAsyncResult arLocal = (IAsyncResult)o;

                    AsyncLekerdezesDelegate del = (AsyncLekerdezesDelegate)(arLocal.AsyncState);

                    // EndInvoke rethrows any exception raised inside the query, so database
                    // failures land in the catch below.
                    List<ANaploRekord> entities = del.EndInvoke(arLocal);

                    _updateEntities(entities);
                }
                catch (Exception ex)
                {
                    Program.LogExceptionAndMessageBox(ex, "LekerdezesCallbackMethod",
                                                       String.Format("Hiba az {0} lekérdezésekor!", _ucName));
                }
                finally
                {
                    // Runs in finally so the progress bar is closed whether the query and the UI
                    // update succeed or fail.
                    Program.CloseProgressBar();
                }
            };

            _context.Send(callback, ar);
        }

        #endregion Async Fuggvenyek
    }
}
