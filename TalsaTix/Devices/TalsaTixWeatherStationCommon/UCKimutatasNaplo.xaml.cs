/*
 * Shows a weather station device's log as a data grid and a time chart. The user picks a device,
 * log types and a date range. The refresh button passes these to LekerdezesAsync, which subclasses
 * implement. The result comes back through LekerdezesCallbackMethod, which moves to the
 * synchronization context captured in the constructor, rebuilds the chart series and replaces the
 * bound record collection. The private constructor creates the chart series, and the public
 * constructor fills the combo boxes and hides columns that the device type does not use. Grid and
 * chart settings flow in through LoadSettings and out through SaveSettings, which Dispose also
 * calls.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using Babilon.Display;
using Babilon.Display.Utils;
using TalsaTix.Classes;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.WPF.Controls;
using System.Windows.Media;

namespace TalsaTix.Devices.TalsaTixWeatherStationCommon
{
    public abstract partial class UCKimutatasNaplo : UserControl, IDisposable
    {
        /// <summary>
        /// Signature of the query that subclasses run asynchronously. LekerdezesCallbackMethod
        /// casts the async state back to this delegate type and calls EndInvoke on it, so the
        /// instance has to be passed as the state object.
        /// </summary>
        public delegate List<ANaploRekord> AsyncLekerdezesDelegate(uint eszkozId, FilterDateTime filter, List<int> listLogTipus);
        /// <summary>
        /// Starts the query without blocking the UI. The completion callback must be
        /// LekerdezesCallbackMethod, with the delegate instance as AsyncState; otherwise the cast
        /// in the callback throws, and the error is only logged.
        /// </summary>
        protected abstract void LekerdezesAsync(uint eszkozId, FilterDateTime filter, List<int> listLogTipus);

        /// <summary>
        /// Captured on the thread that creates the control. LekerdezesCallbackMethod uses it to run
        /// result handling on that thread.
        /// </summary>
        private SynchronizationContext _context;

        /// <summary>
        /// Only inserted into the error message texts of the handlers below.
        /// </summary>
        protected string _ucName = "";

        /// <summary>
        /// _device starts as this object's DBDevice. refresh_OnClick overwrites it with the combo
        /// box selection, so after a refresh the two can refer to different devices.
        /// </summary>
        protected DeviceInformation _deviceInformation;
        protected DBDevice _device;

        /// <summary>
        /// One chart series per measured quantity. All are created and added to ucChart in the
        /// private constructor, and that order is the order in the chart. _addToChart fills them
        /// per record.
        /// </summary>
        private ChartElement _ceAkku;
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
        private ChartElement _ceAirTC2;
        private ChartElement _ceRH2;
        private ChartElement _ceT107_C_2;
        private ChartElement _ceT107_C_3;
        private ChartElement _ceWEC1;
        private ChartElement _ceWEC2;
        private ChartElement _ceWP1;
        private ChartElement _ceWP2;

        /// <summary>
        /// The default value is one collection created inside the property metadata. Until
        /// OCEntities is assigned, every instance of this control reads that same collection, and
        /// Clear calls affect all of them.
        /// </summary>
        public static readonly DependencyProperty OCEntitiesProperty =
            DependencyProperty.Register("OCEntities", typeof (ObservableCollection<ANaploRekord>),
                typeof (UCKimutatasNaplo),
                new PropertyMetadata(new ObservableCollection<ANaploRekord>()));

        public ObservableCollection<ANaploRekord> OCEntities
        {
            get { return (ObservableCollection<ANaploRekord>) GetValue(OCEntitiesProperty); }
            set { SetValue(OCEntitiesProperty, value); }
        }

        /// <summary>
        /// Reads the range held by the date selector. refresh_OnClick calls RefreshDateTimeFilter
        /// before reading it, so the query gets the range currently entered.
        /// </summary>
        private FilterDateTime FDT
        {
            get { return dts.FilterDateTime; }
        }

        /// <summary>
        /// Private, so every instance is built through the DeviceInformation constructor, which
        /// chains here first. The chart series therefore exist before any column hiding or device
        /// selection happens.
        /// </summary>
        private UCKimutatasNaplo()
        {
            InitializeComponent();
            _ucName = "eszköz napló";

            // Null when no synchronization context is current at construction.
            // LekerdezesCallbackMethod calls Send on this field without a check.
            _context = SynchronizationContext.Current;

            Loaded += UCKimutatasTalsaTixWeatherStationBazisNaplo_Loaded;


            _ceAkku = new ChartElement(ChartViewType.Vonal, "Tápfeszültség [mV]", Brushes.Black);
            ucChart.AddChartElement(_ceAkku);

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

            _ceVW_2 = new ChartElement(ChartViewType.Vonal, "VW 2", Brushes.Bisque);
            ucChart.AddChartElement(_ceVW_2);

            _cePA_uS_2 = new ChartElement(ChartViewType.Vonal, "PA uS 2", Brushes.BlanchedAlmond);
            ucChart.AddChartElement(_cePA_uS_2);

            _ceVW_3 = new ChartElement(ChartViewType.Vonal, "VW 3", Brushes.BlueViolet);
            ucChart.AddChartElement(_ceVW_3);

            _cePA_uS_3 = new ChartElement(ChartViewType.Vonal, "PA uS 3", Brushes.BurlyWood);
            ucChart.AddChartElement(_cePA_uS_3);

            _ceWS_ms = new ChartElement(ChartViewType.Vonal, "WS ms", Brushes.CadetBlue);
            ucChart.AddChartElement(_ceWS_ms);

            _ceWindDir = new ChartElement(ChartViewType.Vonal, "Wind dir", Brushes.Chocolate);
            ucChart.AddChartElement(_ceWindDir);

            _ceRain_mm = new ChartElement(ChartViewType.Vonal, "RAIN mm", Brushes.CornflowerBlue);
            ucChart.AddChartElement(_ceRain_mm);

            _ceAirTC2 = new ChartElement(ChartViewType.Vonal, "AirTC2", Brushes.YellowGreen);
            ucChart.AddChartElement(_ceAirTC2);

            _ceRH2 = new ChartElement(ChartViewType.Vonal, "RH2", Brushes.WhiteSmoke);
            ucChart.AddChartElement(_ceRH2);

            _ceT107_C_2 = new ChartElement(ChartViewType.Vonal, "T107 C 2", Brushes.DarkGoldenrod);
            ucChart.AddChartElement(_ceT107_C_2);

            _ceT107_C_3 = new ChartElement(ChartViewType.Vonal, "T107 C 3", Brushes.DarkGray);
            ucChart.AddChartElement(_ceT107_C_3);

            _ceWEC1 = new ChartElement(ChartViewType.Vonal, "WEC 1", Brushes.DarkGreen);
            ucChart.AddChartElement(_ceWEC1);

            _ceWEC2 = new ChartElement(ChartViewType.Vonal, "WEC 2", Brushes.DarkKhaki);
            ucChart.AddChartElement(_ceWEC2);

            _ceWP1 = new ChartElement(ChartViewType.Vonal, "WP 1", Brushes.DarkMagenta);
            ucChart.AddChartElement(_ceWP1);

            _ceWP2 = new ChartElement(ChartViewType.Vonal, "WP 2", Brushes.DarkOliveGreen);
            ucChart.AddChartElement(_ceWP2);
        }

        /// <summary>
        /// The order matters. _device must be set before SelectEszkoz, because SelectEszkoz returns
        /// early on null and the list loading it triggers reads _device.EszkozTipus.
        /// </summary>
        public UCKimutatasNaplo(DeviceInformation di) : this()
        {
            _deviceInformation = di;

            // Offers only the log types defined for this device type, sorted by name.
            mddcbLogTipus.ItemsSource = LogType.GetEszkozOsszesLogTipusEnum(di.DBDevice.EszkozTipus.Id);
            mddcbLogTipus.Sort("Nev", ListSortDirection.Ascending);
            _device = di.DBDevice;
            SelectEszkoz();

            // Device types without GSM hide all GSM and GPRS related grid columns.
            if (!DeviceInformation.IsIGSM(di.DBDevice.EszkozTipus.Id))
            {
                cGSMBekapcsolva.Visibility = Visibility.Collapsed;
                cGSMSorosPort.Visibility = Visibility.Collapsed;
                cGSMPIN.Visibility = Visibility.Collapsed;
                cGSMSMSFogadas.Visibility = Visibility.Collapsed;
                cGSMKapcsolat.Visibility = Visibility.Collapsed;
                cGPRSKapcsolat.Visibility = Visibility.Collapsed;
                cGSMKommunikacio.Visibility = Visibility.Collapsed;
                cGSMTerero.Visibility = Visibility.Collapsed;
            }

            // Device types without GPS hide the GPS columns, the measurement value columns and the
            // chart tab. For those types the chart series are still filled but not shown.
            if (!DeviceInformation.IsIGPS(di.DBDevice.EszkozTipus.Id))
            {
                cGPSValos.Visibility = Visibility.Collapsed;
                cGPSSebesseg.Visibility = Visibility.Collapsed;
                cGPSMuholdakSzama.Visibility = Visibility.Collapsed;
                cGPSSzelesseg.Visibility = Visibility.Collapsed;
                cGPSHosszusag.Visibility = Visibility.Collapsed;

                cData1.Visibility = Visibility.Collapsed;
                cData2.Visibility = Visibility.Collapsed;
                cData3.Visibility = Visibility.Collapsed;
                cData4.Visibility = Visibility.Collapsed;
                cData5.Visibility = Visibility.Collapsed;

                cBattv.Visibility = Visibility.Collapsed;
                cPTemp_C.Visibility = Visibility.Collapsed;
                cAirTC.Visibility = Visibility.Collapsed;
                cRH.Visibility = Visibility.Collapsed;
                cAirTC2.Visibility = Visibility.Collapsed;
                cRH2.Visibility = Visibility.Collapsed;
                cSlrW.Visibility = Visibility.Collapsed;
                cSlrkj.Visibility = Visibility.Collapsed;
                cT107_C.Visibility = Visibility.Collapsed;
                cLWmW.Visibility = Visibility.Collapsed;
                cLWMDry.Visibility = Visibility.Collapsed;
                cLWMCon.Visibility = Visibility.Collapsed;
                cLWMWet.Visibility = Visibility.Collapsed;
                cVW_1.Visibility = Visibility.Collapsed;
                cPA_uS_1.Visibility = Visibility.Collapsed;
                cVW_2.Visibility = Visibility.Collapsed;
                cPA_uS_2.Visibility = Visibility.Collapsed;
                cVW_3.Visibility = Visibility.Collapsed;
                cPA_uS_3.Visibility = Visibility.Collapsed;
                cWS_ms.Visibility = Visibility.Collapsed;
                cWindDir.Visibility = Visibility.Collapsed;
                cRain_mm.Visibility = Visibility.Collapsed;
                cRTime_1.Visibility = Visibility.Collapsed;
                cRTime_2.Visibility = Visibility.Collapsed;
                cRTime_3.Visibility = Visibility.Collapsed;
                cRTime_4.Visibility = Visibility.Collapsed;
                cRTime_5.Visibility = Visibility.Collapsed;
                cRTime_6.Visibility = Visibility.Collapsed;
                cRTime_7.Visibility = Visibility.Collapsed;
                cRTime_8.Visibility = Visibility.Collapsed;
                cRTime_9.Visibility = Visibility.Collapsed;
                cData35.Visibility = Visibility.Collapsed;

                cSzenzorAllapot.Visibility = Visibility.Collapsed;
                cSzenzorHiba.Visibility = Visibility.Collapsed;

                dgtiChart.Visibility = Visibility.Collapsed;
            }

            // The two node types hide every column whose name starts with cN. Other types keep
            // them.
            if (_device.EszkozTipus.Id == TalsaTixWeatherStationKisNodeDeviceType.ID || _device.EszkozTipus.Id == TalsaTixWeatherStationNagyNodeDeviceType.ID)
            {
                cNIndex.Visibility = Visibility.Collapsed;
                cNEszkozTipus.Visibility = Visibility.Collapsed;
                cNGyariSzam.Visibility = Visibility.Collapsed;
                cNFileIndex.Visibility = Visibility.Collapsed;
                cNBeallitasVerzio.Visibility = Visibility.Collapsed;
                cNSzenzorAllapot.Visibility = Visibility.Collapsed;
                cNSzenzorAllapot2.Visibility = Visibility.Collapsed;
                cNCurFileIndex.Visibility = Visibility.Collapsed;
                cNLastLogReadSec.Visibility = Visibility.Collapsed;
                cNLastLogReadResult.Visibility = Visibility.Collapsed;
                cNLastLogReadResultS.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Returns the view to an empty state: no records, an empty chart, no selected log type and
        /// today's range. The selected device is left unchanged.
        /// </summary>
        public void Init()
        {
            OCEntities.Clear();

            ucChart.ResetChart();

            mddcbLogTipus.UnselectAll();
            dts.SelectToday();
        }

        /// <summary>
        /// Hands the saved grid settings and chart settings to the two controls.
        /// </summary>
        public void LoadSettings(SettingsKimutatasTalsaTixWeatherStationBazisNaplo settings)
        {
            dataGrid.Settings = settings.DGS;
            ucChart.Settings = settings.CS;
        }

        public void SaveSettings()
        {
            // Skips saving when the grid is null, so neither the grid nor the chart settings are
            // written.
            if (dataGrid == null)
                return;

            dataGrid.SaveSettings();
            ucChart.SaveSettings();
        }

        /// <summary>
        /// Saves settings before clearing and disposing, so the chart still exists when its
        /// settings are saved. Overrides keep this behaviour only if they call this method.
        /// </summary>
        public virtual void Dispose()
        {
            SaveSettings();
            OCEntities.Clear();
            ucChart.Dispose();
        }

        /// <summary>
        /// Selects the entry in the device combo box whose Id equals _device.Id. It fills the list
        /// first if needed. Matching uses Id rather than reference, because the list holds objects
        /// from a separate query. If nothing matches, the selection stays as it was.
        /// </summary>
        public void SelectEszkoz()
        {
            if (_device == null)
                return;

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

        /// <summary>
        /// Loads the list only once, while ItemsSource is still null. It contains the devices
        /// returned by DataSources.Instance.GetAzonosTipusuSajatEszkozok for the current device
        /// type, sorted by name. Later calls keep the first list, so devices added afterwards do
        /// not appear.
        /// </summary>
        private void MaxDropDownComboBoxEszkoz_DropDownEvent(object sender)
        {
            if (mddcbEszkoz.ItemsSource == null)
            {
                var list = DataSources.Instance.GetAzonosTipusuSajatEszkozok(_device.EszkozTipus.Id).ToList();
                mddcbEszkoz.ItemsSource = list;
                mddcbEszkoz.Sort("Nev", ListSortDirection.Ascending);
            }
        }

        /// <summary>
        /// Does nothing except remove itself. It therefore runs on the first Loaded event only, and
        /// the catch covers just that removal.
        /// </summary>
        private void UCKimutatasTalsaTixWeatherStationBazisNaplo_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                Loaded -= UCKimutatasTalsaTixWeatherStationBazisNaplo_Loaded;
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex,
                    "UCKimutatasTalsaTixWeatherStationBazisNaplo_Loaded",
                    String.Format("Hiba az {0} betöltésekor!", _ucName), null);
            }
        }

        /// <summary>
        /// Only failures while starting the query are reported here. Errors raised by the query
        /// itself come back through LekerdezesCallbackMethod.
        /// </summary>
        private void refresh_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                MaxDropDownComboBoxEszkoz_DropDownEvent(null);

                // No selected device, or a selected item that is not a DBDevice, ends the refresh
                // with a warning and leaves _device null.
                _device = mddcbEszkoz.SelectedItem as DBDevice;
                if (_device == null)
                {
                    Program.ShowWarningMessageBox("Kérem válasszon eszközt!", "Figyelmeztetés", null);

                    return;
                }

                // Collects the numeric type of each selected log type; selected entries with Tipus
                // 3 and 7 give [3, 7]. With nothing selected the list is empty and is passed on as
                // is.
                List<int> vs = new List<int>();
                foreach (EnumEntity i in mddcbLogTipus.SelectedItems)
                {
                    vs.Add(i.Tipus);
                }

                dts.RefreshDateTimeFilter();

                LekerdezesAsync(_device.Id, FDT, vs);

            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "refresh_OnClick",
                    String.Format("Hiba a {0} lekérdezésekor", _ucName), null);
            }
        }

        /// <summary>
        /// Must run on the UI thread, which LekerdezesCallbackMethod ensures. Points are added
        /// between BeginUpdate and EndUpdate. The bound collection is then replaced with a new one
        /// rather than edited in place. An empty list leaves both the chart and the grid empty.
        /// </summary>
        protected void _updateEntities(List<ANaploRekord> entities)
        {
            ucChart.ResetChart();

            ucChart.BeginUpdate();

            foreach (ANaploRekord item in entities)
            {
                _addToChart(item);
            }

            ucChart.EndUpdate();

            OCEntities = new ObservableCollection<ANaploRekord>(entities);
        }

        /// <summary>
        /// Records that are DBNaploRekord add nothing to the chart, and other record types are
        /// ignored. Each DBNaploMeresRekord adds one point at its DatumIdo to every series that
        /// _addToChart fills. Subclasses can override this to handle further record types.
        /// </summary>
        protected virtual void _addToChart(ANaploRekord item)
        {
            if (item is DBNaploRekord)
            {
            }
            else if (item is DBNaploMeresRekord)
            {
                DBNaploMeresRekord r = item as DBNaploMeresRekord;
                _ceBattV.Add(item.DatumIdo, r.BattV);
                _cePTemp_C.Add(item.DatumIdo, r.PTemp_C);
                _ceAirTC.Add(item.DatumIdo, r.AirTC);
                _ceRH.Add(item.DatumIdo, r.RH);
                _ceSlrw.Add(item.DatumIdo, r.SlrW);
                _ceSlrkj.Add(item.DatumIdo, r.Slrkj);
                _ceT107_C.Add(item.DatumIdo, r.T107_C);
                _ceLWmW.Add(item.DatumIdo, r.LWmW);
                _ceLWMDry.Add(item.DatumIdo, r.LWMDry);
                _ceLWMCon.Add(item.DatumIdo, r.LWMCon);
                _ceLWMWet.Add(item.DatumIdo, r.LWMWet);
                _ceVW_1.Add(item.DatumIdo, r.VW_1_Szazalek);
                _cePA_uS_1.Add(item.DatumIdo, r.PA_uS_1);
                _ceVW_2.Add(item.DatumIdo, r.VW_2_Szazalek);
                _cePA_uS_2.Add(item.DatumIdo, r.PA_uS_2);
                _ceVW_3.Add(item.DatumIdo, r.VW_3_Szazalek);
                _cePA_uS_3.Add(item.DatumIdo, r.PA_uS_3);
                _ceWS_ms.Add(item.DatumIdo, r.WS_ms);
                _ceWindDir.Add(item.DatumIdo, r.WindDir);
                _ceRain_mm.Add(item.DatumIdo, r.Rain_mm);
                // AirTC2 and RH2 are nullable. Records without them add no point to those two
                // series, while the other series still get one.
                if (r.AirTC2.HasValue) _ceAirTC2.Add(item.DatumIdo, r.AirTC2.Value);
                if (r.RH2.HasValue) _ceRH2.Add(item.DatumIdo, r.RH2.Value);
                _ceT107_C_2.Add(item.DatumIdo, r.T107_C_2);
                _ceT107_C_3.Add(item.DatumIdo, r.T107_C_3);
                _ceWEC1.Add(item.DatumIdo, r.WEC_1);
                _ceWEC2.Add(item.DatumIdo, r.WEC_2);
                _ceWP1.Add(item.DatumIdo, r.WP_1);
                _ceWP2.Add(item.DatumIdo, r.WP_2);
            }
        }

        /// <summary>
        /// Writes the grid's content to CSV through Utils.ExportCSV8. Any exception is logged and
        /// shown, not rethrown.
        /// </summary>
        private void export_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                Utils.ExportCSV8(dataGrid);
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "Export",
                    "Hiba az exportáláskor!", null);
            }
        }

        /// <summary>
        /// On every selection change, each tab's image is refreshed, not just the newly selected
        /// tab's. The foreach casts each item to MyImageTabItem, so a tab of any other type throws
        /// here.
        /// </summary>
        private void tc_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            TabControl tabCtrl = sender as TabControl;
            if (tabCtrl == null)
                return;

            foreach (MyImageTabItem t in tabCtrl.Items)
            {
                _changeTabItemIcon(t);
            }
        }

        private void _changeTabItemIcon(TabItem ti)
        {
            (ti as MyImageTabItem).ChangeImage();
        }

        /// <summary>
        /// Runs on the thread that completed the asynchronous call, not on the UI thread. Send
        /// blocks that thread until the UI thread has run cb, and ar is passed through as cb's
        /// argument.
        /// </summary>
        protected void LekerdezesCallbackMethod(IAsyncResult ar)
        {
            SendOrPostCallback cb = _ =>
            {
                try
                {
                    IAsyncResult r = (IAsyncResult)_;
                    AsyncLekerdezesDelegate del = (AsyncLekerdezesDelegate)r.AsyncState;
                    // Returns the query result, or rethrows the exception the query raised, which
                    // the catch below logs.
                    List<ANaploRekord> list = del.EndInvoke(r);

                    _updateEntities(list);
                }
                catch (Exception ex)
                {
                    Program.LogExceptionAndMessageBox(ex, "LekerdezesCallbackMethod",
                    String.Format("Hiba az {0} lekérdezésekor!", _ucName), null);
                }
                finally
                {
                    // In finally, so the progress bar closes after both a successful and a failed
                    // query.
                    Program.CloseProgressBar();
                }
            };

            // Synchronous: the body above has finished on the UI thread by the time this call
            // returns.
            _context.Send(cb, ar);
        }
    }
}
