/*
 * Shows the Kullancs device log table together with a chart, a map tab and a time-interval filter.
 * CreateSql pages log rows in date order and selects one extra column for each data item of the
 * selected device. CreateEntitiesFromDataTable turns the rows into records, thins them per device
 * by the interval filter, and draws the route on the map when exactly one device is selected.
 * _createMap writes the route as map script into the map HTML resource and keeps that script in
 * _script. The extra toolbar button later appends a marker for the selected row to the same
 * script, so the marker is drawn over the last route.
 */
namespace TalsaTix.Devices.Kullancs
{
    #region ------------ USING DIRECTIVES  ------------

    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;
    using System.Text;
    using System.Windows;
    using System.Windows.Media.Imaging;

    using Babilon.Display;
    using Babilon.Display.Kimutatas;
    using Babilon.Display.Properties;

    using TalsaTix.DatabaseManager.Entities;
    using TalsaTix.Interfaces;
    using TalsaTix.WPF.Windows;

    #endregion

    public class UCKullancsKimutatasEszkozNaplo : UCKimutatasEszkozNaplo
    {
        #region Fields

        /// <summary>
        /// The record that _showGPSOnMap last placed on the map; choosing it again does not reload
        /// the page.
        /// </summary>
        private KullancsDBNaploRekord _lastRekord;

        /// <summary>
        /// Route script last built by _createMap, or empty when no route was drawn. _showGPSOnMap
        /// puts it first, so the route stays visible under the marker.
        /// </summary>
        private string _script;

        /// <summary>
        /// Positions in a record's ListAdat: the GPS validity value is at 10, latitude at 11 and
        /// longitude at 12. _createMap skips records with 12 or fewer items, because index 12 would
        /// not exist.
        /// </summary>
        private const int GPS_VALOS_INDEX = 10;

        private const int GPS_SZELESSEG_INDEX = 11;

        private const int GPS_HOSSZUSAG_INDEX = 12;

        #endregion

        #region Constructors and Destructors

