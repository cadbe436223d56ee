/*
 * Shows a device log report as a WPF user control: the user picks a device, log types and a date
 * range, and refresh runs the log query on a background thread through a delegate's BeginInvoke.
 * The result is marshalled back to the UI thread through the synchronization context captured in
 * the constructor. _updateEntities then feeds one result list into three views: the chart series,
 * the data grid bound to OCEntities, and a map page built by putting generated Google Maps
 * JavaScript into an HTML resource at its [SCRIPT] placeholder. The generated script is kept in
 * _script so that selecting a grid row can redraw the same track with one extra highlighted
 * marker. Grid and chart settings come in through LoadSettings and are saved by SaveSettings,
 * which Dispose calls before releasing the chart and the browser.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using Babilon.Display;
using Babilon.Display.Properties;
using Babilon.Display.Utils;
using TalsaTix.Classes;
using TalsaTix.DatabaseManager;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.Devices;
using TalsaTix.WPF.Controls;
using TalsaTix.WPF.Windows;

namespace TalsaTix.Devices.Kullancs3
{
    /// <summary>
    /// Interaction logic for UCKimutatasKullancs3Naplo.xaml
    /// </summary>
    public partial class UCKimutatasKullancs3Naplo : UserControl, IDisposable
    {
        /// <summary>
        /// Context of the thread that ran the constructor. LekerdezesCallbackMethod posts result
        /// handling through it, so the control must be created on the WPF UI thread; otherwise
        /// Current is null and the callback's Send cannot run.
        /// </summary>
        SynchronizationContext _context;

        /// <summary>
        /// View name put into the progress text and error messages; set in the parameterless
        /// constructor.
        /// </summary>
        protected string _ucName = "";

        /// <summary>
        /// Item source of the grid. _updateEntities assigns a new collection instead of filling the
        /// current one, so bindings see a property change; Init and Dispose clear whichever
        /// collection is current.
        /// </summary>
        public static readonly DependencyProperty OCEntitiesProperty =
DependencyProperty.Register("OCEntities", typeof(ObservableCollection<Kullancs3DBNaploRekord>),
typeof(UCKimutatasKullancs3Naplo), new PropertyMetadata(new ObservableCollection<Kullancs3DBNaploRekord>()));

        public ObservableCollection<Kullancs3DBNaploRekord> OCEntities
        {
            get { return (ObservableCollection<Kullancs3DBNaploRekord>)GetValue(OCEntitiesProperty); }
            set { SetValue(OCEntitiesProperty, value); }
        }

        protected DeviceInformation _deviceInformation;
        protected DBDevice _device;

        /// <summary>
        /// Date range from the date selector; refresh_OnClick reads it only after
        /// dts.RefreshDateTimeFilter, so the query gets the range currently entered.
        /// </summary>
        private FilterDateTime FDT
        {
            get { return dts.FilterDateTime; }
        }

        /// <summary>
        /// One chart series per plotted quantity. Each is created and added to ucChart once, in the
        /// constructor; _updateEntities refills them after ucChart.ResetChart on every query.
        /// </summary>
        private ChartElement _ceAkku;
        private ChartElement _ceGSMTerero;
        private ChartElement _ceTapfeszultseg;
        private ChartElement _ceGPSSebesseg;
        private ChartElement _ceTap;
        private ChartElement _ceMozgas;
        private ChartElement _ceAT30;
        private ChartElement _ceW1;
        private ChartElement _ceSzintjel1;
        private ChartElement _ceAnalogFeny;
        private ChartElement _ceAnalog1, _ceAnalog2;
        private ChartElement _ceFrekvencia1, _ceFrekvencia2;

        /// <summary>
        /// Record last highlighted by _showGPSOnMap, compared by reference so that picking the same
        /// row again does not reload the map page.
        /// </summary>
        private Kullancs3DBNaploRekord _lastRekord = null;

        /// <summary>
        /// Builds the filter lists and the chart series but queries nothing. The log type list is
        /// loaded here and sorted by Nev; the device list is filled later, lazily, by
        /// MaxDropDownComboBoxEszkoz_DropDownEvent.
        /// </summary>
        public UCKimutatasKullancs3Naplo()
        {
            InitializeComponent();

            _ucName = "eszköz napló";
            _context = SynchronizationContext.Current;
            Loaded += UCKimutatasKullancs3Naplo_Loaded;

            mddcbLogTipus.ItemsSource = LogType.GetEszkozOsszesLogTipusEnum(25);
            mddcbLogTipus.Sort("Nev", ListSortDirection.Ascending);

            _ceAkku = new ChartElement(ChartViewType.Vonal, "Akku szint [%]", System.Windows.Media.Brushes.Black);
            // The percent series get a fixed 0–100 Y range; the other series keep the chart's own
            // range.
            _ceAkku.ChartView.MinYValue = 0;
            _ceAkku.ChartView.MaxYValue = 100;
            ucChart.AddChartElement(_ceAkku);
            _ceGSMTerero = new ChartElement(ChartViewType.Vonal, "GSM Térerő [%]", System.Windows.Media.Brushes.Blue);
            _ceGSMTerero.ChartView.MinYValue = 0;
            _ceGSMTerero.ChartView.MaxYValue = 100;
            ucChart.AddChartElement(_ceGSMTerero);
            _ceTapfeszultseg = new ChartElement(ChartViewType.Vonal, "Tápfeszültség [mV]", System.Windows.Media.Brushes.Red);
            ucChart.AddChartElement(_ceTapfeszultseg);
            _ceGPSSebesseg = new ChartElement(ChartViewType.Vonal, "GPS sebesség [km/h]", System.Windows.Media.Brushes.DarkGreen);
            ucChart.AddChartElement(_ceGPSSebesseg);

            // Fed with 1 when IsTap is true and -1 otherwise, so it plots as an on/off step line.
            _ceTap = new ChartElement(ChartViewType.Vonal, "Táp", System.Windows.Media.Brushes.Violet);
            ucChart.AddChartElement(_ceTap);

            _ceMozgas = new ChartElement(ChartViewType.Vonal, "Mozgás intenzitás", System.Windows.Media.Brushes.Black);
            ucChart.AddChartElement(_ceMozgas);
            _ceW1 = new ChartElement(ChartViewType.Vonal, "W1 hőmérséklet [°C]", System.Windows.Media.Brushes.Blue);
            ucChart.AddChartElement(_ceW1);
            _ceAT30 = new ChartElement(ChartViewType.Vonal, "AT30 Hőmérséklet [°C]", System.Windows.Media.Brushes.Red);
            ucChart.AddChartElement(_ceAT30);
            _ceSzintjel1 = new ChartElement(ChartViewType.Vonal, "Szintjel 1", System.Windows.Media.Brushes.DarkGreen);
            ucChart.AddChartElement(_ceSzintjel1);
            _ceAnalog1 = new ChartElement(ChartViewType.Vonal, "Analóg 1", System.Windows.Media.Brushes.Violet);
            ucChart.AddChartElement(_ceAnalog1);
            _ceAnalog2 = new ChartElement(ChartViewType.Vonal, "Analóg 2", System.Windows.Media.Brushes.SteelBlue);
            ucChart.AddChartElement(_ceAnalog2);
            _ceAnalogFeny = new ChartElement(ChartViewType.Vonal, "Analóg fény", System.Windows.Media.Brushes.YellowGreen);
            ucChart.AddChartElement(_ceAnalogFeny);
            _ceFrekvencia1 = new ChartElement(ChartViewType.Vonal, "Frekvencia 1", System.Windows.Media.Brushes.Brown);
            ucChart.AddChartElement(_ceFrekvencia1);
            _ceFrekvencia2 = new ChartElement(ChartViewType.Vonal, "Frekvencia 2", System.Windows.Media.Brushes.DarkMagenta);
            ucChart.AddChartElement(_ceFrekvencia2);
        }

        /// <summary>
        /// Presets a device: the parameterless constructor runs first so the combo boxes and chart
        /// exist, then SelectEszkoz selects the device; nothing is queried until refresh is
        /// clicked.
        /// </summary>
        public UCKimutatasKullancs3Naplo(DeviceInformation di)
            : this()
        {
            _deviceInformation = di;
            _device = di.DBDevice;

            SelectEszkoz();
        }

        /// <summary>
        /// Returns the view to an empty state: no rows, no chart points, a map page with an empty
        /// script (which also empties _script), no log type filter and today's date range.
        /// </summary>
        public void Init()
        {
            OCEntities.Clear();
            ucChart.ResetChart();
            _createMap(new List<Kullancs3DBNaploRekord>());
            mddcbLogTipus.UnselectAll();
            dts.SelectToday();
        }

        public void LoadSettings(SettingsKimutatasKullancs3Naplo settings)
        {
            dataGrid.Settings = settings.DGS;
            ucChart.Settings = settings.CS;
        }

        public void SaveSettings()
        {
            // Returns without saving when the grid field is null, as it is before
            // InitializeComponent has assigned the named elements.
            if (dataGrid == null) return;

            dataGrid.SaveSettings();
            ucChart.SaveSettings();
        }

        public virtual void Dispose()
        {
            // Settings are saved first, while grid and chart are still alive; after this the chart
            // and browser are disposed, so the control is not meant to be used again.
            SaveSettings();
            OCEntities.Clear();
            ucChart.Dispose();
            webBrowser1.Dispose();
        }

        public void SelectEszkoz()
        {
            if (_device == null) return;
            // The device list may not be loaded yet, so it is filled before it is searched.
            MaxDropDownComboBoxEszkoz_DropDownEvent(null);
            foreach (DBDevice d in mddcbEszkoz.ItemsSource)
            {
                // Matches by Id, so the selection works even when the list holds a different
                // DBDevice instance for the same device; if no Id matches, the selection is left
                // as it was.
                if (d.Id == _device.Id)
                {
                    mddcbEszkoz.SelectedItem = d;
                    break;
                }
            }
        }

        /// <summary>
        /// Fills the device list on the first call only; later calls, from the drop-down or from
        /// code, keep the existing list and its sort.
        /// </summary>
        private void MaxDropDownComboBoxEszkoz_DropDownEvent(object sender)
        {
            if (mddcbEszkoz.ItemsSource == null)
            {
                mddcbEszkoz.ItemsSource = DataSources.Instance.GetAzonosTipusuSajatEszkozok(Kullancs3DeviceType.ID);
                mddcbEszkoz.Sort("Nev", ListSortDirection.Ascending);
            }
        }

        private void UCKimutatasKullancs3Naplo_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // The handler does nothing but detach itself, so it runs once per control; the
                // catch reports any failure there.
                Loaded -= UCKimutatasKullancs3Naplo_Loaded;
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "UCKimutatasKullancs3Naplo_Loaded", string.Format("Hiba az {0} betöltésekor!", _ucName));
            }
        }

        private void refresh_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // Fills the device list in case the drop-down was never opened, so SelectedItem
                // can be read below.
                MaxDropDownComboBoxEszkoz_DropDownEvent(null);
                _device = mddcbEszkoz.SelectedItem as DBDevice;

                if (_device == null)
                {
                    Program.ShowWarningMessageBox("Kérem válasszon eszközt!", "Figyelmeztetés");
                    return;
                }
                // Device information is looked up by the selected device's Id; its last status
                // packet decides which template lists go to the query.
                _deviceInformation = DataSources.Instance.ListAllDeviceInformation[_device.Id];

                // Ids of the checked log types; the list is empty when none is checked.
                List<int> listLogTipus = new List<int>();
                foreach (EnumEntity item in mddcbLogTipus.SelectedItems)
                {
                    listLogTipus.Add(item.Tipus);
                }

                dts.RefreshDateTimeFilter();
                // The template is picked by the Template value of the status packet cast to the
                // Kullancs3 packet type; any other packet type throws, and the catch below reports
                // it. Both template lists are copied with new List, so the background query works
                // on its own lists. The call returns at once; results arrive in
                // LekerdezesCallbackMethod.
                LekerdezesAsync(_device.Id,
                                FDT,
                                listLogTipus,
                                new List<DBEszkozNaploAdat>(Kullancs3Template.DictKullancs3Template[((Kullancs3DisplayStatusBasePacket)_deviceInformation.AllapotPacket.StatusBasePacket).Template].ListEszkozNaploAdatSpec),
                                new List<DBEszkozNaploAdat>(Kullancs3Template.DictKullancs3Template[((Kullancs3DisplayStatusBasePacket)_deviceInformation.AllapotPacket.StatusBasePacket).Template].ListEszkozNaploAdatMeres));
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "refresh_OnClick", string.Format("Hiba a {0} lekérdezésekor", _ucName));
            }
        }

        private void export_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // Writes the grid's contents out with ExportCSV8.
                Babilon.Display.Utils.Utils.ExportCSV8(dataGrid);
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "Export", "Hiba az exportáláskor!");
            }
        }

        /// <summary>
        /// Rebuilds chart, map and grid from one query result, in that order.
        /// </summary>
        private void _updateEntities(List<Kullancs3DBNaploRekord> entities)
        {
            ucChart.ResetChart();

            // BeginUpdate and EndUpdate bracket the bulk adds of all points.
            ucChart.BeginUpdate();
            foreach (Kullancs3DBNaploRekord item in entities)
            {
                // A STATUS record feeds the five device state series; records of other log types
                // only show up in the grid and on the map.
                if (item.LogTipus == LogType.STATUS)
                {
                    _ceAkku.Add(item.DatumIdo, item.AkkuSzintSzazalek);
                    _ceGSMTerero.Add(item.DatumIdo, item.GSMTerero);
                    _ceTapfeszultseg.Add(item.DatumIdo, item.Tapfeszultseg);
                    _ceGPSSebesseg.Add(item.DatumIdo, item.GPSSebesseg);
                    _ceTap.Add(item.DatumIdo, item.IsTap ? 1 : -1);
                }
                // A MERES_128 record feeds all nine measurement series.
                if (item.LogTipus == LogType.MERES_128)
                {
                    _ceMozgas.Add(item.DatumIdo, item.Meres.MozgasIntenzitas);
                    _ceW1.Add(item.DatumIdo, item.Meres.W1Homerseklet);
                    _ceAT30.Add(item.DatumIdo, item.Meres.AT30Homerseklet);
                    _ceSzintjel1.Add(item.DatumIdo, item.Meres.Szintjel1Konvertalt);
                    _ceAnalog1.Add(item.DatumIdo, item.Meres.Analog1);
                    _ceAnalog2.Add(item.DatumIdo, item.Meres.Analog2);
                    _ceAnalogFeny.Add(item.DatumIdo, item.Meres.AnalogFeny);
                    _ceFrekvencia1.Add(item.DatumIdo, item.Meres.Frekvencia1);
                    _ceFrekvencia2.Add(item.DatumIdo, item.Meres.Frekvencia2);
                }
                // A MERES_129 record feeds only W1 and Szintjel1, so the other measurement series
                // have no point at its time.
                if (item.LogTipus == LogType.MERES_129)
                {
                    _ceW1.Add(item.DatumIdo, item.Meres.W1Homerseklet);
                    _ceSzintjel1.Add(item.DatumIdo, item.Meres.Szintjel1Konvertalt);
                }
            }
            ucChart.EndUpdate();
            // The map gets every record; _createMap itself drops those without coordinates.
            _createMap(entities);

            // A new collection is assigned last, after chart and map are rebuilt.
            OCEntities = new ObservableCollection<Kullancs3DBNaploRekord>(entities);
        }

        /// <summary>
        /// Script produced by the last _createMap call; _showGPSOnMap puts it in front of its own
        /// lines so the highlighted point is drawn over the whole track.
        /// </summary>
        private string _script;
        private void bMap_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Only the row of the first selected cell is used, whichever column it is in.
                if (dataGrid.SelectedCells.Count > 0)
                {
                    Kullancs3DBNaploRekord item = dataGrid.SelectedCells[0].Item as Kullancs3DBNaploRekord;
                    // Switches to the tab at index 2 only when a point was shown.
                    if (_showGPSOnMap(item)) tc.SelectedIndex = 2;
                }
                else
                {
                    MessageBoxWindow.Show("Nincs kijelölve cella!", "Figyelmeztetés", MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }
            catch (Exception ex)
            {
                // Failures here are only logged, with no message box, unlike the other handlers.
                Program.LogException(ex, "ucGV_ExtraButton1Event", string.Format("Hiba a GPS koordnátja megjelenítésekor!"));
            }
        }

        /// <summary>
        /// Turns the records into JavaScript for the map page: a polyline through every point with
        /// coordinates, bounds fitted to them, and a marker with an open info window at the first
        /// and last point. The result replaces [SCRIPT] in the map resource, is loaded into the
        /// browser and is also kept in _script.
        /// </summary>
        protected void _createMap(List<Kullancs3DBNaploRekord> l)
        {
            string s = "";
            if (l.Count > 0)
            {
                StringBuilder sb1 = new StringBuilder();
                StringBuilder sb2 = new StringBuilder();

                int i = 0;
                List<Kullancs3DBNaploRekord> nl = new List<Kullancs3DBNaploRekord>();
                foreach (Kullancs3DBNaploRekord item in l)
                {
                    // Records whose latitude or longitude is exactly 0 are left out of both the
                    // track and the markers.
                    if (item.GPSSzelesseg != 0 && item.GPSHosszusag != 0)
                    {
                        nl.Add(item);
                    }
                }

                foreach (Kullancs3DBNaploRekord item in nl)
                {
                    // Replace turns a decimal comma from culture formatting into the period
                    // JavaScript needs, so 47,5 becomes 47.5. Each array entry ends with a comma
                    // and a newline; the last one is trimmed below.
                    sb1.AppendLine(string.Format("new google.maps.LatLng({0}, {1}),", item.GPSSzelesseg.ToString().Replace(",", "."), item.GPSHosszusag.ToString().Replace(",", ".")));

                    sb2.AppendLine(string.Format("loc = new google.maps.LatLng('{0}','{1}');bounds.extend(loc);", item.GPSSzelesseg.ToString().Replace(",", "."), item.GPSHosszusag.ToString().Replace(",", ".")));
                    // Only the first and last point get a marker. The first gets a still marker;
                    // the last gets a bouncing marker and the map is centred on it. With a single
                    // point, i == 0 == Count - 1, so only the still marker is made.
                    if (i == 0 || i == nl.Count - 1)
                    {
                        if (i == 0)
                        {
                            sb2.AppendLine(string.Format("var marker{0} = new google.maps.Marker({1}position:  new google.maps.LatLng({2},{3}), map: map{4});", i, '{', item.GPSSzelesseg.ToString().Replace(",", "."), item.GPSHosszusag.ToString().Replace(",", "."), '}'));
                        }
                        else
                        {
                            sb2.AppendLine(string.Format("var marker{0} = new google.maps.Marker({1}position:  new google.maps.LatLng({2},{3}), animation: google.maps.Animation.BOUNCE, map: map{4});", i, '{', item.GPSSzelesseg.ToString().Replace(",", "."), item.GPSHosszusag.ToString().Replace(",", "."), '}'));
                            sb2.AppendLine(string.Format("map.setCenter(new google.maps.LatLng({0},{1}));", item.GPSSzelesseg.ToString().Replace(",", "."), item.GPSHosszusag.ToString().Replace(",", ".")));
                        }
                        // The info window shows the record's date text and its coordinates in
                        // parentheses.
                        sb2.AppendLine(string.Format("var infowindow{0} = new google.maps.InfoWindow({1}content: '<div>{2}</div><div>{3}</div>'{4});", i, '{', item.DatumIdoString, string.Format("({0};{1})", item.GPSSzelesseg.ToString().Replace(",", "."), item.GPSHosszusag.ToString().Replace(",", ".")), '}'));
                        sb2.AppendLine(string.Format("infowindow{0}.open(map,marker{0});", i));
                        sb2.AppendLine(string.Format("google.maps.event.addListener(marker{0}, 'click', function() {1}infowindow{0}.open(map,marker{0});{2});", i, '{', '}'));
                    }
                    i++;
                }

                string s1 = sb1.ToString();
                string s2 = "var coordinates = [";
                // Remove(Length - 3) drops the last entry's comma and its two-character newline,
                // so "new google.maps.LatLng(47.5, 19.1),\r\n" ends at "19.1)". When no record has
                // coordinates, s1 is empty and the array stays "[]".
                if (s1.Length > 3)
                    s2 += s1.Remove(s1.Length - 3);
                s2 += "]; ";
                // The polyline joins the points in record order and repeats an arrow symbol along
                // it.
                s2 += Environment.NewLine +
                           @"var path = new google.maps.Polyline({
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
                sb2.AppendLine(s2);

                // After the bounds are fitted, the listener acts on the next zoom change once and
                // then removes itself.
                sb2.AppendLine(string.Format("map.fitBounds(bounds);"));
                sb2.AppendLine(string.Format("map.panToBounds(bounds);"));
                sb2.AppendLine("var zoomListener = google.maps.event.addListener(map, 'zoom_changed', function () { if (map.getZoom() > 14) setZoom(14); google.maps.event.removeListener(zoomListener); });");
                s = sb2.ToString();
            }
            // With an empty list s stays "", so the page loads with an empty script and _script is
            // emptied too.
            string x = Babilon.Display.Properties.Resources.map;
            _script = s;
            x = x.Replace("[SCRIPT]", s);
            webBrowser1.NavigateToString(x);
        }

        /// <summary>
        /// Reloads the map page with the stored track script plus a bouncing "Act" marker for the
        /// chosen record, its open info window, centring on it and zoom 14. It returns true when
        /// the coordinate check passes and false after showing a warning.
        /// </summary>
        private bool _showGPSOnMap(Kullancs3DBNaploRekord item)
        {
            if (!string.IsNullOrEmpty(item.GPSSzelesseg.ToString()) && !string.IsNullOrEmpty(item.GPSHosszusag.ToString()))
            {
                // Picking the same record again skips the reload but still returns true, so the
                // caller still switches tabs.
                if (_lastRekord != item)
                {
                    StringBuilder sb2 = new StringBuilder();
                    sb2.AppendLine(_script);
                    sb2.AppendLine(string.Format("var markerAct = new google.maps.Marker({0}position:  new google.maps.LatLng({1},{2}), animation: google.maps.Animation.BOUNCE, map: map{3});", '{', item.GPSSzelesseg.ToString().Replace(",", "."), item.GPSHosszusag.ToString().Replace(",", "."), '}'));
                    sb2.AppendLine(string.Format("var infowindowAct = new google.maps.InfoWindow({0}content: '<div>{1}</div><div>{2}</div>'{3});", '{', item.DatumIdoString, string.Format("({0};{1})", item.GPSSzelesseg.ToString().Replace(",", "."), item.GPSHosszusag.ToString().Replace(",", ".")), '}'));
                    sb2.AppendLine(string.Format("infowindowAct.open(map,markerAct);"));
                    sb2.AppendLine(string.Format("google.maps.event.addListener(markerAct, 'click', function() {0}infowindowAct.open(map,markerAct);{1});", '{', '}'));
                    sb2.AppendLine(string.Format("map.setCenter(new google.maps.LatLng(parseFloat({0}), parseFloat({1})));", item.GPSSzelesseg.ToString().Replace(",", "."), item.GPSHosszusag.ToString().Replace(",", ".")));
                    sb2.AppendLine(string.Format("map.setZoom(14);"));

                    string x = Babilon.Display.Properties.Resources.map;
                    x = x.Replace("[SCRIPT]", sb2.ToString());
                    webBrowser1.NavigateToString(x);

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


        #region tabClick
        /// <summary>
        /// On every selection change, each tab item updates its own image, so the icons follow the
        /// selected tab.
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
            ((MyImageTabItem)(ti as MyImageTabItem)).ChangeImage();
        }
        #endregion tabClick

        #region async
        /// <summary>
        /// Signature matches EszkozKimutatasKullancs3FejlesztoiNaplo, so the query can be run
        /// through this delegate's BeginInvoke.
        /// </summary>
        public delegate List<Kullancs3DBNaploRekord> AsyncLekerdezesDelegate(uint eszkozId,
            FilterDateTime filter,
            List<int> listLogTipus,
            List<DBEszkozNaploAdat> listNaploAdatSpec,
            List<DBEszkozNaploAdat> listNaploAdatMeres);

        private void LekerdezesAsync(uint eszkozId,
            FilterDateTime filter,
            List<int> listLogTipus,
            List<DBEszkozNaploAdat> listNaploAdatSpec,
            List<DBEszkozNaploAdat> listNaploAdatMeres)
        {
            AsyncLekerdezesDelegate a = new AsyncLekerdezesDelegate(DataSources.Instance.DataManager.EszkozKimutatasKullancs3FejlesztoiNaplo);
            // Runs the query on a pool thread; the delegate itself is passed as the state so the
            // callback can get it back and call EndInvoke on it.
            a.BeginInvoke(eszkozId, filter, listLogTipus, listNaploAdatSpec, listNaploAdatMeres, LekerdezesCallbackMethod, a);
            // Shown after the query has started; the callback's finally closes it whether the
            // query succeeds or fails.
            Program.ShowProgressBar(string.Format("{0} lekérdezése...", _ucName), 0, true, "Kérem várjon");
        }

        /// <summary>
        /// Runs on the pool thread when the query ends; all handling of the result happens inside
        /// cb, on the UI thread.
        /// </summary>
        private void LekerdezesCallbackMethod(IAsyncResult ar)
        {
            SendOrPostCallback cb = new SendOrPostCallback(
delegate(object o)
{
    try
    {
        IAsyncResult asyncResult = (IAsyncResult)o;
        AsyncLekerdezesDelegate caller = (AsyncLekerdezesDelegate)asyncResult.AsyncState;
        // EndInvoke returns the query's list, or throws the exception the query threw, which the
        // catch below reports.
        List<Kullancs3DBNaploRekord> entities = caller.EndInvoke(asyncResult);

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
});
            // Send blocks the pool thread until cb has finished on the UI thread, so chart, map
            // and grid are only touched there.
            _context.Send(cb, ar);
        }
        #endregion async
    }
}
