/*
 * A WPF control that shows one device's log records as a grid and a chart, with date-time and
 * log-type filters. Construction loads the saved view settings, merges them into the column header
 * definitions, builds the filter controls, and applies the view to chart series and grid column
 * visibility. Refresh collects the selected log types and starts the repository query on a worker
 * thread through a delegate's BeginInvoke. The callback marshals back through the captured
 * SynchronizationContext to fill the chart series and the grid. The view button edits the settings
 * in a dialog and reapplies them, and Dispose copies chart series appearance back into the
 * settings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalsaTix.DatabaseManager;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.WPF.Controls;
using TalsaTix.Classes;
using Babilon.Display.Controls;
using System.ServiceModel;
using System.Collections.ObjectModel;
using System.Windows.Media.Imaging;
using Babilon.Display;
using System.Windows;
using Babilon.Display.Windows;
using System.Windows.Controls;
using System.Threading;

namespace TalsaTix.Devices.Infopult
{
    public class UCKimutatasInfopultNaplo : UCGridViewKimutatas2
    {
        /// <summary>
        /// Captured from the thread that creates the control, so the query callback can Send the
        /// grid and chart update back to that thread.
        /// </summary>
        protected SynchronizationContext _context;

        /// <summary>
        /// Az eszközhöz tartozó összes információt tároló osztály
        /// </summary>
        private DeviceInformation _deviceInformation;

        private string _tableName;
        private string _tableNameSpec;

        /// <summary>
        /// Reachable only through the public constructor's :this() call; sets toolbar flags, wires
        /// the view and refresh handlers and creates the chart element dictionary before any view
        /// is applied.
        /// </summary>
        private UCKimutatasInfopultNaplo()
            :base()
        {
            InitializeComponent();
            _ucName = "Eszköz napló ";
            _context = SynchronizationContext.Current;
            //a ucKimutatas-on beállítja a frissítés gomb láthatóvá tételét
            this.IsRefreshVisible = true;
            this.IsExportVisible = true;
            this.IsDataPagerVisible = false;
            this.IsTimeIntervalSelectorVisible = true;
            this.CBAutomaticRefreshFunctionId = DataSources.Instance.ProgramFunkcio.FejlesztoId;
            this.IsTabItemTablazatVisible = true;
            this.IsTabItemChartVisible = true;
            this.IsExtraButton1Visible = true;
            this.ExtraButton1ToolTip = "Nézet";
            this.ExtraButton1Source = new BitmapImage(new Uri(String.Format("/{0};component/Images/UCKezeles/View.png",Program.ProgramName), UriKind.Relative));
            this.ExtraButton1Event += new UCGridViewKimutatas2.ExtraButton1EventHandler(ucGV_ExtraButton1Event);
            _dictChartElement = new Dictionary<string, ChartElement>();

            this.RefreshEvent += new Babilon.Display.Controls.UCGridViewKimutatas2.RefreshEventHandler(refresh_OnClick);
        }

        /// <summary>
        /// Order matters: the column headers are merged with settings, then initColumnHeader sets
        /// ListColumnHeaderItem, which _refreshFromView indexes by name.
        /// </summary>
        public UCKimutatasInfopultNaplo(DeviceInformation di)
            :this()
        {
            _deviceInformation = di;

            _settings = DBFelhasznaloBeallitasok.SettingsWindowViewKimutatasInfopultNaplo;

            // Per-device names built from the device Id, e.g. Id 7 gives ESZKOZ_NAPLO_7 and,
            // below, ESZKOZ_NAPLO_SPEC_7.
            _tableName = String.Format("ESZKOZ_NAPLO_{0}", _deviceInformation.DBDevice.Id);

            _tableNameSpec = String.Format("ESZKOZ_NAPLO_SPEC_{0}", _deviceInformation.DBDevice.Id);

            Dictionary<string, ColumnHeaderItem> _dictColumnHeaderItem = DictColumnHeaderItem.InfopultDBNaploRekordListColumnHeaderItem();
            List<ColumnHeaderItem> _list = _dictColumnHeaderItem.Values.ToList();

            int _headercount = _list.Count;

            // Saved view items are matched to column headers by position, and only the shorter
            // count is applied; with 10 columns and 8 saved items, the first 8 are refreshed and
            // the last 2 keep their defaults.
            if (_settings.View.DataCount < _headercount)
                _headercount = _settings.View.DataCount;

            for (int i = 0; i < _headercount; i++)
            {
                _list[i].RefreshFromXml(_settings.View[i]);
            }


            // The view now holds the same ColumnHeaderItem objects as the dictionary passed to
            // initColumnHeader, so later changes through the view are seen by name lookups in
            // ListColumnHeaderItem.
            _settings.View.ListViewItem = _list;

            initColumnHeader(_dictColumnHeaderItem);

            _refreshFromView(_settings.View);
        }

        //Chart Line elemek
        protected Dictionary<String, ChartElement> _dictChartElement;
        /// <summary>
        /// Chart series keyed by column name; entries are added and removed only by
        /// _refreshFromView.
        /// </summary>
        public Dictionary<String, ChartElement> DictChartElement
        {
            get { return _dictChartElement; }
        }

        /// <summary>
        /// Az eszköz összes beállítását tároló osztály
        /// </summary>
        private SettingsWindowView _settings;
        public SettingsWindowView Settings
        {
            get { return _settings; }
        }

        #region speciális keresési mezők, listák,filterek
        private ColumnHeaderItem _chiDT;
        private ColumnHeaderItem _chiLogTipus;
        #endregion

        /// <summary>
        /// Expects the keys "Dátum idő" and "Log tipus" in the dictionary; a missing key throws
        /// KeyNotFoundException.
        /// </summary>
        private void initColumnHeader(Dictionary<String, ColumnHeaderItem> _dictColumnHeaderItem)
        {
            ListColumnHeaderItem = _dictColumnHeaderItem;
            _chiDT = _dictColumnHeaderItem["Dátum idő"];
            _chiLogTipus = _dictColumnHeaderItem["Log tipus"];

            UCDateTimeFilter ucDateTimeFilter = new UCDateTimeFilter() { DataContext = _chiDT.FilterDateTime };
            this.wpFilter.Children.Add(ucDateTimeFilter);
            // The date filter control and _fdt share one FilterDateTime object, so a refresh reads
            // whatever range the user last set.
            _fdt = _chiDT.FilterDateTime;

            _chiLogTipus.MultiSelectComboBox.Width = 160;
            _chiLogTipus.MultiSelectComboBox.ItemsSource = LogType.GetEszkozOsszesLogTipusEnum(24);
            
            
            // Label and log-type combo box are placed side by side in a horizontal panel inside
            // the filter area.
            MyLabel l = new MyLabel();
            l.Content = string.Format("{0}: ", _chiLogTipus.LabelContent);

            MyStackPanel sp = new MyStackPanel() { Orientation = Orientation.Horizontal };
            sp.Children.Add(l);
            sp.Children.Add(_chiLogTipus.MultiSelectComboBox);
            this.wpFilter.Children.Add(sp);
        }


        /// <summary>
        /// Builds the list of Tipus codes from the selected log types, in selection order, and
        /// starts the query; only errors from building the list or starting the call are caught
        /// here, query errors arrive in the callback.
        /// </summary>
        private void refresh_OnClick(Object sender)
        {
            try
            {
                List<int> idList = new List<int>();
                foreach (EnumEntity item in _chiLogTipus.MultiSelectComboBox.SelectedItems)
                {
                    idList.Add(item.Tipus);
                }
                LekerdezesAsync(_deviceInformation.DBDevice.Id, _fdt, idList);
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "refreshFilter", string.Format("Hiba az {0} lekérdezésekor!", _ucName));
            }
        }


        /// <summary>
        /// Fills the chart and grid from query results, and must run on the UI thread.
        /// </summary>
        private void _updateEntities(List<InfopultDBNaploRekord> entities)
        {
            bool an1Diagramon = ListColumnHeaderItem["Analog1"].IsOnChart;
            bool an2Diagramon = ListColumnHeaderItem["Analog2"].IsOnChart;
            bool lit1KonvDiagramon = ListColumnHeaderItem["Liter1 konvertált"].IsOnChart;
            bool lit2KonvDiagramon = ListColumnHeaderItem["Liter2 konvertált"].IsOnChart;

            ChartElement ceAn1 = null;
            ChartElement ceAn2 = null;
            ChartElement ceLit1Konv = null;
            ChartElement ceLit2Konv = null;

            // A chart element is looked up only for columns flagged IsOnChart; this relies on
            // _refreshFromView having added one for each such column.
            if (an1Diagramon)
                ceAn1 = _dictChartElement["Analog1"];
            if (an2Diagramon)
                ceAn2 = _dictChartElement["Analog2"];
            if (lit1KonvDiagramon)
                ceLit1Konv = _dictChartElement["Liter1 konvertált"];
            if (lit2KonvDiagramon)
                ceLit2Konv = _dictChartElement["Liter2 konvertált"];

            // The chart is cleared and put into batch mode so the points added in the loop are
            // drawn once at EndUpdate.
            this.ucChart.ResetChart();
            this.ucChart.BeginUpdate();
            

            // Each non-null reading becomes a point at the record's timestamp, converted to int
            // through its string form; null readings leave a gap instead of a zero.
            foreach (InfopultDBNaploRekord item in entities)
            {
                DateTime dt = item.DatumIdo;
                if (an1Diagramon)
                {
                    if(item.MMLiter1Analog != null)
                        ceAn1.Add(dt, int.Parse(item.MMLiter1Analog.ToString()) );
                }
                if (an2Diagramon)
                {
                    if (item.MMLiter2Analog != null)
                        ceAn2.Add(dt, int.Parse(item.MMLiter2Analog.ToString()));
                }
                if (lit1KonvDiagramon)
                {
                    if(item.MMLiter1Konvertalt != null)
                        ceLit1Konv.Add(dt, int.Parse(item.MMLiter1Konvertalt.ToString()) );
                }
                if (lit2KonvDiagramon)
                {
                    if(item.MMLiter2Konvertalt != null)
                        ceLit2Konv.Add(dt, int.Parse(item.MMLiter2Konvertalt.ToString()) );
                }
            }

            this.ucChart.EndUpdate();

            // The grid gets a fresh collection each time, replacing rather than appending to
            // earlier results.
            OCEntities = new ObservableCollection<object>(entities);
        }

        /// <summary>
        /// Opens the view editor over the main window; settings change only when the dialog returns
        /// true.
        /// </summary>
        private void ucGV_ExtraButton1Event(Object sender)
        {
            try
            {
                if (_settings != null)
                {
                    WindowViews _wv = new WindowViews(_settings, this.IsTabItemChartVisible);
                    _wv.Owner = Application.Current.MainWindow;
                    _wv.ShowInTaskbar = false;
                   
                    if (_wv.ShowDialog() == true)
                    {
                        // Items are copied by position from the dialog's view into _settings.View,
                        // then the whole view is reapplied.
                        for (int i = 0; i < _wv.View.DataCount; i++)
                        {
                            //A nézeten belül a saját ListViewItemje nem frissül ezért módosítani kell
                            _settings.View[i].Refresh(_wv.View[i]);
                        }

                        _refreshFromView(_settings.View);
                    }
                }
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "ucGV_ExtraButton1Event", string.Format("Hiba a nézet gomb megnyomásakor!"));
            }
        }

        /// <summary>
        /// Frissíti a chart, a grid oszlopainak határolóját
        /// </summary>
        /// <param name="view">A grid -en megjelenő oszlopokat meghatározó nézet</param>
        protected void _refreshFromView(View view)
        {
            // oszlopIndex ties the n-th view item to the n-th grid column, so view order must
            // match dataGrid.Columns order. A column flagged IsOnChart and chartable gets a chart
            // element if it has none; any other column loses its element. For example, turning
            // Analog1 on adds a new series, and turning it off later removes it from both the
            // chart and the dictionary.
            try
            {
                //Nézet frissítése
                int oszlopIndex = 0;
                foreach (ColumnHeaderItem item in view.ListViewItem)
                {
                    if (item.IsOnChart && ListColumnHeaderItem[item.Nev].IsChartable)
                    {
                        //Ha nem létezik a dictChartElement -ben, akkor hozzáadja
                        if (!_dictChartElement.ContainsKey(item.Nev))
                        {
                            ChartElement _ce = new ChartElement(new ChartData(), item.ChartViewType, item.HeaderNev, item.ChartColor);
                            this.ucChart.AddChartElement(_ce);
                            _dictChartElement.Add(item.Nev, _ce);
                        }

                        //Ha a min - max állítgatás bekapcsolás van
                        if (item.IsChartMinMax)
                        {
                            // Y-axis limits are pushed only when IsChartMinMax is set; otherwise
                            // the series keeps its existing limits.
                            _dictChartElement[item.Nev].ChartView.MinYValue = item.ChartMin;
                            _dictChartElement[item.Nev].ChartView.MaxYValue = item.ChartMax;
                        }
                    }
                    else //Ha létezik a dictChartElement -ben, akkor eltávolítja
                    {
                        if (_dictChartElement.ContainsKey(item.Nev))
                        {
                            this.ucChart.RemoveChartElement(_dictChartElement[item.Nev]);
                            _dictChartElement.Remove(item.Nev);
                        }
                    }

                    if (item.IsOnGrid)
                    {
                        dataGrid.Columns[oszlopIndex].Visibility = Visibility.Visible;
                    }
                    else
                    {
                        dataGrid.Columns[oszlopIndex].Visibility = Visibility.Collapsed;
                    }
                    oszlopIndex++;
                }

                // Grid properties are saved after every view change, including the first one in
                // the constructor.
                this.SaveGridProperties();
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "_refreshFromView", string.Format("Hiba az nézet frissítésekor!", _ucName));
            }
        }

        /// <summary>
        /// Before base disposal, each settings item takes the chart type, color and show flag of
        /// the chart element whose Name equals its HeaderNev, using the first match. Elements are
        /// created with HeaderNev as their name, so user changes made on the chart are kept.
        /// Failures are logged without a message box.
        /// </summary>
        public override void Dispose()
        {
            try
            {
                int i1 = 0;
                foreach (ColumnHeaderItem item in Settings.View.ListViewItem)
                {
                    foreach (ChartElement item2 in _dictChartElement.Values)
                    {
                        if (item.HeaderNev == item2.Name)
                        {
                            item.ChartViewType = (ChartViewType)item2.ChartViewType;
                            item.ChartColor = item2.ChartViewColor;
                            item.IsShowOnChart = item2.IsShowOnChart;
                            break;
                        }
                    }
                    i1++;
                }
                base.Dispose();
            }
            catch (Exception ex)
            {
                Program.LogException(ex, "Dispose", "");
            }
        }

        /// <summary>
        /// Matches the repository query signature so it can run on a thread-pool thread through
        /// BeginInvoke.
        /// </summary>
        public delegate List<InfopultDBNaploRekord> AsyncLekerdezesDelegate(UInt32 eszkozId, FilterDateTime filter, List<int> listLogTipus);

        #region Async Methods
        /// <summary>
        /// A new repository is created for each query; the progress bar opens after the call starts
        /// and is closed in the callback's finally block.
        /// </summary>
        private void LekerdezesAsync(UInt32 eszkozId, FilterDateTime filter, List<int> listLogTipus)
        {
            EszkozKimutatasRepository eszkozKimutatasRepository = new EszkozKimutatasRepository(DataSources.Instance.CreateRepositoryInfo());

            AsyncLekerdezesDelegate d = new AsyncLekerdezesDelegate(eszkozKimutatasRepository.EszkozKimutatasInfopultNaplo);
            d.BeginInvoke(eszkozId, filter, listLogTipus, new AsyncCallback(LekerdezesCallbackMethod), d);
            Program.ShowProgressBar(string.Format("{0} lekérdezése...",_ucName), 0, true, "Kérem várjon");
        }

        /// <summary>
        /// Runs on the worker thread. Send blocks it until the UI thread has run the update, and
        /// EndInvoke there rethrows any query exception, which is logged and shown. The progress
        /// bar closes on success and on failure.
        /// </summary>
        private void LekerdezesCallbackMethod(IAsyncResult ar)
        {
            SendOrPostCallback callback = delegate(object o)
            {
                try
                {
                    IAsyncResult _ar = (IAsyncResult)o;
                    AsyncLekerdezesDelegate d = (AsyncLekerdezesDelegate)_ar.AsyncState;
                    List<InfopultDBNaploRekord> _entities = d.EndInvoke(_ar);
                    this._updateEntities(_entities);
                }
                catch (Exception ex)
                {
                    Program.LogExceptionAndMessageBox(ex, "LekerdezesCallbackMethod", string.Format("Hiba az {0} lekérdezésekor!",_ucName));
                }
                finally
                {
                    Program.CloseProgressBar();
                }
            };
            _context.Send(callback, ar);
        }
        #endregion Async Methods


    }
}
