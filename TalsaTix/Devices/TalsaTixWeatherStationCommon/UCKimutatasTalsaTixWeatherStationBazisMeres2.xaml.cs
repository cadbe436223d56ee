/*
 * Shows weather-station measurement records for one chosen device, as a chart of up to 33 line
 * series and as a data grid. The device list is filled only once, from devices of three types. The
 * refresh button reads the selected device and the date range from dts, then runs the repository
 * query through a delegate's BeginInvoke. The completion callback returns through the
 * SynchronizationContext captured in the constructor, where _updateEntities rebuilds every series
 * and replaces OCEntities. LoadSettings pushes settings into the grid and chart, and SaveSettings
 * writes them back; Dispose also calls SaveSettings.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using TalsaTix.DatabaseManager;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.WPF.Controls;
using Babilon.Display;
using Babilon.Display.Utils;
using TalsaTix.Devices.TalsaTixWeatherStationCommon;

namespace TalsaTix.Devices.TalsaTixWeatherStationCommon
{
    /// <summary>
    /// Interaction logic for UCKimutatasTalsaTixWeatherStationBazisMeres2.xaml
    /// </summary>
    public partial class UCKimutatasMeres : IDisposable
    {
        #region DependencyProperty
        /// <summary>
        /// Backs OCEntities, the record collection the grid shows. The metadata supplies an
        /// ObservableCollection as the default, so OCEntities is not null before the first query.
        /// </summary>
        public static readonly DependencyProperty OCEntitiesProperty = DependencyProperty.Register("OCEntities", typeof(ObservableCollection<ANaploRekord>), typeof(UCKimutatasMeres), new PropertyMetadata(new ObservableCollection<ANaploRekord>()));
        #endregion DependencyProperty

        #region Segédváltozók
        /// <summary>
        /// Captured in the constructor and used by LekerdezesCallbackMethod to run the result
        /// handling on the constructing thread. The control must therefore be created on the UI
        /// thread for the chart and grid updates to land there.
        /// </summary>
        private readonly System.Threading.SynchronizationContext _context;

        /// <summary>
        /// Inserted into the progress and error message texts; the constructor sets it.
        /// </summary>
        protected string _ucName = "";
        #endregion Segédváltozók

        #region Chart objektumok
        /// <summary>
        /// One chart series per measured quantity. Each is created once in the constructor and
        /// refilled in place by _updateEntities, never replaced.
        /// </summary>
        private readonly ChartElement _ceBattV;
        private readonly ChartElement _cePTemp_C;
        private readonly ChartElement _ceAirTC;
        private readonly ChartElement _ceRH;
        private readonly ChartElement _ceSlrw;
        private readonly ChartElement _ceSlrkj;
        private readonly ChartElement _ceT107_C;
        private readonly ChartElement _ceLWmW;
        private readonly ChartElement _ceLWMDry;
        private readonly ChartElement _ceLWMCon;
        private readonly ChartElement _ceLWMWet;
        private readonly ChartElement _ceVW_1;
        private readonly ChartElement _cePA_uS_1;
        private readonly ChartElement _ceVW_2;
        private readonly ChartElement _cePA_uS_2;
        private readonly ChartElement _ceVW_3;
        private readonly ChartElement _cePA_uS_3;
        private readonly ChartElement _ceWS_ms;
        private readonly ChartElement _ceWindDir;
        private readonly ChartElement _ceRain_mm;
        private readonly ChartElement _ceData1;
        private readonly ChartElement _ceData2;
        private readonly ChartElement _ceData3;
        private readonly ChartElement _ceData4;
        private readonly ChartElement _ceData5;
        private readonly ChartElement _ceAirTC2;
        private readonly ChartElement _ceRH2;
        private readonly ChartElement _ceT107_C_2;
        private readonly ChartElement _ceT107_C_3;
        private readonly ChartElement _ceWEC1;
        private readonly ChartElement _ceWEC2;
        private readonly ChartElement _ceWP1;
        private readonly ChartElement _ceWP2;
        #endregion Chart objektumok

        public UCKimutatasMeres()
        {
            InitializeComponent();
            _ucName = "eszköz mérés";
            _context = System.Threading.SynchronizationContext.Current;

            // The handler detaches itself on its first run, so it fires only for the first Loaded
            // event.
            Loaded += UCKimutatasTalsaTixWeatherStationBazisMeres_Loaded;

            // Chart inicializálás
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

            // These eight series are added after the twenty base series, so they follow them in
            // the chart's element order.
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

            // The five Data series are always created and always receive points in
            // _updateEntities. They are attached to the chart only when the CheckControl call for
            // FEJLESZTO returns true, so otherwise their data is collected but never drawn.
            _ceData1 = new ChartElement(ChartViewType.Vonal, "Data1", Brushes.CadetBlue);
            _ceData2 = new ChartElement(ChartViewType.Vonal, "Data2", Brushes.Chocolate);
            _ceData3 = new ChartElement(ChartViewType.Vonal, "Data3", Brushes.CornflowerBlue);
            _ceData4 = new ChartElement(ChartViewType.Vonal, "Data4", Brushes.Cyan);
            _ceData5 = new ChartElement(ChartViewType.Vonal, "Data5", Brushes.DodgerBlue);
            if (DataSources.Instance.CheckControl(DBProgramFunkcio.FEJLESZTO.Id))
            {
                ucChart.AddChartElement(_ceData1);
                ucChart.AddChartElement(_ceData2);
                ucChart.AddChartElement(_ceData3);
                ucChart.AddChartElement(_ceData4);
                ucChart.AddChartElement(_ceData5);
            }
        }

        /// <summary>
        /// Chains to the parameterless constructor first, so the chart series and XAML controls
        /// exist before SelectEszkoz touches mddcbEszkoz.
        /// </summary>
        public UCKimutatasMeres(DeviceInformation di) :this()
        {
            _deviceInformation = di;
            _device = di.DBDevice;
            SelectEszkoz();
        }

        #region Properties
        public ObservableCollection<ANaploRekord> OCEntities
        {
            get => (ObservableCollection<ANaploRekord>) GetValue(OCEntitiesProperty);
            set => SetValue(OCEntitiesProperty, value);
        }
        #endregion Propeties        

        private FilterDateTime FDT => dts.FilterDateTime;
        /// <summary>
        /// Resets the view: empties the current record collection, clears the chart and sets the
        /// date picker to today. It starts no query; the user still has to press refresh.
        /// </summary>
        public void Init()
        {
            OCEntities.Clear();
            ucChart.ResetChart();
            dts.SelectToday();
        }

        /// <summary>
        /// Hands the stored grid and chart settings to their controls. SaveSettings later asks the
        /// same controls to persist them.
        /// </summary>
        public void LoadSettings(SettingsKimutatasTalsaTixWeatherStationBazisMeres settings)
        {
            dataGrid.Settings = settings.DGS;
            ucChart.Settings = settings.CS;
        }

        public void SaveSettings()
        {
            // Skips both saves when dataGrid is not set, for example if Dispose runs on an
            // instance whose XAML fields were never assigned.
            if (dataGrid == null) return;
            dataGrid.SaveSettings();
            ucChart.SaveSettings();
        }

        /// <summary>
        /// Saves settings before clearing the collection and disposing the chart, so the grid and
        /// chart settings are saved while both controls still hold their data.
        /// </summary>
        public virtual void Dispose()
        {
            SaveSettings();
            OCEntities.Clear();
            ucChart.Dispose();
        }

        protected TalsaTix.DatabaseManager.Entities.DeviceInformation _deviceInformation;
        protected TalsaTix.DatabaseManager.Entities.DBDevice _device;

        /// <summary>
        /// Selects the stored device in the combo box. It fills the list if needed, then matches
        /// items by Id, not by reference, because the loaded list holds separate DBDevice objects.
        /// If no item has a matching Id, the selection is left unchanged.
        /// </summary>
        public void SelectEszkoz()
        {
            if (_device == null) return;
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
        /// Loads the device list only while ItemsSource is null, so repeated drop-downs and
        /// refreshes reuse the first list. The list concatenates the bazis, kis node and nagy node
        /// station types, then sorts by the Nev property in ascending order.
        /// </summary>
        private void MaxDropDownComboBoxEszkoz_DropDownEvent(object sender)
        {
            // van miénk eszköz?
            if (mddcbEszkoz.ItemsSource == null)
            {
                var allomasok = DataSources.Instance.GetAzonosTipusuSajatEszkozok(TalsaTixWeatherSationBazisDeviceType.ID).ToList();
                allomasok.AddRange(DataSources.Instance.GetAzonosTipusuSajatEszkozok(TalsaTixWeatherStationKisNodeDeviceType.ID).ToList());
                allomasok.AddRange(DataSources.Instance.GetAzonosTipusuSajatEszkozok(TalsaTixWeatherStationNagyNodeDeviceType.ID).ToList());
                mddcbEszkoz.ItemsSource = allomasok;
                mddcbEszkoz.Sort("Nev", ListSortDirection.Ascending);
            }
        }

        #region GuiEvents
        private void UCKimutatasTalsaTixWeatherStationBazisMeres_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {                
                Loaded -= UCKimutatasTalsaTixWeatherStationBazisMeres_Loaded;
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "UCKimutatasTalsaTixWeatherStationBazisMeres_Loaded", $"Hiba az {_ucName} betöltésekor!");
            }
        }

        /// <summary>
        /// Makes sure the list exists, takes the selected device into _device and warns the user
        /// without querying if nothing is selected. Otherwise it refreshes the date filter before
        /// FDT is read, so the query uses the current range.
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

                // The query is limited to the single log type code listed here.
                var listLogTipus = new List<int>() //Napló tipus
                {
                    710
                };

                dts.RefreshDateTimeFilter();
                LekerdezesAsync(_device.Id, FDT, listLogTipus);
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex,"refresh_OnClick", $"Hiba a {_ucName} lekérdezésekor");
            }
        }       
        #endregion GuiEvents

        /// <summary>
        /// Runs on the UI thread through LekerdezesCallbackMethod. ResetChart empties every series
        /// first, so a new query replaces the old points instead of appending. The points are added
        /// between BeginUpdate and EndUpdate. Each record adds one timestamped point to each
        /// series, except AirTC2 and RH2: these are skipped when null, so they can have fewer
        /// points than the others. An empty list leaves an empty chart and an empty grid.
        /// </summary>
        private void _updateEntities(List<DBNaploMeresRekord> entities)
        {
            ucChart.ResetChart();
            ucChart.BeginUpdate();
            foreach (var item in entities)
            {
                _ceBattV.Add(item.DatumIdo, item.BattV);
                _cePTemp_C.Add(item.DatumIdo, item.PTemp_C);
                _ceAirTC.Add(item.DatumIdo, item.AirTC);
                _ceRH.Add(item.DatumIdo, item.RH);
                _ceSlrw.Add(item.DatumIdo, item.SlrW);
                _ceSlrkj.Add(item.DatumIdo, item.Slrkj);
                _ceT107_C.Add(item.DatumIdo, item.T107_C);
                _ceLWmW.Add(item.DatumIdo, item.LWmW);
                _ceLWMDry.Add(item.DatumIdo, item.LWMDry);
                _ceLWMCon.Add(item.DatumIdo, item.LWMCon);
                _ceLWMWet.Add(item.DatumIdo, item.LWMWet);
                _ceVW_1.Add(item.DatumIdo, item.VW_1_Szazalek);
                _cePA_uS_1.Add(item.DatumIdo, item.PA_uS_1);
                _ceVW_2.Add(item.DatumIdo, item.VW_2_Szazalek);
                _cePA_uS_2.Add(item.DatumIdo, item.PA_uS_2);
                _ceVW_3.Add(item.DatumIdo, item.VW_3_Szazalek);
                _cePA_uS_3.Add(item.DatumIdo, item.PA_uS_3);
                _ceWS_ms.Add(item.DatumIdo, item.WS_ms);
                _ceWindDir.Add(item.DatumIdo, item.WindDir);
                _ceRain_mm.Add(item.DatumIdo, item.Rain_mm);
                _ceData1.Add(item.DatumIdo, item.Data1);
                _ceData2.Add(item.DatumIdo, item.Data2);
                _ceData3.Add(item.DatumIdo, item.Data3);
                _ceData4.Add(item.DatumIdo, item.Data4);
                _ceData5.Add(item.DatumIdo, item.Data5);
                if (item.AirTC2.HasValue) _ceAirTC2.Add(item.DatumIdo, item.AirTC2.Value);
                if (item.RH2.HasValue) _ceRH2.Add(item.DatumIdo, item.RH2.Value);
                _ceT107_C_2.Add(item.DatumIdo, item.T107_C_2);
                _ceT107_C_3.Add(item.DatumIdo, item.T107_C_3);
                _ceWEC1.Add(item.DatumIdo, item.WEC_1);
                _ceWEC2.Add(item.DatumIdo, item.WEC_2);
                _ceWP1.Add(item.DatumIdo, item.WP_1);
                _ceWP2.Add(item.DatumIdo, item.WP_2);
            }
            ucChart.EndUpdate();
            // Assigns a new collection instead of refilling the old one, so anything bound to the
            // OCEntities property sees the new instance.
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
                Program.LogExceptionAndMessageBox(ex, "Export","Hiba az exportáláskor!");
            }
        }

        private void tc_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var tc = sender as TabControl;
            if (tc == null) return; 
            // Casts every tab item to MyImageTabItem during the loop, so each item in the
            // TabControl must be of that type. The image of each tab is updated, not just the
            // newly selected one.
            foreach (MyImageTabItem item in tc.Items)
            {
                _changeTabItemIcon(item);
            }
        }

        /// <summary>
        /// Depends on ti being a MyImageTabItem; the as-cast gives null for any other TabItem.
        /// </summary>
        private void _changeTabItemIcon(TabItem ti)
        {
            (ti as MyImageTabItem).ChangeImage();
        }

        #region Async
        #region Lekérdezés
        /// <summary>
        /// Matches the signature of the repository's MeresLekerdezes method, so that method can run
        /// through BeginInvoke and EndInvoke.
        /// </summary>
        public delegate List<DBNaploMeresRekord> AsyncLekerdezesDelegate(uint eszkozId, DateTime start, DateTime end, List<int> listLogTipus);

        /// <summary>
        /// Creates a new repository for each query. The handler delegate itself is passed as the
        /// async state, so the callback can recover it and call EndInvoke on the same instance. The
        /// progress bar opens after the query has started, and LekerdezesCallbackMethod closes it.
        /// </summary>
        private void LekerdezesAsync(uint eszkozId, FilterDateTime filter, List<int> listLogTipus)
        {
            var repo = new TalsaTixWeatherStationCommonNaploRepository(DataSources.Instance.CreateRepositoryInfo());
            var handler = new AsyncLekerdezesDelegate(repo.MeresLekerdezes);
            handler.BeginInvoke(eszkozId, filter.MettolDatumIdo, filter.MeddigDatumIdo, listLogTipus, LekerdezesCallbackMethod, handler);

            Program.ShowProgressBar($"{_ucName} lekérdezése...", 0, true, "Kérem várjon");
        }

        /// <summary>
        /// Called when the background query completes, usually on a worker thread. _context.Send
        /// runs the lambda synchronously on the captured context, passing ar as its argument.
        /// EndInvoke returns the records or rethrows any exception from the query, and the catch
        /// shows that exception. The finally block closes the progress bar whether the query
        /// succeeded or failed.
        /// </summary>
        private void LekerdezesCallbackMethod(IAsyncResult ar)
        {
            System.Threading.SendOrPostCallback callback = (o) =>
            {
                try
                {
                    var asyncResult = (IAsyncResult)o;
                    var handler = (AsyncLekerdezesDelegate)asyncResult.AsyncState;
                    var entities = handler.EndInvoke(asyncResult);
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
            };
            _context.Send(callback, ar);
        }        
        #endregion
        #endregion
    }
}
