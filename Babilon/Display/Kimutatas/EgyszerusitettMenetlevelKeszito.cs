/*
 * Produces a simplified trip log for a vehicle. For each device assignment in a date range it asks
 * the repository for trip items and, when enabled, fills each item's road distance from
 * GoogleMaps.GetDisatnceOnRoad. It then marks trips whose recorded distance exceeds that road
 * distance by more than 20 % and draws every trip as Google Maps script in a WPF WebBrowser.
 * GetEgyszerusitettMenetlevel drives this synchronously through _lekerdezes, while LekerdezesAsync
 * runs the same query on a delegate worker and keeps the result in _result. Map navigation and
 * query results go back through the SynchronizationContext captured in the constructor, and
 * _eszkozId and _fdt are shared state that is overwritten for each assignment.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Controls;
using System.Collections.ObjectModel;
using TalsaTix.DatabaseManager;
using TalsaTix.WPF.Controls;

using TalsaTix.DatabaseManager.Entities;
using TalsaTix.Classes;
using System.Threading;
using System.Globalization;
using Babilon.Display.Utils;
using TalsaTix;

namespace Babilon.Display.Kimutatas
{
    public class EgyszerusitettMenetlevelKeszito
    {
        #region Member

        /// <summary>
        /// Its signature matches _lekerdezes, so LekerdezesAsync can start it with BeginInvoke and
        /// the callback can recover it from AsyncState for EndInvoke.
        /// </summary>
        public delegate ObservableCollection<object> AsyncLekerdezesDelegate(uint eszkozId, FilterDateTime filter, int tapKuszob);
        /// <summary>
        /// Taken from the thread that builds the object; _createMap and LekerdezesCallbackMethod
        /// run their UI work on it with Send, which blocks the caller until that work finishes
        /// there.
        /// </summary>
        protected SynchronizationContext _context;

        //PARAMETERS
        public uint _eszkozId;
        /// <summary>
        /// GetEgyszerusitettMenetlevel reuses this object rather than replacing it, rewriting its
        /// start and end for each assignment.
        /// </summary>
        public FilterDateTime _fdt;
        public WebBrowser _webBrowser;
        /// <summary>
        /// Defaults to false; only when it is set does CreateEntitiesFromDataTable call the road
        /// distance lookup, with sleeps and retries for each item.
        /// </summary>
        public bool _isGoogleHasznalat;

        //RESULT
        private ObservableCollection<object> _result;

        //KEREZES PARAMS
        private int _tapKuszob = 120;
        /// <summary>
        /// Affects only the progress bar of the asynchronous path; GetEgyszerusitettMenetlevel
        /// switches it off and reports progress through its own isProgressBar parameter.
        /// </summary>
        public bool IsProgressBar = true;

        #endregion

        #region EgyszerusitettMenetlevelKeszito
        /// <summary>
        /// SynchronizationContext.Current is read here, so whatever thread builds the object is the
        /// one that later receives the map navigation and the query results.
        /// </summary>
        public EgyszerusitettMenetlevelKeszito()
        {
            _context = SynchronizationContext.Current;
            _fdt = new FilterDateTime();
        }

        /// <summary>
        /// Chains to the parameterless constructor first, so the context is captured before the
        /// fields are set; a null wb leaves map drawing switched off.
        /// </summary>
        public EgyszerusitettMenetlevelKeszito(uint eszkozId, FilterDateTime fdt, WebBrowser wb = null)
            : this()
        {
            _eszkozId = eszkozId;
            _fdt = fdt;
            _webBrowser = wb;


        }
        #endregion

        #region CreateSql

        //SQL EXPORT
        protected string CreateSql(uint eszkozId, FilterDateTime fdt)
        {
            // Builds a query on the table ESZKOZ_NAPLO_<id> (device 42 reads ESZKOZ_NAPLO_42) that
            // returns id, datum_ido and the TAP, GPS_VALOS, GPS_SZELESSEG, GPS_HOSSZUSAG and
            // KILOMETERORA columns.
            StringBuilder sb = new StringBuilder();
            sb.Append(string.Format("select t1.id, t1.datum_ido "));
            sb.Append(string.Format(" , t1.{0} ", DBEszkozNaploAdat.TAP.OszlopNev));
            sb.Append(string.Format(" , t1.{0} ", DBEszkozNaploAdat.GPS_VALOS.OszlopNev));
            sb.Append(string.Format(" , t1.{0} ", DBEszkozNaploAdat.GPS_SZELESSEG.OszlopNev));
            sb.Append(string.Format(" , t1.{0} ", DBEszkozNaploAdat.GPS_HOSSZUSAG.OszlopNev));
            sb.Append(string.Format(" , t1.{0} ", DBEszkozNaploAdat.KILOMETERORA.OszlopNev));
            // Both bounds are inclusive, and the dates go into the text in their string form; rows
            // come back in time order.
            sb.Append(string.Format(" from {0} t1 where {1} order by t1.datum_ido", "ESZKOZ_NAPLO_" + eszkozId, string.Format(" t1.datum_ido >= '{0}' and t1.datum_ido <= '{1}'", fdt.MettolDatumIdo, fdt.MeddigDatumIdo)));
            return sb.ToString();
        }

        //SQL EXPORT
        protected string CreateSqlSpec(uint eszkozId, FilterDateTime fdt)
        {
            StringBuilder sb = new StringBuilder();
            // Reads ESZKOZ_NAPLO_SPEC_<id>, joins card rows by number and standard and then the
            // matching vendeg row; because both joins are LEFT joins, log rows with no matching
            // card still return, with null vendeg_id and vendeg_nev.
            sb.Append(string.Format("select t1.id, t1.datum_ido, t1.log_tipus, t3.id as vendeg_id, t3.nev as vendeg_nev "));
            sb.Append(string.Format(" , t1.{0} ", DBEszkozNaploAdat.KARTYA_SZAM.OszlopNev));
            sb.Append(string.Format(" , t1.{0} ", DBEszkozNaploAdat.KARTYA_SZABVANY.OszlopNev));
            sb.Append(string.Format(" , t1.{0} ", DBEszkozNaploAdat.ADAT_HEX_STRING_250.OszlopNev));
            sb.Append(string.Format(" FROM {0} t1 ", "ESZKOZ_NAPLO_SPEC_" + eszkozId));
            sb.Append(string.Format(" LEFT JOIN KARTYA t2 on (t1.{0} = t2.szam and t1.{1} = t2.szabvany)",
                DBEszkozNaploAdat.KARTYA_SZAM.OszlopNev, DBEszkozNaploAdat.KARTYA_SZABVANY.OszlopNev));
            sb.Append(string.Format(" LEFT JOIN vendeg t3 on (t2.vendeg_id = t3.id)"));

            // Only card removal (KARTYA_MEGSZUNT) and card insertion (KARTYA_ERKEZETT) log types are
            // selected, ordered by time.
            sb.Append(string.Format(" WHERE {0} order by t1.datum_ido", string.Format(" t1.datum_ido >= '{0}' and t1.datum_ido <= '{1}' and t1.log_tipus in ({2}, {3})", fdt.MettolDatumIdo, fdt.MeddigDatumIdo, (byte)TalsaTix.Devices.LogType.KARTYA_MEGSZUNT, (int)TalsaTix.Devices.LogType.KARTYA_ERKEZETT)));
            return sb.ToString();
        }

        #endregion

        #region CreateEntitiesFromDataTable

        /// <summary>
        /// Enriches each repository item in place, redraws the map with the whole list and returns
        /// the same items typed as object.
        /// </summary>
        protected List<object> CreateEntitiesFromDataTable(List<DBEgyszerusitettMenetlevelItem> listLog)
        {
            foreach (DBEgyszerusitettMenetlevelItem egyszMenetlevelItem in listLog)
            {

                if (_isGoogleHasznalat)
                {
                    Program.Logger.AddLog(TalsaTix.Log.LogLevel.Information, string.Format("Menetlevél adatok lekérdezése Googletől"));
                    // Up to 10 attempts per item. An OK response or missing GPS ends the loop at
                    // once, while an exception or a non-OK status falls through to the 2-second
                    // sleep, so a failing item can hold the thread for about 20 seconds.
                    for (int i = 0; i < 10; i++)
                    {
                        try
                        {
                            // Without valid start and end coordinates the else branch leaves the
                            // retry loop, and MinimumKilometer keeps the value the repository gave
                            // it.
                            if (egyszMenetlevelItem.IsKezdetGPSValid() && egyszMenetlevelItem.IsVegGPSValid())
                            {
                                Program.Logger.AddLog(TalsaTix.Log.LogLevel.Debug, string.Format("Megtett út számolása"));
                                DistanceResponse res = GoogleMaps.GetDisatnceOnRoad(egyszMenetlevelItem.KezdetSzelesseg, egyszMenetlevelItem.KezdetHosszusag, egyszMenetlevelItem.VegSzelesseg, egyszMenetlevelItem.VegHosszusag);
                                Program.Logger.AddLog(TalsaTix.Log.LogLevel.Information, string.Format("DistanceResponse Status: {0} ErrorMessage: {1}", res.Status, res.ErrorMessage));

                                // Only the first route's first leg is read, and only the text
                                // before the first space, so "12.4 km" gives "12.4"; an empty
                                // Routes or Legs list throws and counts as a failed attempt.
                                string[] distanceKm = res.Routes[0].Legs[0].Distance.Text.Split(' ');
                                if (distanceKm.Length != 0 && res.Status == @"OK")
                                {
                                    double minimumkilo = 0;
                                    // Invariant culture keeps '.' as the decimal sign, and
                                    // AllowThousands accepts "1,234" as 1234; if parsing fails the
                                    // value stays 0.
                                    double.TryParse(distanceKm[0], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out minimumkilo);
                                    egyszMenetlevelItem.MinimumKilometer = minimumkilo;

                                    break;
                                }
                            }
                            else break;
                        }
                        catch (Exception ex)
                        {
                            Program.LogException(ex, "GetDisatnceOnRoad", "");
                        }

                        // Reached only after an exception or a response that was not OK.
                        Thread.Sleep(2000);
                    }
                }

                // Flags trips whose recorded distance is more than 20 % over the road minimum:
                // with a 10 km minimum, 12.5 km travelled gives 12.5 > 12 and sets "*", while 11.9
                // km does not.
                if (egyszMenetlevelItem.MegtettKilometer > egyszMenetlevelItem.MinimumKilometer * 1.2)
                    egyszMenetlevelItem.NagyElteres = "*";
            }

            // Draws only this query's trips; GetEgyszerusitettMenetlevel calls this for each
            // assignment and then once more with all items, so its final map replaces these.
            _createMap(listLog, _webBrowser);

            return listLog.ToList<object>();
        }
        #endregion

        #region _createMap
        /// <summary>
        /// Returns early when no browser was given. With an empty list the page loads with an empty
        /// script, which GetEgyszerusitettMenetlevel uses to clear the map before it starts
        /// querying.
        /// </summary>
        public void _createMap(List<DBEgyszerusitettMenetlevelItem> l, WebBrowser webBrowser)
        {
            if (_webBrowser == null) return;
            string mapScript = "";
            if (l.Count > 0)
            {
                StringBuilder sbPaths = new StringBuilder();
                StringBuilder sbAdditionalScripts = new StringBuilder();

                // i0 is the point index within the current trip and i2 the trip index; both go
                // into JavaScript variable names so every marker and info window gets its own
                // variable.
                int i0 = 0;
                int i2 = 0;
                foreach (var lItem in l)
                {
                    sbPaths.Clear();
                    i0 = 0;
                    foreach (var item in lItem.ListItem)
                    {
                        // ToString uses the current culture, so replacing the comma keeps the
                        // numbers valid in JavaScript under a culture such as Hungarian, which
                        // writes 47,5.
                        sbPaths.AppendLine(string.Format("new google.maps.LatLng({0}, {1}),", item.GPSSzelesseg.ToString().Replace(",", "."), item.GPSHosszusag.ToString().Replace(",", ".")));

                        // Every point, not just the marked ones, extends the shared bounds, so the
                        // later fitBounds frames all trips.
                        sbAdditionalScripts.AppendLine(string.Format("loc = new google.maps.LatLng('{0}','{1}');bounds.extend(loc);", item.GPSSzelesseg.ToString().Replace(",", "."), item.GPSHosszusag.ToString().Replace(",", ".")));

                        // Only the first and last point of a trip get a marker and an info window;
                        // for a single-point trip only the start branch runs, because i0 == 0 is
                        // tested first.
                        if (i0 == 0 || i0 == lItem.ListItem.Count - 1)
                        {
                            if (i0 == 0)
                            {
                                // Marker names join the trip index and point index with '_', so each
                                // trip's markers get their own variable (trip 1 point 10 != trip 11 point 0).
                                sbAdditionalScripts.AppendLine(string.Format("var marker{0}_{1} = new google.maps.Marker({2}position: new google.maps.LatLng({3},{4}), map: map{5});",
                              i2, i0, '{', item.GPSSzelesseg.ToString().Replace(",", "."), item.GPSHosszusag.ToString().Replace(",", "."), '}'));
                            }
                            else
                            {
                                // The end marker bounces and recentres the map, so the last trip
                                // drawn decides the centre until fitBounds runs.
                                sbAdditionalScripts.AppendLine(string.Format("var marker{0}_{1} = new google.maps.Marker({2}position:  new google.maps.LatLng({3},{4}), animation: google.maps.Animation.BOUNCE, map: map{5});",
                                    i2, i0, '{', item.GPSSzelesseg.ToString().Replace(",", "."), item.GPSHosszusag.ToString().Replace(",", "."), '}'));
                                sbAdditionalScripts.AppendLine(string.Format("map.setCenter(new google.maps.LatLng({0},{1}));", item.GPSSzelesseg.ToString().Replace(",", "."), item.GPSHosszusag.ToString().Replace(",", ".")));
                            }

                            // The label numbers trips from 1 (i2 = 0 gives "1. szakasz") and then
                            // shows the point's time and coordinates; the window opens at once,
                            // and the listener below reopens it on click.
                            sbAdditionalScripts.AppendLine(string.Format("var infowindow{0}_{1} = new google.maps.InfoWindow({2}content: '<div>{3}</div><div>{4}</div><div>{5}</div>'{6});",
                                          i2, i0, '{', string.Format("{0}. szakasz", i2 + 1), item.DatumIdoString, string.Format("({0};{1})", item.GPSSzelesseg.ToString().Replace(",", "."), item.GPSHosszusag.ToString().Replace(",", ".")), '}'));
                            sbAdditionalScripts.AppendLine(string.Format("infowindow{0}_{1}.open(map,marker{0}_{1});",
                                i2, i0));

                            //click listener hozzáadása a markerhez
                            sbAdditionalScripts.AppendLine(string.Format("google.maps.event.addListener(marker{0}_{1}, 'click', function() {2}infowindow{0}_{1}.open(map,marker{0}_{1});{3});",
                                       i2, i0, '{', '}'));
                        }
                        i0++;
                    }

                    string coords = sbPaths.ToString();
                    string path = string.Format("var coordinates{0} = [", i2);
                    // Each path line ends in "," plus AppendLine's "\r\n", so dropping the last
                    // three characters removes the trailing comma; a trip with no points gives an
                    // empty array.
                    if (coords.Length > 3)
                        path += coords.Remove(coords.Length - 3);

                    path += @"]; ";
                    path += Environment.NewLine;
                    path += string.Format(@"var path{0}", i2);
                    path += @" = new google.maps.Polyline({";
                    path += string.Format(@"path: coordinates{0}, ", i2);
                    // The red polyline repeats a forward arrow every 200 px so the direction of
                    // travel is visible.
                    path += @"geodesic: true,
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
                                        });";
                    path += string.Format(@" path{0}.setMap(map);  ", i2);

                    //csomopontok hozzáadása
                    StringBuilder sbMarkers = new StringBuilder();

                    // Adds a small marker about every kilometre showing the point's time, speed
                    // and the item's SoforNev; a trip's first point always gets one.
                    foreach (var csomopontok in _getCsomopontok(lItem.ListItem))
                    {
                        sbMarkers.AppendLine(string.Format("drawMarkerMini('{0}','{1}','{2}','{3}');", "0",
                            csomopontok.GPSSzelessegStringJS,
                            csomopontok.GPSHosszusagStringJS,
                            string.Format("<div>{0}</div><div>{1}</div><div>{2}</div>", csomopontok.DatumIdoString, csomopontok.GPSSebessegKMH, lItem.SoforNev)));
                    }
                    path += sbMarkers.ToString();

                    sbAdditionalScripts.AppendLine(path);

                    i2++;
                }

                // fitBounds uses the bounds built up from every point of every trip.
                sbAdditionalScripts.AppendLine(string.Format("map.fitBounds(bounds);"));
                sbAdditionalScripts.AppendLine(string.Format("map.panToBounds(bounds);"));
                // The listener caps the first zoom change at 14 and then removes itself, so later
                // zooming by the user is not limited.
                sbAdditionalScripts.AppendLine(string.Format("var zoomListener = google.maps.event.addListener(map, 'zoom_changed', function () {0} if (map.getZoom() > 14) setZoom(14); google.maps.event.removeListener(zoomListener); {1});", '{', '}'));
                mapScript = sbAdditionalScripts.ToString();
            }
            // The generated script is inserted by plain text replacement, so without the [SCRIPT]
            // marker in the resource it would not appear in the page.
            string script = Babilon.Display.Properties.Resources.map;
            script = script.Replace("[SCRIPT]", mapScript);
            SendOrPostCallback a = (object o) =>
            {
                string scriptMap = (string)o;
                webBrowser.NavigateToString(scriptMap);
            };
            // Send runs NavigateToString synchronously on the captured context, so the calling
            // thread waits until the browser has been handed the page.
            _context.Send(a, script);
        }

        //csak 1km-nként kapjon meg pontot
        private List<DBKimutatasTapGPSKilometerora> _getCsomopontok(List<DBKimutatasTapGPSKilometerora> list)
        {
            // Thins the points used for mini markers. The first point is kept, and after that a
            // point is kept only when it is more than 1000 m from the last kept point, not from
            // its neighbour; points at 0, 600 and 1200 m along a line keep 0 and 1200.
            List<DBKimutatasTapGPSKilometerora> points = new List<DBKimutatasTapGPSKilometerora>();
            DBKimutatasTapGPSKilometerora lastDbNaplo = null;
            foreach (DBKimutatasTapGPSKilometerora dbn in list)
            {
                if (lastDbNaplo == null)
                {
                    lastDbNaplo = dbn;
                    points.Add(dbn);
                }
                else
                {
                    if(_calculateDistance(lastDbNaplo, dbn) > 1000)
                    {
                        lastDbNaplo = dbn;
                        points.Add(dbn);
                    }
                }
            }
            return points;
        }

        /// <summary>
        /// The distance in metres is truncated to int, so 1000.9 m becomes 1000 and fails the &gt;
        /// 1000 test in _getCsomopontok.
        /// </summary>
        private int _calculateDistance(DBKimutatasTapGPS dbn1, DBKimutatasTapGPS dbn2)
        {
            //return -> m
            return (int)(Functions.CalculateDistanceInMeter(dbn1.GPSSzelesseg, dbn1.GPSHosszusag, dbn2.GPSSzelesseg, dbn2.GPSHosszusag));
        }
        #endregion

        #region LEKERDEZES
        private void LekerdezesAsync(uint eszkozId, FilterDateTime filter, int tapKuszob)
        {
            // BeginInvoke runs _lekerdezes on a thread-pool thread; the delegate itself is passed
            // as the state object so the callback can call EndInvoke on it.
            AsyncLekerdezesDelegate caller = new AsyncLekerdezesDelegate(_lekerdezes);

            caller.BeginInvoke(eszkozId, filter, tapKuszob, new AsyncCallback(LekerdezesCallbackMethod), caller);

            if (IsProgressBar)
                Program.ShowProgressBar(string.Format("Egyszerűsített menetlevél lekérdezése..."), 0, true, "Kérem várjon");
        }

        /// <summary>
        /// LEKERDEZES VEGE
        /// </summary>
        /// <param name="ar"></param>
        private void LekerdezesCallbackMethod(IAsyncResult ar)
        {
            // Runs on the worker thread and sends the lambda to the captured context; there
            // EndInvoke returns the result or rethrows the query's exception, and the progress bar
            // closes either way.
            SendOrPostCallback a = (object o) =>
            {
                try
                {
                    IAsyncResult iareturn = (IAsyncResult)o;

                    AsyncLekerdezesDelegate caller = (AsyncLekerdezesDelegate)iareturn.AsyncState;
                    _result = caller.EndInvoke(iareturn);
                }
                finally
                {
                    if (IsProgressBar)
                        Program.CloseProgressBar();
                }
            };
            _context.Send(a, ar);
        }
        #endregion

        #region LEKERDEZES SZAM
        /// <summary>
        /// Runs synchronously on the calling thread: the repository builds the trip items, then
        /// CreateEntitiesFromDataTable enriches them and redraws the map.
        /// </summary>
        public ObservableCollection<object> _lekerdezes(uint eszkozId, FilterDateTime filter, int tapKuszob)
        {
            EszkozKimutatasRepository ekRepo = new EszkozKimutatasRepository(DataSources.Instance.CreateRepositoryInfo());
            List<DBEgyszerusitettMenetlevelItem> listLog  = ekRepo.EszkozKimutatasEgyszerusitettMenetlevel(eszkozId, filter, tapKuszob);

            return new ObservableCollection<object>(CreateEntitiesFromDataTable(listLog));
        }
        #endregion

        #region GetEgyszerusitettMenetlevel
        /// <summary>
        /// Builds the summary for a vehicle over mettol..meddig from its device assignments in res,
        /// querying each assignment's clamped period in the order res gives.
        /// </summary>
        public DBEgyszerusitettMenetlevel GetEgyszerusitettMenetlevel(DBJarmu jarmu, List<DBRelEszkozJarmu> res, DateTime mettol, DateTime meddig, bool isProgressBar = true)
        {
            _createMap(new List<DBEgyszerusitettMenetlevelItem>(), _webBrowser);

            ObservableCollection<DBEgyszerusitettMenetlevelItem> list = new ObservableCollection<DBEgyszerusitettMenetlevelItem>();
            int i = 0;

            List<DateTime> napok = new List<DateTime>();
            // A request for the 1st to the 31st, with an assignment that starts on the 25th of the
            // month before and has no end, gives a query period of the 1st to the 31st.
            foreach (DBRelEszkozJarmu reljE in res)
            {
                // An open-ended assignment (MinValue end) is closed at the requested end, and the
                // start and end are clamped to the requested range. This changes the passed-in
                // objects.
                if (reljE.DatumIdoVeg == DateTime.MinValue || reljE.DatumIdoVeg > meddig)
                    reljE.DatumIdoVeg = meddig;

                if (reljE.DatumIdoKezdet < mettol) reljE.DatumIdoKezdet = mettol;
                // Turns off the asynchronous progress flag; progress here is reported through
                // isProgressBar below.
                IsProgressBar = false;

                // The shared fields are overwritten for each assignment, so after the loop they
                // hold the last assignment's device and period.
                _eszkozId = reljE.EszkozId;
                _fdt.MettolDatumIdo = reljE.DatumIdoKezdet;
                _fdt.MeddigDatumIdo = reljE.DatumIdoVeg;

                foreach (DBEgyszerusitettMenetlevelItem item in _lekerdezes(_eszkozId, _fdt, _tapKuszob))
                {
                    list.Add(item);
                    // napok collects the distinct calendar dates on which trips start or end, so a
                    // trip from 23:30 to 00:20 counts two days; days strictly inside a longer trip
                    // are not added.
                    if (!napok.Contains(item.DatumIdoKezdet.Date))
                        napok.Add(item.DatumIdoKezdet.Date);
                    if (!napok.Contains(item.DatumIdoVeg.Date))
                        napok.Add(item.DatumIdoVeg.Date);
                }
                i++;
                if (res.Count > 0)
                {
                    // Progress is the share of assignments done: 2 of 3 gives (2/3)*100 = 66.67,
                    // truncated to 66.
                    if (isProgressBar)
                        Program.SetProgressBarValue((int)(((double)i / res.Count) * 100));
                }
            }

            // Redraws the map with the items of all assignments together, replacing the maps drawn
            // for each assignment.
            _createMap(list.ToList(), _webBrowser);

            DBEgyszerusitettMenetlevel menetlevel = new DBEgyszerusitettMenetlevel();
            menetlevel.Verzio = 1;
            menetlevel.Jarmu = jarmu;
            menetlevel.DatumIdo = DateTimeServer.Instance.DTNow;
            menetlevel.DatumIdoKezdet = mettol;
            menetlevel.DatumIdoVeg = meddig;
            menetlevel.KihasznaltsagNap = napok.Count;
            foreach (var item in list)
            {
                // Distance and driving time are summed over the items; driving time is each item's
                // end minus its start, so gaps between trips are not counted.
                menetlevel.MegtettKilometerMeter += item.MegtettKilometerMeter;
                menetlevel.Menetido += item.DatumIdoVeg - item.DatumIdoKezdet;
                menetlevel.ListEgyszerusitettMenetlevelItem.Add(item);
            }

            // The odometer start and end come from the first and last item in collected order,
            // which follows the order of res rather than a sort by time.
            if (list.Count > 0)
            {
                menetlevel.KilometeroraKezdetMeter = list[0].KilometeroraKezdetMeter;
                menetlevel.KilometeroraVegMeter = list[list.Count - 1].KilometeroraVegMeter;
            }

            return menetlevel;
        }
        #endregion
    }
}