        public UCKullancsKimutatasEszkozNaplo()
        {
            // CreateSql puts this table name in the FROM clause.
            this._tableName = "naplo_rekord_kullancs";
            ucGV.IsTabItemTablazatVisible = true;
            ucGV.IsTabItemChartVisible = true;
            ucGV.IsTabItemMapVisible = true;
            ucGV.IsTimeIntervalFilterSelectorVisible = true;
            ucGV.IsExtraButton2Visible = true;
            // The button image is a pack resource in the assembly named by Program.ProgramName.
            ucGV.ExtraButton2Source = new BitmapImage(new Uri(string.Format("/{0};component/Images/UCKezeles/MarkerActual.png", Program.ProgramName), UriKind.Relative));
            ucGV.ExtraButton2ToolTip =
                string.Format("A kijelölt cella sorában található GPS koordináta megjelenítése térképen");
            ucGV.ExtraButton2Event += ucGV_ExtraButton2Event;
            this.IsDataPager = false;
            this.IsShowProgressBarValue = false;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Shows the GPS position from the row of the first selected cell and, if it could be
        /// shown, switches the tab control to index 2. A row that is not a KullancsDBNaploRekord
        /// gives null, and the exception this causes in _showGPSOnMap is caught and logged here
        /// like any other failure.
        /// </summary>
        void ucGV_ExtraButton2Event(object sender)
        {
            try
            {
                if (ucGV.dataGrid.SelectedCells.Count>0)
                {
                    var lItem = ucGV.dataGrid.SelectedCells[0].Item as KullancsDBNaploRekord;
                    if (_showGPSOnMap(lItem)) 
                            ucGV.tc.SelectedIndex = 2;
                }
                else
                {
                    MessageBoxWindow.Show("Nincs kijelölve cella!", "Figyelmeztetés", MessageBoxButton.OK,
                        MessageBoxImage.Exclamation);
                }
            }
            catch (Exception ex)
            {
                Program.LogException(ex, "ucGV_ExtraButton1Event",
                    string.Format("Hiba a GPS koordnátja megjelenítésekor!"));
            }
        }

        /// <summary>
        /// Returns true when the record has non-empty latitude and longitude strings; otherwise it
        /// warns the user and returns false. Decimal commas become dots because the values are
        /// written as JavaScript number literals. The new marker bounces, its info window shows the
        /// date and the coordinates, and the map is centred on it. All of this is appended to
        /// _script, so the route from the last query is drawn again underneath.
        /// </summary>
        private bool _showGPSOnMap(KullancsDBNaploRekord item)
        {
            if (!string.IsNullOrEmpty(item.ListAdat[GPS_SZELESSEG_INDEX].ErtekString)
                && !string.IsNullOrEmpty(item.ListAdat[GPS_HOSSZUSAG_INDEX].ErtekString))
            {
                // The reload is skipped for the same record, but true is still returned, so the
                // caller still switches to the map tab.
                if (_lastRekord != item)
                {
                    var sb = new StringBuilder();
                    sb.AppendLine(_script);
                    sb.AppendLine(string.Format("var markerAct = new google.maps.Marker({0}position:  new google.maps.LatLng({1},{2}), animation: google.maps.Animation.BOUNCE, map: map{3});", '{', item.ListAdat[GPS_SZELESSEG_INDEX].ErtekString.Replace(",", "."), item.ListAdat[GPS_HOSSZUSAG_INDEX].ErtekString.Replace(",", "."), '}'));
                    sb.AppendLine(string.Format("var infowindowAct = new google.maps.InfoWindow({0}content: '<div>{1}</div><div>{2}</div>'{3});", '{', item.DatumIdoString, string.Format("({0};{1})", item.ListAdat[GPS_SZELESSEG_INDEX].ErtekString.Replace(",", "."), item.ListAdat[GPS_HOSSZUSAG_INDEX].ErtekString.Replace(",", ".")), '}')); 
                    sb.AppendLine(string.Format("infowindowAct.open(map,markerAct);"));
                    sb.AppendLine(string.Format("google.maps.event.addListener(markerAct, 'click', function() {0}infowindowAct.open(map,markerAct);{1});", '{', '}'));
                    sb.AppendLine(string.Format("map.setCenter(new google.maps.LatLng(parseFloat({0}), parseFloat({1})));", item.ListAdat[GPS_SZELESSEG_INDEX].ErtekString.Replace(",", "."), item.ListAdat[GPS_HOSSZUSAG_INDEX].ErtekString.Replace(",", ".")));
                    // The map HTML resource holds a [SCRIPT] placeholder that receives the
                    // generated code.
                    var html = Babilon.Display.Properties.Resources.map;
                    html = html.Replace("[SCRIPT]", sb.ToString());
                    WebBrowser.NavigateToString(html);
                    _lastRekord = item;
                }
                return true;
            }
            else
            {
                MessageBoxWindow.Show("A kijelölt cella sorában nem található GPS koordináta!", "Figyelmeztetés", MessageBoxButton.OK,
                    MessageBoxImage.Exclamation);
            }
            return false;
        }

        public override void _init(SettingsWindowBase settings)
        {
            // Column headers come from the default Kullancs data list. The base class then sets up
            // the grid, and the saved view is applied last.
            Dictionary<string, ColumnHeaderItem> dgcolumnheader = KullancsDBNaploRekord.ListColumnHeaderItem(KullancsLogType.GetDefaultDataList());

            ColumnHeaderItem c=dgcolumnheader["Eszköz"];
            base._init(dgcolumnheader, settings);
            _refreshFromView(settings.SettingsWindowView.View);
        }

        /// <summary>
        /// Builds one record per row, thins the rows by the time-interval filter, then enforces the
        /// count limit. With a nonzero interval each device keeps its own last accepted time,
        /// starting at DateTime.MinValue so that its first row is always kept. A later row is kept
        /// only if it is strictly later than that time plus the interval. Example with 5 minutes:
        /// after 10:00 is kept, 10:04 and 10:05 are dropped, and 10:06 is kept and becomes the new
        /// reference. This relies on rows arriving in date order, which CreateSql provides.
        /// </summary>
        protected override List<ICSV> CreateEntitiesFromDataTable(DataTable dt)
        {
            List<KullancsDBNaploRekord> lRegi = new List<KullancsDBNaploRekord>();
            ucChart.ResetChart();
            ucChart.BeginUpdate();
            DateTime lDatumIdoOld = DateTime.MinValue, lDatumIdo;
            uint lEszkozId;
            Dictionary<uint, DateTime> lDict = new Dictionary<uint, DateTime>();
            bool isShowOnMap = false;
            // The map is used only when the device column's filter has exactly one device
            // selected; otherwise no route is drawn.
            if (ucGV.ListColumnHeaderItem["Eszköz"].MultiSelectComboBox.SelectedItems!=null && ucGV.ListColumnHeaderItem["Eszköz"].MultiSelectComboBox.SelectedItems.Count==1)
                isShowOnMap=true;
            foreach (DataRow r in dt.Rows)
            {
                // DateTime.Parse uses the current culture, and a value that does not parse throws
                // an exception out of this method.
                lDatumIdo = DateTime.Parse(r["DATUM_IDO"].ToString());
                lEszkozId = uint.Parse(r["ESZKOZ_ID"].ToString());
                if (ucGV.TSTimeIntervalFilter.Ticks != 0)
                {
                    if (!lDict.ContainsKey(lEszkozId))
                        lDict.Add(lEszkozId, DateTime.MinValue);
                    lDatumIdoOld = lDict[lEszkozId];
                    if (lDatumIdoOld.Add(ucGV.TSTimeIntervalFilter) < lDatumIdo)
                    {
                        KullancsDBNaploRekord rekord = new KullancsDBNaploRekord(r, _selectedDevice.DataList, _settings.SettingsWindowView.View, _dictChartElement,isShowOnMap);
                        rekord.Eszkoz.Nev = DataSources.Instance.Eszkozok[rekord.Eszkoz.Id].Nev;
                        lRegi.Add(rekord);
                        // The stored reference is the record's own DatumIdo, not the value parsed
                        // from the row.
                        lDict[lEszkozId] = rekord.DatumIdo;
                    }
                }
                else
                {
                  KullancsDBNaploRekord rekord = new KullancsDBNaploRekord(r, _selectedDevice.DataList, _settings.SettingsWindowView.View, _dictChartElement,isShowOnMap);
                    rekord.Eszkoz.Nev = DataSources.Instance.Eszkozok[rekord.Eszkoz.Id].Nev;
                    lRegi.Add(rekord);
                }
            }
            // Above the limit the records are discarded, so the caller receives an empty list and
            // the map is not rebuilt.
            if (IsDataTableCountLimit && lRegi.Count > DATA_TABLE_COUNT_LIMIT)
            {
                MessageBoxWindow.Show("Túl sok adat van! Kérem szűkítse a keresési feltételeket!", "Figyelmeztetés",
                                      MessageBoxButton.OK, MessageBoxImage.Exclamation);
                lRegi.Clear();
            }
            else
            {
                ucChart.EndUpdate();
                _createMap(lRegi,isShowOnMap);
            }
          return lRegi.ToList<ICSV>();
        }

        /// <summary>
        /// Draws the route when isShowOnMap is set and l is not empty; otherwise the map page is
        /// loaded with an empty script, which clears any earlier route. A record is plotted when
        /// its validity field is empty or positive and its latitude and longitude values are both
        /// nonzero. Each plotted point is added to the polyline and to the bounds. The first point
        /// gets a plain marker and the last gets a bouncing one with the map centred on it, and
        /// both get an open info window. With a single point, i is 0 and is also the last index, so
        /// only the first-point branch runs.
        /// </summary>
        private void _createMap(List<KullancsDBNaploRekord> l,bool isShowOnMap=false)
        {
 
            string script = "";
            if (l.Count>0 & isShowOnMap)
            {
                var scriptCoordinates = new StringBuilder();
                var sb = new StringBuilder();
                var i = 0;
                var list=new List<KullancsDBNaploRekord>();
                foreach (var t in l)
                {
                    if (t.ListAdat.Count <= GPS_HOSSZUSAG_INDEX)
                        continue;
                    if (string.IsNullOrEmpty(t.ListAdat[GPS_VALOS_INDEX].ErtekString) || t.ListAdat[GPS_VALOS_INDEX].Ertek > 0)
                    {
                        if (t.ListAdat[GPS_SZELESSEG_INDEX].Ertek!=0 && t.ListAdat[GPS_HOSSZUSAG_INDEX].Ertek!=0)
                        {
                            list.Add(t);
                        }
                    }
                }
                foreach (KullancsDBNaploRekord t in list)
                {
                    scriptCoordinates.AppendLine(string.Format("new google.maps.LatLng({0}, {1}),", t.ListAdat[GPS_SZELESSEG_INDEX].ErtekString.Replace(",","."), t.ListAdat[GPS_HOSSZUSAG_INDEX].ErtekString.Replace(",",".")));
                    sb.AppendLine(string.Format("loc = new google.maps.LatLng('{0}','{1}');bounds.extend(loc);",t.ListAdat[GPS_SZELESSEG_INDEX].ErtekString.Replace(",", "."),t.ListAdat[GPS_HOSSZUSAG_INDEX].ErtekString.Replace(",", ".")));

                    if (i == 0 || i == list.Count - 1)
                    {
                        if (i == 0)
                        {
                            sb.AppendLine(string.Format("var marker{0} = new google.maps.Marker({1}position:  new google.maps.LatLng({2},{3}), map: map{4});", i, '{', t.ListAdat[GPS_SZELESSEG_INDEX].ErtekString.Replace(",", "."), t.ListAdat[GPS_HOSSZUSAG_INDEX].ErtekString.Replace(",", "."), '}'));
                        }
                        else
                        {
                            sb.AppendLine(string.Format("var marker{0} = new google.maps.Marker({1}position:  new google.maps.LatLng({2},{3}), animation: google.maps.Animation.BOUNCE, map: map{4});", i, '{', t.ListAdat[GPS_SZELESSEG_INDEX].ErtekString.Replace(",", "."), t.ListAdat[GPS_HOSSZUSAG_INDEX].ErtekString.Replace(",", "."), '}'));
                            sb.AppendLine(string.Format("map.setCenter(new google.maps.LatLng({0},{1}));", t.ListAdat[GPS_SZELESSEG_INDEX].ErtekString.Replace(",", "."), t.ListAdat[GPS_HOSSZUSAG_INDEX].ErtekString.Replace(",", ".")));

                        }
                        sb.AppendLine(string.Format("var infowindow{0} = new google.maps.InfoWindow({1}content: '<div>{2}</div><div>{3}</div>'{4});", i, '{', t.DatumIdoString, string.Format("({0};{1})", t.ListAdat[GPS_SZELESSEG_INDEX].ErtekString.Replace(",", "."), t.ListAdat[GPS_HOSSZUSAG_INDEX].ErtekString.Replace(",", ".")), '}')); sb.AppendLine(string.Format("infowindow{0}.open(map,marker{0});", i));
                        sb.AppendLine(string.Format("google.maps.event.addListener(marker{0}, 'click', function() {1}infowindow{0}.open(map,marker{0});{2});", i, '{', '}'));
                    }

                  
                  
                    i++;
                }

                var scr = scriptCoordinates.ToString();
                string polyline = "var coordinates = [";
                // Drops the comma and the two-character line break that AppendLine left after the
                // last coordinate, so the array literal has no trailing comma. With no coordinates
                // the string is empty and the array stays empty.
                if (scr.Length>3)
                    polyline+=scr.Remove(scr.Length-3);
                polyline+="]; ";
                polyline += Environment.NewLine;
                polyline += @"var path = new google.maps.Polyline({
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
               
                sb.AppendLine(polyline);
                // The view is fitted to all plotted points. The zoom listener then runs once, on
                // the first zoom change, and removes itself.
                sb.AppendLine(string.Format("map.fitBounds(bounds);"));
                sb.AppendLine(string.Format("map.panToBounds(bounds);"));
                sb.AppendLine("var zoomListener = google.maps.event.addListener(map, 'zoom_changed', function () { if (map.getZoom() > 14) setZoom(14); google.maps.event.removeListener(zoomListener); });");
                script = sb.ToString();
            }
           
                string html = Babilon.Display.Properties.Resources.map;

                html = html.Replace("[SCRIPT]", script);
            // Stored even when empty, in which case _showGPSOnMap draws its marker alone.
            _script = script;
                WebBrowser.NavigateToString(html);
         
        }

        /// <summary>
        /// Pages the query with FIRST/SKIP: it returns count rows after skipping index rows. One
        /// extra column is selected for each entry of the selected device's data list, named by
        /// GetName. Rows are sorted by datum_ido, which the per-device interval filter depends on.
        /// </summary>
        protected override string CreateSql(int count, int index)
        {
            var sb=new StringBuilder();
            sb.Append(string.Format("select first {0} skip {1} t1.id, t1.eszkoz_id, t1.sorszam, t1.log_tipus, t1.datum_ido, t1.read_index,  t1.adat_string, t1.naplo_file_id ", count, index));
            foreach (var d in _selectedDevice.DataList.DictDatas)
            {
                sb.Append(string.Format(" , {0} ", d.GetName()));
            }
            sb.Append(string.Format(" from {0} t1 where {1} order by t1.datum_ido", _tableName,_whereClause));
            return sb.ToString();
        }

        #endregion
    }
}
