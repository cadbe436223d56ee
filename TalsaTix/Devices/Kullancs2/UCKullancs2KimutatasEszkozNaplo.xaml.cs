/*
 * Shows the Kullancs2 device log as a table, a chart and a map, and lets the user put the selected
 * row's GPS position on the map. CreateEntitiesFromDataTable turns the loaded rows into log
 * entities and can thin them per device by a time interval. _createMap then draws a track when
 * exactly one device is selected. The generated script is kept in _script, so _showGPSOnMap can
 * reload the same track with an extra marker for the chosen row, while _lastRekord stops a reload
 * for the row already shown. Selecting devices in the device column's filter renames the grid
 * columns after that device's data list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.Data;

using System.Windows.Threading;

using TalsaTix.WPF.Windows;
using TalsaTix.Database;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.Communications;

using Babilon.Display.Kimutatas;
using Babilon.Display;

namespace TalsaTix.Devices.Kullancs2
  {
  public class UCKullancs2KimutatasEszkozNaplo : UCKimutatasEszkozNaplo
    {
    /// <summary>
    /// Row last put on the map by _showGPSOnMap; choosing the same row again skips rebuilding the
    /// page.
    /// </summary>
    private Kullancs2DBNaploRekord _lastRekord;
    private string _script;
    /// <summary>
    /// Positions in an entry's ListAdat: a GPS status value checked in _createMap, then the values
    /// used as latitude and longitude in google.maps.LatLng.
    /// </summary>
    private const int GPS_VALOS_INDEX = 21;
    private const int GPS_SZELESSEG_INDEX = 24;
    private const int GPS_HOSSZUSAG_INDEX = 25;

    public UCKullancs2KimutatasEszkozNaplo()
      : base()
      {
      _tableName = Parser.GetNaploTablaNev(DBEszkozTipus.KULLANCS2.Id);
      ucGV.IsTabItemTablazatVisible = true;
      ucGV.IsTabItemMapVisible = true;
      ucGV.IsTabItemChartVisible = true;
      ucGV.IsTimeIntervalFilterSelectorVisible = true;
      ucGV.IsExtraButton2Visible = true;
      ucGV.ExtraButton2Source = new BitmapImage(new Uri(String.Format("/{0};component/Images/UCKezeles/MarkerActual.png", Program.ProgramName), UriKind.Relative));
      ucGV.ExtraButton2ToolTip = String.Format("A kijelölt cella sorában található GPS koordináta megjelenítése térképen");
      // The extra button puts the GPS position of the selected cell's row on the map.
      ucGV.ExtraButton2Event += ucGV_ExtraButton2Event;
      IsDataPager = false;
      IsShowProgressBarValue = false;
      }

    void ucGV_ExtraButton2Event(object sender)
      {
      try
        {
        // Only the first selected cell counts, and its row item is taken as the entry. The view
        // switches to the map tab only when a position was shown.
        if (ucGV.dataGrid.SelectedCells.Count > 0)
          {
          Kullancs2DBNaploRekord item = ucGV.dataGrid.SelectedCells[0].Item as Kullancs2DBNaploRekord;
          if (_showGPSOnMap(item))
            ucGV.tc.SelectedItem = ucGV.tiMap;
          }
        else
          MessageBoxWindow.Show("Nincs kijelölve cella!", "Figyelmeztetés", MessageBoxButton.OK, MessageBoxImage.Warning,null, false);
        }
      catch (Exception ex)
        {
        Program.LogException(ex, "ucGV_ExtraButton1Event", String.Format("Hiba a GPS koordnátja megjelenítésekor!"));
        }
      }

    private bool _showGPSOnMap(Kullancs2DBNaploRekord item)
      {
      // Both coordinate strings must be non-empty; otherwise the user is warned and false is
      // returned.
      if (!String.IsNullOrEmpty(item.ListAdat[GPS_SZELESSEG_INDEX].ErtekString) && !String.IsNullOrEmpty(item.ListAdat[GPS_HOSSZUSAG_INDEX].ErtekString))
        {
        // Rebuilding is skipped for the row already on the map, but true is still returned so the
        // caller still switches tabs.
        if (_lastRekord != item)
          {
          StringBuilder sb = new StringBuilder();
          // Starts from the script of the last _createMap run, so the bouncing marker, info window
          // and recentering land on top of the drawn track. When no track was drawn, they land on
          // an empty map.
          sb.AppendLine(_script);
          // Commas are replaced with dots so a comma decimal separator does not split a JavaScript
          // argument: "47,5" becomes "47.5". The braces are passed as format arguments because
          // literal braces would clash with String.Format placeholders.
          sb.AppendLine(String.Format("var markerAct = new google.maps.Marker({0}position:  new google.maps.LatLng({1},{2}), animation: google.maps.Animation.BOUNCE, map: map{3});",
                                    '{', item.ListAdat[GPS_SZELESSEG_INDEX].ErtekString.Replace(",", "."), item.ListAdat[GPS_HOSSZUSAG_INDEX].ErtekString.Replace(",", "."), '}'));
          sb.AppendLine(String.Format("var infowindowAct = new google.maps.InfoWindow({0}content: '<div>{1}</div><div>{2}</div>'{3});",
                                    '{', item.DatumIdoString, String.Format("({0};{1})", item.ListAdat[GPS_SZELESSEG_INDEX].ErtekString.Replace(",", "."), item.ListAdat[GPS_HOSSZUSAG_INDEX].ErtekString.Replace(",", ".")), '}'));
          sb.AppendLine(String.Format("infowindowAct.open(map,markerAct);"));
          sb.AppendLine(String.Format("google.maps.event.addListener(markerAct, 'click', function() {0}infowindowAct.open(map,markerAct);{1});", '{', '}'));
          sb.AppendLine(String.Format("map.setCenter(new google.maps.LatLng(parseFloat({0}), parseFloat({1})));", item.ListAdat[GPS_SZELESSEG_INDEX].ErtekString.Replace(",", "."), item.ListAdat[GPS_HOSSZUSAG_INDEX].ErtekString.Replace(",", ".")));

          string html = Babilon.Display.Properties.Resources.map;
          // The map page resource has a [SCRIPT] placeholder that receives the generated code.
          html = html.Replace("[SCRIPT]", sb.ToString());

          WebBrowser.NavigateToString(html);

          _lastRekord = item;
          }
        return true;
        }
      else
        {
        MessageBoxWindow.Show("A kijelölt cella sorában nem található GPS koordináta!", "Figyelmeztetés", MessageBoxButton.OK, MessageBoxImage.Warning, null, false);
        return false;
        }
      }

    public override void _init(SettingsWindowBase settings)
      {
      // Headers start from the default data list. The device column's list box handler is hooked
      // before base initialisation, so later device choices rename the columns.
      Dictionary<string, ColumnHeaderItem> lci = Kullancs2DBNaploRekord.ListColumnHeaderItem(Kullancs2LogType.GetDefaultDataList());
      ColumnHeaderItem chi = lci["Eszköz"];
      chi.MultiSelectComboBox.LB.SelectionChanged += listBox_SelectionChanged;
      base._init(lci, settings);
      _refreshFromView(settings.SettingsWindowView.View);
      }

    protected override List<TalsaTix.Interfaces.ICSV> CreateEntitiesFromDataTable(DataTable dt)
      {
      List<Kullancs2DBNaploRekord> list = new List<Kullancs2DBNaploRekord>();
      // The chart is cleared and held in update mode while the entities are built; EndUpdate runs
      // in both branches below.
      ucChart.ResetChart();
      ucChart.BeginUpdate();
      DateTime lastNaplo = DateTime.MinValue;
      DateTime naploDatum;
      uint eszkozId;

      Dictionary<uint, DateTime> dictLastDates = new Dictionary<uint, DateTime>();

      // A track is drawn only when exactly one device is selected. _createMap joins all kept
      // points into one line, so points from several devices would be mixed.
      bool isShowOnMap = false;
      if (ucGV.ListColumnHeaderItem["Eszköz"].MultiSelectComboBox.SelectedItems != null && ucGV.ListColumnHeaderItem["Eszköz"].MultiSelectComboBox.SelectedItems.Count == 1)
        isShowOnMap = true;

      foreach (DataRow dr in dt.Rows)
        {
        naploDatum = DateTime.Parse(dr["DATUM_IDO"].ToString());
        eszkozId = uint.Parse(dr["ESZKOZ_ID"].ToString());
        // A non-zero interval thins rows per device: a row is kept only if it is later than that
        // device's last kept row plus the interval. With 5 minutes and rows at 0:00, 0:03 and
        // 0:06, 0:00 is kept because the start value is DateTime.MinValue. 0:03 is dropped because
        // 0:05 is not earlier than it, and 0:06 is kept. A row exactly 5 minutes after the last
        // kept one is dropped too.
        if (ucGV.TSTimeIntervalFilter.Ticks != 0)
          {
          if (!dictLastDates.ContainsKey(eszkozId))
            dictLastDates.Add(eszkozId, DateTime.MinValue);

          lastNaplo = dictLastDates[eszkozId];

          if (lastNaplo.Add(ucGV.TSTimeIntervalFilter) < naploDatum)
            {
            Kullancs2DBNaploRekord naplo = new Kullancs2DBNaploRekord(dr, _selectedDevice.DataList, _settings.SettingsWindowView.View, _dictChartElement, isShowOnMap);
            // The device name comes from the shared device list; the entry's Id must be a key
            // there or the lookup throws.
            naplo.Eszkoz.Nev = DataSources.Instance.Eszkozok[naplo.Eszkoz.Id].Nev;
            list.Add(naplo);
            dictLastDates[eszkozId] = naplo.DatumIdo;
            }
          }
        else
          {
          Kullancs2DBNaploRekord naplo = new Kullancs2DBNaploRekord(dr, _selectedDevice.DataList, _settings.SettingsWindowView.View, _dictChartElement, isShowOnMap);
          naplo.Eszkoz.Nev = DataSources.Instance.Eszkozok[naplo.Eszkoz.Id].Nev;
          list.Add(naplo);
          }
        }
      // When there are too many rows, the list is cleared and the map rebuild is
      // skipped.
      if (IsDataTableCountLimit && list.Count > DATA_TABLE_COUNT_LIMIT)
        {
        ucChart.EndUpdate();
        MessageBoxWindow.Show("Túl sok adat van! Kérem szűkítse a keresési feltételeket!", "Figyelmeztetés", MessageBoxButton.OK, MessageBoxImage.Warning,null, false);
        list.Clear();
        }
      else
        {
        ucChart.EndUpdate();
        // isShowOnMap decides inside _createMap whether a track is drawn or an empty map page is
        // loaded.
        _createMap(list, isShowOnMap);
        }

      return list.ToList<TalsaTix.Interfaces.ICSV>();
      }

    void listBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
      {
      try
        {
        ListBox lb = sender as ListBox;
        if (lb == null)
          return;
        // With one device selected the headers follow that device's data list, otherwise the
        // default list. Headers are set by position on the first min(list size, grid columns)
        // columns, so with 30 entries and 28 columns only 28 are renamed.
        if (lb.SelectedItems.Count == 1)
          {
          // SetSelectedDevice runs first because the header list below is built from
          // _selectedDevice.
          SetSelectedDevice(lb.SelectedItems[0] as DBDevice);
          Dictionary<string, ColumnHeaderItem> lci = Kullancs2DBNaploRekord.ListColumnHeaderItem(_selectedDevice.DataList);
          int count = lci.Count;
          if (ucGV.dataGrid.Columns.Count < count)
            count = ucGV.dataGrid.Columns.Count;

          List<ColumnHeaderItem> listLci = lci.Values.ToList();
          for (int i = 0; i < count; i++)
            ucGV.dataGrid.Columns[i].Header = listLci[i].Nev;
          }
        else
          {
          DataList dl = Kullancs2LogType.GetDefaultDataList();
          Dictionary<string, ColumnHeaderItem> lci = Kullancs2DBNaploRekord.ListColumnHeaderItem(dl);
          int count = lci.Count;
          if (ucGV.dataGrid.Columns.Count < count)
            count = ucGV.dataGrid.Columns.Count;

          List<ColumnHeaderItem> listLci = lci.Values.ToList();
          for (int i = 0; i < count; i++)
            ucGV.dataGrid.Columns[i].Header = listLci[i].Nev;
          }
        }
      catch (Exception ex)
        {
        Program.LogException(ex, "listBox_SelectionChanged", String.Format("Hiba az eszköz szűrő lista módosításakor!"));
        }
      }

    /// <summary>
    /// Builds the Google Maps script for the entries and loads it into the map page. With no
    /// entries, or with isShowOnMap false, an empty script is loaded and stored, which clears any
    /// earlier track.
    /// </summary>
    private void _createMap (List<Kullancs2DBNaploRekord> l, bool isShowOnMap = false)
      {
      string empty = "";
      if (l.Count > 0 & isShowOnMap)
        {
        StringBuilder loc = new StringBuilder();
        StringBuilder marker = new StringBuilder();
        int index = 0;
        List<Kullancs2DBNaploRekord> listLoc = new List<Kullancs2DBNaploRekord>();
        foreach (var naplo in l)
          {
          // A point is used only when ListAdat reaches the longitude index (at least 26 entries),
          // the status value is empty or positive, and both coordinates are non-zero.
          if (naplo.ListAdat.Count > GPS_HOSSZUSAG_INDEX && (String.IsNullOrEmpty(naplo.ListAdat[GPS_VALOS_INDEX].ErtekString) || naplo.ListAdat[GPS_VALOS_INDEX].Ertek > 0))
            if (naplo.ListAdat[GPS_SZELESSEG_INDEX].Ertek != 0 && naplo.ListAdat[GPS_HOSSZUSAG_INDEX].Ertek != 0)
              listLoc.Add(naplo);
          }
        foreach (var naplo in listLoc)
          {
          loc.AppendLine(String.Format("new google.maps.LatLng({0}, {1}),",
                                  naplo.ListAdat[GPS_SZELESSEG_INDEX].ErtekString.Replace(",", "."), naplo.ListAdat[GPS_HOSSZUSAG_INDEX].ErtekString.Replace(",", ".")));
          marker.AppendLine(String.Format("loc = new google.maps.LatLng('{0}','{1}');bounds.extend(loc);", naplo.ListAdat[GPS_SZELESSEG_INDEX].ErtekString.Replace(",", "."), naplo.ListAdat[GPS_HOSSZUSAG_INDEX].ErtekString.Replace(",", ".")));
          // Every point extends the bounds, but markers and info windows go only to the first
          // point (static) and the last point (bouncing, with the map centred on it). With a
          // single point both tests hit index 0, so it gets only the static marker.
          if (index == 0 || index == listLoc.Count - 1)
            {
            if (index == 0)
              marker.AppendLine(String.Format("var marker{0} = new google.maps.Marker({1}position:  new google.maps.LatLng({2},{3}), map: map{4});", index, '{', naplo.ListAdat[GPS_SZELESSEG_INDEX].ErtekString.Replace(",", "."), naplo.ListAdat[GPS_HOSSZUSAG_INDEX].ErtekString.Replace(",", "."), '}'));
            else
              {
              marker.AppendLine(String.Format("var marker{0} = new google.maps.Marker({1}position:  new google.maps.LatLng({2},{3}), animation: google.maps.Animation.BOUNCE, map: map{4});", index, '{', naplo.ListAdat[GPS_SZELESSEG_INDEX].ErtekString.Replace(",", "."), naplo.ListAdat[GPS_HOSSZUSAG_INDEX].ErtekString.Replace(",", "."), '}'));
              marker.AppendLine(String.Format("map.setCenter(new google.maps.LatLng({0},{1}));", naplo.ListAdat[GPS_SZELESSEG_INDEX].ErtekString.Replace(",", "."), naplo.ListAdat[GPS_HOSSZUSAG_INDEX].ErtekString.Replace(",", ".")));
              }
            marker.AppendLine(String.Format("var infowindow{0} = new google.maps.InfoWindow({1}content: '<div>{2}</div><div>{3}</div>'{4});", index, '{', naplo.DatumIdoString, String.Format("({0};{1})", naplo.ListAdat[GPS_SZELESSEG_INDEX].ErtekString.Replace(",", "."), naplo.ListAdat[GPS_HOSSZUSAG_INDEX].ErtekString.Replace(",", ".")), '}'));
            marker.AppendLine(String.Format("infowindow{0}.open(map,marker{0});", index));
            marker.AppendLine(String.Format("google.maps.event.addListener(marker{0}, 'click', function() {1}infowindow{0}.open(map,marker{0});{2});", index, '{', '}'));
            }
          index++;
          }

        string line = loc.ToString();
        string script = "var coordinates = [";
        // Each coordinate line ends with a comma plus the two-character Windows newline that
        // AppendLine adds, so cutting 3 characters drops the final comma. The length test leaves
        // the array empty when there are no points.
        if (line.Length > 3)
          script += line.Remove(line.Length - 3);
        script += "]; ";
        script += Environment.NewLine;
        script += @"var path = new google.maps.Polyline({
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

        marker.AppendLine(script);
        marker.AppendLine(String.Format("map.fitBounds(bounds);"));
        marker.AppendLine(String.Format("map.panToBounds(bounds);"));
        // After fitBounds, the first zoom change is capped at 14 and the listener then removes
        // itself. A short track is therefore not zoomed in too far, and later manual zooming is
        // not limited.
        marker.AppendLine("var zoomListener = google.maps.event.addListener(map, 'zoom_changed', function () { if (map.getZoom() > 14) map.setZoom(14); google.maps.event.removeListener(zoomListener); });");

        empty = marker.ToString();
        }
      string html = Babilon.Display.Properties.Resources.map;
      // Stored even when empty, so _showGPSOnMap always starts from the map that is currently
      // drawn.
      _script = empty;
      html = html.Replace("[SCRIPT]", empty);
      WebBrowser.NavigateToString(html);
      }
    }
  }
