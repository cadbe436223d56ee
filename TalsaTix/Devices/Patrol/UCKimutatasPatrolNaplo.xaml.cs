/*
 * Queries the log records of one Patrol-type device for a date filter and a set of log types, then
 * shows them in a data grid, a five-series chart and a Google Maps route drawn in an embedded web
 * browser. The refresh button gathers the device and log types and starts the query through a
 * delegate's BeginInvoke. The completion callback marshals back through the SynchronizationContext
 * captured in the constructor and hands the list to _updateEntities, which fills the chart, the
 * map and the grid in that order. The map is JavaScript text placed into the [SCRIPT] placeholder
 * of a map HTML resource. The route script is kept so that showing one selected record can redraw
 * the route with an extra marker.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Documents;
using System.Windows.Controls;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading;
using System.Text;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.WPF.Controls;
using TalsaTix.WPF.Windows;
using TalsaTix.Classes;
using Babilon.Display;

namespace TalsaTix.Devices.Patrol
{
    /// <summary>
    /// Interaction logic for UCKimutatasPatrolNaplo.xaml
    /// </summary>
    public partial class UCKimutatasPatrolNaplo : UserControl,IDisposable
    {
        #region Fields

        /// <summary>
        /// Used only inside progress and error message texts.
        /// </summary>
        protected string _ucName = "";
        protected DeviceInformation _deviceInformation = null;
        /// <summary>
        /// Set by the device constructor, then overwritten on each refresh with the device chosen
        /// in the combo box.
        /// </summary>
        protected DBDevice _device = null;

        /// <summary>
        /// The five chart series; _updateEntities adds points to them only from STATUS records.
        /// </summary>
        ChartElement _ceAkku = null;
        ChartElement _ceGSMTerero = null;
        ChartElement _ceTapfeszultseg = null;
        ChartElement _ceGPSSebesseg = null;
        ChartElement _ceTap = null;

        /// <summary>
        /// Record last shown as a single marker, compared by reference; picking the same record
        /// again skips reloading the page.
        /// </summary>
        PatrolDBNaploRekord _lastRekord = null;
        /// <summary>
        /// Route script produced by the latest _createMap call, empty when that call got no
        /// records; _showGPSOnMap prepends it to its own script.
        /// </summary>
        string _script = "";

        #endregion

        #region CTor

        public UCKimutatasPatrolNaplo()
        {
            InitializeComponent();

            _ucName = "eszköz napló";

            // The constructor runs on the UI thread, so this context lets the query callback,
            // which runs on a worker thread, reach the controls.
            _context = SynchronizationContext.Current;
            // The handler only detaches itself, so it does its work once.
            Loaded += UCKimutatasPatrolNaplo_Loaded;

            mddcbLogTipus.ItemsSource = LogType.GetEszkozOsszesLogTipusEnum(13); //Patrol
            mddcbLogTipus.Sort("Nev", ListSortDirection.Ascending);

            // Battery and GSM series are percentages and get a fixed 0 to 100 Y range; the
            // voltage, speed and power series get no fixed range.
            _ceAkku = new ChartElement(ChartViewType.Vonal,"Akku szint [%]",Brushes.Black);
            _ceAkku.ChartView.IsMinMaxYValue = true;
            _ceAkku.ChartView.MinYValue = 0;
            _ceAkku.ChartView.MaxYValue = 100;
            ucChart.AddChartElement(_ceAkku);

            _ceGSMTerero = new ChartElement(ChartViewType.Vonal, "GSM Térerő [%]", Brushes.Blue);
            _ceGSMTerero.ChartView.IsMinMaxYValue = true;
            _ceGSMTerero.ChartView.MinYValue = 0;
            _ceGSMTerero.ChartView.MaxYValue = 100;
            ucChart.AddChartElement(_ceGSMTerero);

            _ceTapfeszultseg = new ChartElement(ChartViewType.Vonal, "Tápfeszültség [mV]", Brushes.Red);
            ucChart.AddChartElement(_ceTapfeszultseg);

            _ceGPSSebesseg = new ChartElement(ChartViewType.Vonal, "GPS sebesség [km/h]", Brushes.DarkGreen);
            ucChart.AddChartElement(_ceGPSSebesseg);

            // Plotted as 1 when IsTap is true and -1 when it is false, so the state shows as a
            // two-level line.
            _ceTap = new ChartElement(ChartViewType.Vonal, "Táp", Brushes.Violet);
            ucChart.AddChartElement(_ceTap);
        }

        /// <summary>
        /// Chaining to this() builds the controls and chart first, so SelectEszkoz can fill and
        /// select in the device combo box.
        /// </summary>
        public UCKimutatasPatrolNaplo(DeviceInformation di)
            : this()
        {
            _deviceInformation = di;
            _device = di.DBDevice;
            SelectEszkoz();
        }

        #endregion

        #region Properties

        public ObservableCollection<PatrolDBNaploRekord> OCEntities
        {
            get { return (ObservableCollection<PatrolDBNaploRekord>)GetValue(OCEntitiesProperty); }
            set { SetValue(OCEntitiesProperty, value); }
        }
        /// <summary>
        /// The default value is one collection object held in the metadata, so instances share it
        /// until _updateEntities assigns a new collection.
        /// </summary>
        public static readonly DependencyProperty OCEntitiesProperty
            = DependencyProperty.Register("OCEntities", typeof(ObservableCollection<PatrolDBNaploRekord>), typeof(UCKimutatasPatrolNaplo), new PropertyMetadata(new ObservableCollection<PatrolDBNaploRekord>()));

        /// <summary>
        /// Refresh calls dts.RefreshDateTimeFilter before reading this, so the query uses the
        /// current picker values.
        /// </summary>
        FilterDateTime FDT { get { return dts.FilterDateTime; } }

        #endregion

        #region Public methods

        /// <summary>
        /// Passing an empty list makes _createMap load the blank map and set _script to empty.
        /// </summary>
        public void Init()
        {
            OCEntities.Clear();
            ucChart.ResetChart();
            _createMap(new List<PatrolDBNaploRekord>());
            mddcbLogTipus.UnselectAll();
            dts.SelectToday();
        }

        public void LoadSettings(SettingsKimutatasPatrolNaplo settings)
        {
            dataGrid.Settings = settings.DGS;
            ucChart.Settings = settings.CS;
        }

        /// <summary>
        /// Returns without saving when the grid is null.
        /// </summary>
        public void SaveSettings()
        {
            if (dataGrid == null)
                return;

            dataGrid.SaveSettings();
            ucChart.SaveSettings();
        }

        /// <summary>
        /// Settings are saved before the collection is cleared and the chart and browser are
        /// disposed.
        /// </summary>
        public virtual void Dispose()
        {
            SaveSettings();
            OCEntities.Clear();
            ucChart.Dispose();
            webBrowser1.Dispose();
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Its signature matches the DataManager query method wrapped in LekerdezesAsync, which
        /// makes BeginInvoke and EndInvoke available for it.
        /// </summary>
        public delegate List<PatrolDBNaploRekord> AsyncLekerdezesDelegate(uint eszkozId, FilterDateTime filter, List<int> listLogTipus);

        /// <summary>
        /// Items are matched by Id and not by reference, because the list entries and _device are
        /// separate objects; with no match the selection stays as it was.
        /// </summary>
        public void SelectEszkoz()
        {
            if (_device == null)
                return;

            MaxDropDownComboBoxEszkoz_DropDownEvent(null);
            foreach (DBDevice d in this.mddcbEszkoz.ItemsSource)
            {
                if (d.Id == _device.Id)
                {
                    this.mddcbEszkoz.SelectedItem = d;
                    break;
                }
            }
        }

        /// <summary>
        /// Loads the device list only on the first call, so later calls keep the existing items and
        /// their sort; sender is not used and callers pass null.
        /// </summary>
        void MaxDropDownComboBoxEszkoz_DropDownEvent(object sender)
        {
            if (mddcbEszkoz.ItemsSource == null)
            {
                mddcbEszkoz.ItemsSource = Babilon.Display.DataSources.Instance.GetAzonosTipusuSajatEszkozok(PatrolDeviceType.ID);
                mddcbEszkoz.Sort("Nev", ListSortDirection.Ascending);
            }
        }

        void UCKimutatasPatrolNaplo_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                Loaded -= UCKimutatasPatrolNaplo_Loaded;
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "UCKimutatasPatrolNaplo_Loaded", string.Format("Hiba az {0} betöltésekor!",_ucName));
            }
        }

        /// <summary>
        /// The list is ensured first, so a selection can exist even if the drop-down was never
        /// opened.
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

                // When no log type is selected, an empty list is passed to the query.
                List<int> listLogTipus = new List<int>();
                foreach (EnumEntity ee in mddcbLogTipus.SelectedItems)
                {
                    listLogTipus.Add(ee.Tipus);
                }

                dts.RefreshDateTimeFilter();
                // Returns as soon as the query has started; failures inside the query surface in
                // LekerdezesCallbackMethod, not in this catch.
                LekerdezesAsync(_device.Id, FDT, listLogTipus);
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "refresh_OnClick", string.Format("Hiba a {0} lekérdezésekor",_ucName));
            }
        }

        private void export_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                Babilon.Display.Utils.Utils.ExportCSV8(this.dataGrid);
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "Export", "Hiba az exportáláskor!");
            }
        }

        /// <summary>
        /// Runs on the UI thread via the callback; BeginUpdate and EndUpdate bracket the point
        /// additions.
        /// </summary>
        private void _updateEntities(List<PatrolDBNaploRekord> entities)
        {
            ucChart.ResetChart();
            ucChart.BeginUpdate();
            foreach (PatrolDBNaploRekord e in entities)
            {
                if(e.LogTipus == LogType.STATUS)    //GPS elemek megjelenítése
                {
                    // The casts to Int32 drop any fraction, so an Akku level of 87.9 is plotted as
                    // 87.
                    _ceAkku.Add(e.DatumIdo, (Int32)e.AkkuSzintSzazalek);
                    _ceGSMTerero.Add(e.DatumIdo, (Int32)e.GSMTerero);
                    _ceTapfeszultseg.Add(e.DatumIdo, (Int32)e.Tapfeszultseg);
                    _ceGPSSebesseg.Add(e.DatumIdo, (Int32)e.GPSSebesseg);
                    _ceTap.Add(e.DatumIdo, (e.IsTap ? 1 : -1));
                }
            }
            ucChart.EndUpdate();

            // The map gets every record, including non-STATUS ones; _createMap filters only by
            // coordinates.
            _createMap(entities);

            // Assigning a new collection, rather than filling the existing one, raises the
            // dependency property change that rebinds the grid.
            OCEntities = new ObservableCollection<PatrolDBNaploRekord>(entities);
        }

        #region Helper methods

        /// <summary>
        /// Builds marker, info window and polyline script from the records and loads it into the
        /// browser.
        /// </summary>
        protected void _createMap(List<PatrolDBNaploRekord> l)
        {
            string scr = "";
            if(l.Count > 0)
            {
                StringBuilder sb = new StringBuilder();
                StringBuilder sb2 = new StringBuilder();
                int cntr = 0;

                List<PatrolDBNaploRekord> lNotZero = new List<PatrolDBNaploRekord>();
                foreach (PatrolDBNaploRekord r in l)
                {
                    // Records with a zero latitude or longitude are left off the map.
                    if (r.GPSSzelesseg == 0 || r.GPSHosszusag == 0)
                        continue;

                    lNotZero.Add(r);
                }

                foreach (PatrolDBNaploRekord r in lNotZero)
                {
                    // Replacing commas with dots turns a decimal comma from culture-dependent
                    // ToString, such as 47,5, into the 47.5 that JavaScript needs.
                    sb.AppendLine(string.Format("new google.maps.LatLng({0}, {1}),", r.GPSSzelesseg.ToString().Replace(",", "."), r.GPSHosszusag.ToString().Replace(",",".")));
                    sb2.AppendLine(string.Format("loc = new google.maps.LatLng('{0}','{1}');bounds.extend(loc);", r.GPSSzelesseg.ToString().Replace(",", "."), r.GPSHosszusag.ToString().Replace(",", ".")));

                    // Only the first and last points get markers and info windows; for three
                    // points, marker0 is plain and marker2 bounces and centres the map. A single
                    // point has cntr 0, so it gets only the plain marker.
                    if (cntr == 0 || cntr == lNotZero.Count - 1)
                    {
                        if (cntr == 0)
                        {
                            sb2.AppendLine(string.Format("var marker{0} = new google.maps.Marker({1}position:  new google.maps.LatLng({2},{3}), map: map{4});", cntr, "{", r.GPSSzelesseg.ToString().Replace(",", "."), r.GPSHosszusag.ToString().Replace(",", "."), "}"));
                        }
                        else
                        {
                            sb2.AppendLine(string.Format("var marker{0} = new google.maps.Marker({1}position:  new google.maps.LatLng({2},{3}), animation: google.maps.Animation.BOUNCE, map: map{4});", cntr, "{", r.GPSSzelesseg.ToString().Replace(",", "."), r.GPSHosszusag.ToString().Replace(",", "."), "}"));
                            sb2.AppendLine(string.Format("map.setCenter(new google.maps.LatLng({0},{1}));", r.GPSSzelesseg.ToString().Replace(",", "."), r.GPSHosszusag.ToString().Replace(",", ".")));
                        }

                        // The info window shows the record time and the coordinates in
                        // parentheses, separated by a semicolon.
                        sb2.AppendLine(string.Format("var infowindow{0} = new google.maps.InfoWindow({1}content: '<div>{2}</div><div>{3}</div>'{4});",
                                                    cntr, "{", r.DatumIdoString, string.Format("({0};{1})", r.GPSSzelesseg.ToString().Replace(",", "."), r.GPSHosszusag.ToString().Replace(",", ".")), "}"));
                        sb2.AppendLine(string.Format("infowindow{0}.open(map,marker{0});", cntr));
                        sb2.AppendLine(string.Format("google.maps.event.addListener(marker{0}, 'click', function() {1}infowindow{0}.open(map,marker{0});{2});", cntr, "{", "}"));
                    }

                    cntr++;
                }

                string sbLoc = sb.ToString();
                string coordinates = "var coordinates = [";
                // Each appended line ends in a comma plus the newline, which is two characters on
                // Windows, so removing three drops the last comma and line break; for an empty
                // list the array stays empty.
                if(sbLoc.Length > 3)
                    coordinates += sbLoc.Remove(sbLoc.Length - 3);
                coordinates += "]; ";
                coordinates += Environment.NewLine;
                coordinates +=  @"var path = new google.maps.Polyline({
                                        path: coordinates,
                                        geodesic: true,
                                        strokeColor: '#FF0000',
                                        strokeOpacity: 1.0,
                                        strokeWeight: 2,
                                        icons: [{
                                            icon: {
                                                path: google.maps.SymbolPath.FORWARD_CLOSED_ARROW,
                                                strokeColor:'#0000aa',
                                                fillColor:'#0000aa',
                                                fillOpacity:1
                                            },
                                            repeat:'200px',
                                            path:[]
                                            }]
                                        });
                                        path.setMap(map);  ";

                sb2.AppendLine(coordinates);
                // Fits the view to every point that was added to bounds in the loop.
                sb2.AppendLine(string.Format("map.fitBounds(bounds);"));
                sb2.AppendLine(string.Format("map.panToBounds(bounds);"));
                // fitBounds can zoom in very far when the points lie close together. This listener
                // runs once, on the next zoom change, then removes itself. It tries to cap the
                // zoom at 14 through the map template's setZoom.
                sb2.AppendLine("var zoomListener = google.maps.event.addListener(map, 'zoom_changed', function () { if (map.getZoom() > 14) setZoom(14); google.maps.event.removeListener(zoomListener); });");

                scr = sb2.ToString();
            }

            // With no records, the placeholder is replaced by an empty string and the bare map
            // template is shown.
            string scripty = Babilon.Display.Properties.Resources.map;
            _script = scr;
            scripty = scripty.Replace("[SCRIPT]",scr);
            webBrowser1.NavigateToString(scripty);
        }

        /// <summary>
        /// Uses the row item of the first selected cell and switches to tab index 2 when the point
        /// was shown.
        /// </summary>
        private void bMap_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (this.dataGrid.SelectedCells.Count > 0)
                {
                    PatrolDBNaploRekord prn = this.dataGrid.SelectedCells[0].Item as PatrolDBNaploRekord;
                    if (_showGPSOnMap(prn))
                        tc.SelectedIndex = 2;
                }
                else
                {
                    MessageBoxWindow.Show("Nincs kijelölve cella!", "Figyelmeztetés", MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }
            catch (Exception ex)
            {
                Program.LogException(ex, "ucGV_ExtraButton1Event", string.Format("Hiba a GPS koordnátja megjelenítésekor!"));
            }
        }

        /// <summary>
        /// Reloads the whole page with the stored route script plus a bouncing marker, an open info
        /// window, a centre on the point and zoom 14.
        /// </summary>
        private bool _showGPSOnMap(PatrolDBNaploRekord item)
        {
            if (!string.IsNullOrEmpty(item.GPSSzelesseg.ToString()) && !string.IsNullOrEmpty(item.GPSHosszusag.ToString()))
            {
                // When the same record is picked again, nothing reloads, but true is still
                // returned so the caller switches tabs.
                if (_lastRekord != item)
                {
                    StringBuilder sb = new StringBuilder();
                    sb.AppendLine(_script);
                    sb.AppendLine(string.Format("var markerAct = new google.maps.Marker({0}position:  new google.maps.LatLng({1},{2}), animation: google.maps.Animation.BOUNCE, map: map{3});", "{", item.GPSSzelesseg.ToString().Replace(",", "."), item.GPSHosszusag.ToString().Replace(",", "."), "}"));
                    sb.AppendLine(string.Format("var infowindowAct = new google.maps.InfoWindow({0}content: '<div>{1}</div><div>{2}</div>'{3});",
                                                "{", item.DatumIdoString, string.Format("({0};{1})", item.GPSSzelesseg.ToString().Replace(",", "."), item.GPSHosszusag.ToString().Replace(",", ".")), "}"));
                    sb.AppendLine(string.Format("infowindowAct.open(map,markerAct);"));
                    sb.AppendLine(string.Format("google.maps.event.addListener(markerAct, 'click', function() {0}infowindowAct.open(map,markerAct);{1});", "{", "}"));
                    
                    // The coordinates go into parseFloat as bare numeric literals, after the same
                    // comma-to-dot replacement.
                    sb.AppendLine(string.Format("map.setCenter(new google.maps.LatLng(parseFloat({0}), parseFloat({1})));", item.GPSSzelesseg.ToString().Replace(",", "."), item.GPSHosszusag.ToString().Replace(",", ".")));
                    sb.AppendLine(string.Format("map.setZoom(14);"));
                    string scripty = Babilon.Display.Properties.Resources.map;
                    scripty = scripty.Replace("[SCRIPT]", sb.ToString());
                    webBrowser1.NavigateToString(scripty);

                    _lastRekord = item;
                }
                return true;
            }
            else
            {
                MessageBoxWindow.Show("A kijelölt cella sorában nem található GPS koordináta!", "Figyelmeztetés", MessageBoxButton.OK, MessageBoxImage.Warning);
                return false;
            }
        }

        /// <summary>
        /// On any tab change, the icon of every tab item is updated, not only the selected and
        /// deselected ones.
        /// </summary>
        private void tc_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            TabControl tc_ = sender as TabControl;
            if (tc_ == null)
                return;
            
            foreach (var item in tc_.Items)
            {
                _changeTabItemIcon(item as TabItem);
            }
        }

        void _changeTabItemIcon(TabItem ti)
        {
            // Expects each tab item to be a MyImageTabItem.
            var item = ti as MyImageTabItem;
            item.ChangeImage();
        }

        #endregion

        #region Async methods
        /// <summary>
        /// The delegate itself is passed as the async state, so the callback can get it back and
        /// call EndInvoke.
        /// </summary>
        private void LekerdezesAsync(uint eszkozId, FilterDateTime filter, List<int> listLogTipus)
        {
            AsyncLekerdezesDelegate worker = new AsyncLekerdezesDelegate(Babilon.Display.DataSources.Instance.DataManager.EszkozKimutatasPatrolFejlesztoiNaplo);
            AsyncCallback completedCallback = LekerdezesCallbackMethod;

            worker.BeginInvoke(eszkozId, filter, listLogTipus, completedCallback, worker);
            // Shown after the query has started; LekerdezesCallbackMethod closes it in its finally
            // block.
            Program.ShowProgressBar(string.Format("{0} lekérdezése...",_ucName), 0, true, "Kérem várjon");
        }

        SynchronizationContext _context = null;
        /// <summary>
        /// Runs on a worker thread when the query ends; Send blocks it until the UI thread has run
        /// the delegate.
        /// </summary>
        private void LekerdezesCallbackMethod(IAsyncResult ar)
        {
            SendOrPostCallback do_ = delegate(object o)
            {
                try
                {
                    IAsyncResult ar_ = (IAsyncResult)o;
                    AsyncLekerdezesDelegate del = (AsyncLekerdezesDelegate)ar_.AsyncState;
                    // EndInvoke returns the list or rethrows an exception from the query, which
                    // the catch below then logs and shows; the local name hides the OCEntities
                    // property.
                    List<PatrolDBNaploRekord> OCEntities = del.EndInvoke(ar_);
                    _updateEntities(OCEntities);
                }
                catch (Exception ex)
                {
                    Program.LogExceptionAndMessageBox(ex, "LekerdezesCallbackMethod", string.Format("Hiba az {0} lekérdezésekor!",_ucName));
                }
                finally
                {
                    // Closes the progress bar whether the update succeeded or failed.
                    Program.CloseProgressBar();
                }
            };
            _context.Send(do_, ar);
        }
        #endregion
        #endregion
    }
}
