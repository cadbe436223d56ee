/*
 * Shows one device's log records in three views: a grid, a chart of four measured series and a map
 * of the GPS track. The public constructor chains to the private one, which sets base-control
 * options and hooks the refresh and view buttons, then loads the saved column settings, builds the
 * filter controls and applies the view. A refresh reads the date filter and the selected log types
 * and starts the repository query through BeginInvoke. The result is marshalled back through the
 * SynchronizationContext captured at construction, fills the chart series, generates the map
 * script and becomes the grid's item collection. Dispose writes chart state back into the column
 * settings before base disposal.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.Reflection;

namespace TalsaTix.Devices.Kullancs3NS
{
    /// <summary>
    /// Kimutatás/Eszköz napló
    /// </summary>
    public class UCKimutatasKullancs3NSNaplo : Babilon.Display.Controls.UCGridViewKimutatas2
    {
        #region Protected Field
        /// <summary>
        /// Taken in the private constructor from the creating thread, so the control is expected to
        /// be created on a thread that has a SynchronizationContext, such as the UI thread;
        /// LekerdezesCallbackMethod posts query results through it.
        /// </summary>
        protected System.Threading.SynchronizationContext _context;
        #endregion Protected Field

        #region Private Field
        
        /// <summary>
        /// Supplies DBDevice.Id, which names the tables and is passed to every query.
        /// </summary>
        private DatabaseManager.Entities.DeviceInformation _deviceInformation;
        /// <summary>
        /// Built in the public constructor from the device Id: for Id 7 this is ESZKOZ_NAPLO_7, and
        /// _tableNameSpec becomes ESZKOZ_NAPLO_SPEC_7.
        /// </summary>
        private string _tableName;
        private string _tableNameSpec;
		/// <summary>
		/// Chart elements currently on the chart, keyed by the column header's Nev;
		/// _refreshFromView adds and removes entries in step with ucChart, while _updateEntities
		/// and Dispose read them.
		/// </summary>
		protected Dictionary<string, WPF.Controls.ChartElement> _dictChartElement;
        
        /// <summary>
        /// The constructor replaces View.ListViewItem with the column header items, so edits made
        /// later through the views dialog act on the same objects that drive the grid and chart.
        /// </summary>
        private DatabaseManager.Entities.SettingsWindowView _settings;
        /// <summary>
        /// Its FilterDateTime backs both the date filter control and the query's date range.
        /// </summary>
        private DatabaseManager.Entities.ColumnHeaderItem _chiDT;
        /// <summary>
        /// Its MultiSelectComboBox selection becomes the log type list of each query.
        /// </summary>
        private DatabaseManager.Entities.ColumnHeaderItem _chiLogTipus;
        /// <summary>
        /// Holds the last script that _createMap inserted into the map template.
        /// </summary>
        private string _script;


        #endregion Private Field

        #region Ctor
		/// <summary>
		/// Eszköz napló konstruktora
		/// </summary>
        private UCKimutatasKullancs3NSNaplo()
        {
            InitializeComponent();
            _ucName = "Eszköz napló ";

            _context = System.Threading.SynchronizationContext.Current;

            IsRefreshVisible = true;
            IsExportVisible = true;
            IsDataPagerVisible = false;
            IsTimeIntervalSelectorVisible = true;
            CBAutomaticRefreshFunctionId = Babilon.Display.DataSources.Instance.ProgramFunkcio.FejlesztoId;
            IsTabItemTablazatVisible = true;
			IsTabItemChartVisible = true;
			IsTabItemMapVisible = true;

			IsExtraButton1Visible = true;
            ExtraButton1ToolTip = "Nézet";
            // Relative resource URI of the form /ProgramName;component/Images/UCKezeles/View.png,
            // resolved against the assembly named by Program.ProgramName.
            ExtraButton1Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(string.Format("/{0};component/Images/UCKezeles/View.png", Babilon.Display.Program.ProgramName), UriKind.Relative));
            base.ExtraButton1Event += new ExtraButton1EventHandler(ucGV_ExtraButton1Event);
			// Created here, before the public constructor calls _refreshFromView, which fills it.
			_dictChartElement = new Dictionary<string, WPF.Controls.ChartElement>();
			
            base.RefreshEvent += new RefreshEventHandler(refresh_OnClick);
        }

		/// <summary>
		/// Eszköz napló konstruktora
		/// </summary>
		public UCKimutatasKullancs3NSNaplo(DatabaseManager.Entities.DeviceInformation di)
            : this()
        {
			_deviceInformation = di;
            _settings = DatabaseManager.Entities.DBFelhasznaloBeallitasok.SettingsWindowViewKimutatasKullancs3NSNaplo;
			_tableName = string.Format("ESZKOZ_NAPLO_{0}", _deviceInformation.DBDevice.Id);
			_tableNameSpec = string.Format("ESZKOZ_NAPLO_SPEC_{0}", _deviceInformation.DBDevice.Id);

            // Fresh column header items with default values; the loop below overlays saved
            // settings onto them by position.
            Dictionary<string, DatabaseManager.Entities.ColumnHeaderItem> dictColumnHeaderItem = DatabaseManager.Entities.DictColumnHeaderItem.Kullancs3NSDBNaploRekordListColumnHeaderItem();
            List<DatabaseManager.Entities.ColumnHeaderItem> lchi = dictColumnHeaderItem.Values.ToList();
            int maxcount = lchi.Count;
            
            // Only as many items as both sides have are refreshed: with 12 headers and 10 saved
            // entries, the first 10 take saved values and the last 2 keep their defaults.
            if (_settings.View.DataCount < maxcount)
                maxcount = _settings.View.DataCount;
            
            for (int i = 0; i < maxcount; i++)
            {
                // Pairs by index, so the saved entries must be in the same order as the
                // dictionary's values.
                lchi[i].RefreshFromXml(_settings.View[i]);
            }
            _settings.View.ListViewItem = lchi;

            // The filter controls need the header items first; _refreshFromView then creates chart
            // elements and sets column visibility from the merged settings.
            initColumnHeader(dictColumnHeaderItem);
			_refreshFromView(_settings.View);
        }
		#endregion Ctor

		#region Public Property
		public Dictionary<string, WPF.Controls.ChartElement> DictChartElement
		{
			get { return _dictChartElement; }
		}

		public DatabaseManager.Entities.SettingsWindowView Settings
		{
			get { return _settings; }
		}
		#endregion Public Property

		#region Private Method

        /// <summary>
        /// Makes the header items the grid's column list and adds two filters to wpFilter: a
        /// date-time filter bound to the "Dátum idő" column's FilterDateTime, and a labelled
        /// multi-select of log types for "Log tipus". Both keys must exist in the dictionary, or
        /// the indexer throws.
        /// </summary>
        private void initColumnHeader(Dictionary<string, DatabaseManager.Entities.ColumnHeaderItem> _dictColumnHeaderItem)
        {
            this.ListColumnHeaderItem = _dictColumnHeaderItem;

            this._chiDT = _dictColumnHeaderItem["Dátum idő"];
            this._chiLogTipus = _dictColumnHeaderItem["Log tipus"];

            WPF.Controls.UCDateTimeFilter ucDt = new WPF.Controls.UCDateTimeFilter() { DataContext = this._chiDT.FilterDateTime };
            wpFilter.Children.Add(ucDt);
            // _fdt is the same FilterDateTime object the filter control edits, so a refresh reads
            // the user's current range without copying it.
            this._fdt = this._chiDT.FilterDateTime;

            this._chiLogTipus.MultiSelectComboBox.Width = 160;
            this._chiLogTipus.MultiSelectComboBox.ItemsSource = LogType.GetEszkozOsszesLogTipusEnum(25);

            WPF.Controls.MyLabel mlLog = new WPF.Controls.MyLabel();
            mlLog.Content = string.Format("{0}: ", this._chiLogTipus.LabelContent);

            WPF.Controls.MyStackPanel mspLogTipus = new WPF.Controls.MyStackPanel() { Orientation = System.Windows.Controls.Orientation.Horizontal };
            mspLogTipus.Children.Add(mlLog);
            mspLogTipus.Children.Add(this._chiLogTipus.MultiSelectComboBox);
            wpFilter.Children.Add(mspLogTipus);
        }

        /// <summary>
        /// Collects the Tipus of every selected log type entry and starts the query with the device
        /// Id and the date filter; with nothing selected, an empty list is passed. Only errors
        /// raised while starting the query are caught here; errors from the query itself surface in
        /// LekerdezesCallbackMethod.
        /// </summary>
        private void refresh_OnClick(object sender)
        {
            try
            {
                List<int> lfsz = new List<int>();
                foreach (Classes.EnumEntity ee in this._chiLogTipus.MultiSelectComboBox.SelectedItems)
                {
                    lfsz.Add(ee.Tipus);
                }
                LekerdezesAsync(_deviceInformation.DBDevice.Id, this._fdt, lfsz);
            }
            catch (Exception ex)
            {
                Babilon.Display.Program.LogExceptionAndMessageBox(ex, "refreshFilter", string.Format("Hiba az {0} lekérdezésekor!", _ucName), null);
            }
        }

        /// <summary>
        /// Runs on the context's thread after a query. For each of the four chartable columns
        /// marked IsOnChart, it takes the element that _refreshFromView created under the same
        /// name, then adds one point per record whose value is not null, with DatumIdo as x. Values
        /// pass through ToString and int.Parse, so a GSMTerero of 63 becomes the point (DatumIdo,
        /// 63). Afterwards the map is rebuilt and OCEntities is replaced with the records.
        /// </summary>
        private void _updateEntities(List<Kullancs3NSDBNaploRekord> entities)
        {
            bool IsAkkuSzint = ListColumnHeaderItem["Akku szint [%]"].IsOnChart;
            bool IsGsmLevel = ListColumnHeaderItem["GSM térerő [%]"].IsOnChart;
            bool IsTappFeszultseg = ListColumnHeaderItem["Tápfeszültség [mv]"].IsOnChart;
            bool IsGpsSpeed = ListColumnHeaderItem["GPS sebesség [km/h]"].IsOnChart;

            WPF.Controls.ChartElement chartElementAkkuSzint = null;
            WPF.Controls.ChartElement chartElementGsmLevel = null;
            WPF.Controls.ChartElement chartElementTappFeszultseg = null;
            WPF.Controls.ChartElement chartElementGpsSpeed = null;

            if (IsAkkuSzint)
                chartElementAkkuSzint = _dictChartElement["Akku szint [%]"];

            if (IsGsmLevel)
                chartElementGsmLevel = _dictChartElement["GSM térerő [%]"];

            if (IsTappFeszultseg)
                chartElementTappFeszultseg = _dictChartElement["Tápfeszültség [mv]"];

            if (IsGpsSpeed)
                chartElementGpsSpeed = _dictChartElement["GPS sebesség [km/h]"];

            //##################
            ucChart.ResetChart();
            // Point additions are bracketed by BeginUpdate and EndUpdate after the chart has been
            // reset.
            ucChart.BeginUpdate();
            //##################
          
            foreach (Kullancs3NSDBNaploRekord r in entities)
            {
                if (IsAkkuSzint)
                {
                    if (r.AkkuSzintSzazalek != null)
                        chartElementAkkuSzint.Add(r.DatumIdo, int.Parse(r.AkkuSzintSzazalek.ToString()));
                }
                if (IsGsmLevel)
                {
                    if (r.GSMTerero != null)
                        chartElementGsmLevel.Add(r.DatumIdo, int.Parse(r.GSMTerero.ToString()));
                }
                if (IsTappFeszultseg)
                {
                    if (r.Tapfeszultseg != null)
                        chartElementTappFeszultseg.Add(r.DatumIdo, int.Parse(r.Tapfeszultseg.ToString()));
                }
                if (IsGpsSpeed)
                {
                    if (r.GPSSebesseg != null)
                        chartElementGpsSpeed.Add(r.DatumIdo, int.Parse(r.GPSSebesseg.ToString()));
                }
            }
            
            //##################
            ucChart.EndUpdate();
            //##################

            _createMap(entities);

            this.OCEntities = new ObservableCollection<object>(entities);
        }

        /// <summary>
        /// Generates Google Maps JavaScript for the records' GPS track, puts it into the map
        /// resource template in place of [SCRIPT], and loads the result into webBrowser1. With no
        /// records, the placeholder is replaced by an empty string. The generated code uses map and
        /// bounds without declaring them, so the template must provide both.
        /// </summary>
        protected void _createMap(List<Kullancs3NSDBNaploRekord> l)
        {
            //##################
            string script = "";
            if (l.Count > 0)
            {
                StringBuilder sb = new StringBuilder();
                StringBuilder sb2 = new StringBuilder();
                int cnt = 0;

                //GPS értékek csak felsoroljuk
                List<Kullancs3NSDBNaploRekord> _lNew = new List<Kullancs3NSDBNaploRekord>();
                foreach (Kullancs3NSDBNaploRekord rek in l)
                {
                    // Records that lack either coordinate, or have a zero in either, are left off
                    // the map, so the filtered list can be empty even when l is not.
                    if (rek.GPSSzelesseg != null && rek.GPSHosszusag != null && (double)rek.GPSSzelesseg != 0 && (double)rek.GPSHosszusag != 0)
                    {
                        _lNew.Add(rek);
                    }
                }

                foreach (Kullancs3NSDBNaploRekord rek in _lNew)
                {
                        // ToString follows the current culture, so a comma decimal separator is
                        // turned into a dot for JavaScript: 47,4979 becomes 47.4979. sb collects
                        // the polyline array entries, and sb2 extends bounds with each point.
                        sb.AppendLine(string.Format("new google.maps.LatLng({0}, {1}),", rek.GPSSzelesseg.ToString().Replace(",", "."), rek.GPSHosszusag.ToString().Replace(",", ".")));
                        sb2.AppendLine(string.Format("loc = new google.maps.LatLng('{0}','{1}');bounds.extend(loc);", rek.GPSSzelesseg.ToString().Replace(",", "."), rek.GPSHosszusag.ToString().Replace(",", ".")));

                        //Első és utolsó koordinátának jelölő rajzolása
                        if (cnt == 0 || cnt == _lNew.Count - 1)
                        {
                            // The first point gets a plain marker, and the last gets a bouncing
                            // marker with the map centred on it. With a single point, cnt is 0 and
                            // also equals Count - 1, so only the plain marker is drawn. Each of
                            // these markers gets an info window showing the record's date string
                            // and coordinates, opened at once and reopened on click.
                            if (cnt == 0)
                                sb2.AppendLine(string.Format("var marker{0} = new google.maps.Marker({1}position:  new google.maps.LatLng({2},{3}), map: map{4});", cnt, "{", rek.GPSSzelesseg.ToString().Replace(",", "."), rek.GPSHosszusag.ToString().Replace(",", "."), "}"));
                            else
                            {
                                sb2.AppendLine(string.Format("var marker{0} = new google.maps.Marker({1}position:  new google.maps.LatLng({2},{3}), animation: google.maps.Animation.BOUNCE, map: map{4});", cnt, "{", rek.GPSSzelesseg.ToString().Replace(",", "."), rek.GPSHosszusag.ToString().Replace(",", "."), "}"));
                                sb2.AppendLine(string.Format("map.setCenter(new google.maps.LatLng({0},{1}));", rek.GPSSzelesseg.ToString().Replace(",", "."), rek.GPSHosszusag.ToString().Replace(",", ".")));
                            }

                            // Variable names carry cnt, such as marker0 and infowindow0 for the
                            // first point and marker5 for the last of six, so the two markers
                            // never clash.
                            sb2.AppendLine(string.Format("var infowindow{0} = new google.maps.InfoWindow({1}content: '<div>{2}</div><div>{3}</div>'{4});", cnt, "{", rek.DatumIdoString, string.Format("({0};{1})", rek.GPSSzelesseg.ToString().Replace(",", "."), rek.GPSHosszusag.ToString().Replace(",", ".")), "}"));
                            sb2.AppendLine(string.Format("infowindow{0}.open(map,marker{0});", cnt));
                            sb2.AppendLine(string.Format("google.maps.event.addListener(marker{0}, 'click', function() {1}infowindow{0}.open(map,marker{0});{2});", cnt, "{", "}"));
                        }

                        cnt++;
                }

                string _a = sb.ToString();

                string _path = "var coordinates = [";
                // Removing the last three characters drops the comma and line break that
                // AppendLine left after the final entry, so the array has no trailing comma; with
                // no points, _a is empty and the array stays empty.
                if (_a.Length > 3)
                    _path += _a.Remove(_a.Length - 3);
                _path += "]; ";
                _path += Environment.NewLine;
                // The polyline joins the coordinates in record order, with a direction arrow
                // repeated along it.
                _path += "var path = new google.maps.Polyline({\r\n                                        path: coordinates,\r\n                                        geodesic: true,\r\n                                        strokeColor: '#FF0000',\r\n                                        strokeOpacity: 1.0,\r\n                                        strokeWeight: 2,\r\n                                        icons: [{\r\n                                            icon: {\r\n                                                path: google.maps.SymbolPath.FORWARD_CLOSED_ARROW,\r\n                                                strokeColor:'#0000aa',\r\n                                                fillColor:'#0000aa',\r\n                                                fillOpacity:1\r\n                                            },\r\n                                            repeat:'200px',\r\n                                            path:[]\r\n                                            }]\r\n                                        });\r\n                                        path.setMap(map);  ";

                sb2.AppendLine(_path);

                // After the polyline is drawn, the viewport is fitted to the bounds built from
                // every point.
                sb2.AppendLine(string.Format("map.fitBounds(bounds);", new object[] { }));
                sb2.AppendLine(string.Format("map.panToBounds(bounds);", new object[] { }));


                // The listener removes itself on its first call, so the zoom cap of 14 is checked
                // only for the zoom change that follows fitBounds.
                sb2.AppendLine(@"var zoomListener = google.maps.event.addListener(map, 'zoom_changed', function () { if (map.getZoom() > 14) setZoom(14); google.maps.event.removeListener(zoomListener); });");

                script = sb2.ToString();
            }

            string template = Babilon.Display.Properties.Resources.map;
            _script = script;
            template = template.Replace("[SCRIPT]", script);

            this.webBrowser1.NavigateToString(template);
        }
        #endregion Private Method

        #region Eventhandler

        /// <summary>
        /// Opens the views dialog modally over the main window, passing the current settings and
        /// the chart-tab flag. Only when the dialog returns true are its items copied, position by
        /// position, into _settings.View and then applied. Nothing happens when _settings is null;
        /// errors are logged and shown.
        /// </summary>
        private void ucGV_ExtraButton1Event(object sender)
        {
            try
            {
                if (_settings != null)
                {
                    Babilon.Display.Windows.WindowViews wvs = new Babilon.Display.Windows.WindowViews(_settings, IsTabItemChartVisible);
                    wvs.Owner = System.Windows.Application.Current.MainWindow;
                    wvs.ShowInTaskbar = false;
                    if (wvs.ShowDialog() == true)
                    {
                        for (int i = 0; i < wvs.View.DataCount; i++)
                        {
                            _settings.View[i].Refresh(wvs.View[i]);
                        }
                        _refreshFromView(_settings.View);
                    }
                }
            }
            catch (Exception ex)
            {
                Babilon.Display.Program.LogExceptionAndMessageBox(ex, "ucGV_ExtraButton1Event", "Hiba a nézet gomb megnyomásakor!", null);
            }
        }
        #endregion Eventhandler

        #region Protected Method
        /// <summary>
        /// Walks the view's items in order and syncs the chart and the grid for each. An item
        /// marked IsOnChart gets a chart element, created once and registered in both ucChart and
        /// _dictChartElement, and takes the item's Y range when IsChartMinMax is set. An unmarked
        /// item has its element removed from both. The running index maps each item to the data
        /// grid column at the same position, so the item order must match the grid's column order.
        /// Grid properties are saved at the end.
        /// </summary>
        protected void _refreshFromView(DatabaseManager.Entities.View view)
        {
            try
            {
                int index = 0;

                foreach (DatabaseManager.Entities.ColumnHeaderItem chi in view.ListViewItem)
                {
                    //Diagram ton
                    if (chi.IsOnChart)
                    {
                        //megjelenítjük a diagról
                        if (!_dictChartElement.ContainsKey(chi.Nev))
                        {
                            WPF.Controls.ChartElement chartElement = new WPF.Controls.ChartElement(new WPF.Controls.ChartData(), chi.ChartViewType, chi.HeaderNev, chi.ChartColor);
                            this.ucChart.AddChartElement(chartElement);

                            _dictChartElement.Add(chi.Nev, chartElement);
                        }

                        if (chi.IsChartMinMax)
                        {
                            // Without IsChartMinMax, the element's Y range is left as it was.
                            _dictChartElement[chi.Nev].ChartView.MinYValue = chi.ChartMin;
                            _dictChartElement[chi.Nev].ChartView.MaxYValue = chi.ChartMax;
                        }
                    }
                    else
                    {
                        //elrejtjük a diagról
                        if (_dictChartElement.ContainsKey(chi.Nev))
                        {
                            this.ucChart.RemoveChartElement(_dictChartElement[chi.Nev]);
                            _dictChartElement.Remove(chi.Nev);
                        }
                    }

                    if (chi.IsOnGrid)
                    {
                        this.dataGrid.Columns[index].Visibility = System.Windows.Visibility.Visible;
                    }
                    else
                    {
                        this.dataGrid.Columns[index].Visibility = System.Windows.Visibility.Collapsed;
                    }
                    index++;
                }

                this.SaveGridProperties();
            }
            catch (Exception ex)
            {
                Babilon.Display.Program.LogExceptionAndMessageBox(ex, "_refreshFromView", "Hiba az nézet frissítésekor!", null);
            }
        }

        #endregion Protected Method


        /// <summary>
        /// Before base disposal, copies each chart element's view type, colour and IsShowOnChart
        /// back onto the settings item whose HeaderNev equals the element's Name, so chart changes
        /// made by the user stay in the settings. Failures are only logged, and an exception in the
        /// loop skips base.Dispose.
        /// </summary>
        public override void Dispose()
        {
            try
            {
                int index = 0;
                foreach (DatabaseManager.Entities.ColumnHeaderItem chi in this.Settings.View.ListViewItem)
                {
                    foreach (WPF.Controls.ChartElement chartElement in _dictChartElement.Values)
                    {
                        if (chi.HeaderNev == chartElement.Name)
                        {
                            chi.ChartViewType = (WPF.Controls.ChartViewType)chartElement.ChartViewType;
                            chi.ChartColor = chartElement.ChartViewColor;
                            chi.IsShowOnChart = chartElement.IsShowOnChart;
                            break;
                        }
                    }
                    index++;
                }
                
                base.Dispose();
            }
            catch (Exception ex)
            {
                Babilon.Display.Program.LogException(ex, MethodBase.GetCurrentMethod().Name, "");
            }
        }


        #region Aszinkron lekérdezés
        /// <summary>
        /// The repository's EszkozKimutatasKullancs3NSNaplo method must match this signature so it
        /// can be called through BeginInvoke and EndInvoke.
        /// </summary>
        public delegate List<Kullancs3NSDBNaploRekord> AsyncLekerdezesDelegate(uint eszkozId, DatabaseManager.Entities.FilterDateTime filter, List<int> listLogTipus);

        /// <summary>
        /// The delegate itself is passed as the async state, so the callback can finish the call
        /// with EndInvoke; the progress bar is shown right after the query has started.
        /// </summary>
        private void LekerdezesAsync(uint eszkozId, DatabaseManager.Entities.FilterDateTime filter, List<int> listLogTipus)
        {
            DatabaseManager.EszkozKimutatasRepository resp = new DatabaseManager.EszkozKimutatasRepository(Babilon.Display.DataSources.Instance.CreateRepositoryInfo());
            // Use async delegates and a thread pool thread to do this.
            AsyncLekerdezesDelegate asynchTask = resp.EszkozKimutatasKullancs3NSNaplo;
            asynchTask.BeginInvoke(eszkozId, filter, listLogTipus, new AsyncCallback(LekerdezesCallbackMethod), asynchTask);

            Babilon.Display.Program.ShowProgressBar(string.Format("{0} lekérdezése...", _ucName), 0, true, "Kérem várjon");
        }

        // This method is the callback method associated with the Begin/End pair.
        private void LekerdezesCallbackMethod(IAsyncResult ar)
        {
            // Runs on a pool thread when the query ends. Send blocks that thread until the
            // delegate has run on the context captured at construction, so _updateEntities touches
            // the controls on their own thread.
            System.Threading.SendOrPostCallback callback = new System.Threading.SendOrPostCallback(
                delegate(object o)
                {
                    try
                    {
                        // Retrieve the delegate.
                        IAsyncResult result = (IAsyncResult)o;
                        AsyncLekerdezesDelegate del = (AsyncLekerdezesDelegate)result.AsyncState;
                        // Call EndInvoke to retrieve the results.
                        List<Kullancs3NSDBNaploRekord> l = del.EndInvoke(result);
                        this._updateEntities(l);
                    }
                    catch (Exception ex)
                    {
                        // Also catches any exception that EndInvoke rethrows from the query.
                        Babilon.Display.Program.LogExceptionAndMessageBox(ex, "LekerdezesCallbackMethod", string.Format("Hiba az {0} lekérdezésekor!", _ucName), null);
                    }
                    finally
                    {
                        // Closed in finally, so the progress bar goes away whether the query
                        // succeeded or failed.
                        Babilon.Display.Program.CloseProgressBar();
                    }
                }
            );
            _context.Send(callback, ar);
        }
        #endregion Aszinkron lekérdezés
	}
}
