/*
 * Builds and summarises a day-by-day view of one Vendeg's DBTranzakcio entries.
 * CreateSavFromTranzakciok places entries into rows keyed by date, cutting valid entries that
 * cross midnight into one piece per day. CreateKorrigaltTranzakcioListMozgasJogcimmel turns such a
 * view into a second view, producing items only on days whose calendar entry has IsMunkanap. Each
 * item there is clipped to the DBMunkaidoSablon time window, to its MozgasJogcimId's own window
 * and NapiMunkaido, and to a daily overall cap. CreateSavItemVendegTranzakciok and
 * _addSavItemVendegTranzakciok apply those limits and add the result. Both builders end with
 * FillAndSort, and the instance methods total the rows.
 */
using TalsaTix.Classes;
using TalsaTix.DatabaseManager;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;

namespace TalsaTix.DatabaseManager.Entities
{
    // service view 
    public class SavVendegTranzakciok : EntityBase
    {
        #region Property
        private DBVendeg _vendeg;
        private List<DBTranzakcio> _listTranzakcio;
        private Dictionary<DateTime, SavRowVendegTranzakciok> _dictSavRow;

        public DBVendeg Vendeg
        {
            get { return _vendeg; }
            set { if (_vendeg != value) { _vendeg = value; OnPropertyChanged("Vendeg"); } }
        }
        public List<DBTranzakcio> ListTranzakcio
        {
            get { return _listTranzakcio; }
            set { if (_listTranzakcio != value) { _listTranzakcio = value; OnPropertyChanged("ListTranzakcio"); } }
        }
        public Dictionary<DateTime, SavRowVendegTranzakciok> DictSavRow
        {
            get { return _dictSavRow; }
            set { if (_dictSavRow != value) { _dictSavRow = value; OnPropertyChanged("DictSavRow"); } }
        }
        /// <summary>
        /// Counts days with at least one item, so empty rows added by FillAndSort are excluded. In
        /// a view built from raw entries, a day holding only invalid items still counts.
        /// </summary>
        public int LedolgozottNapokSzama
        {
            get
            {
                return GetNotEmptyRowCount();
            }
        }

        #endregion

        #region Constructor
        public SavVendegTranzakciok(DBVendeg vendeg)
        {
            Vendeg = vendeg;
            DictSavRow = new Dictionary<DateTime, SavRowVendegTranzakciok>();
            ListTranzakcio = new List<DBTranzakcio>();
        } 
        #endregion

        #region Static methods

        /// <summary>
        /// Static cache keyed by the ARGB value in Szin, shared by every call. It is cleared when
        /// CreateSavFromTranzakciok starts, so items from one build share one Brush per colour.
        /// </summary>
        static Dictionary<int, Brush> _dictBrush = new Dictionary<int, Brush>();

        /// <summary>
        /// Invalid entries go whole into the row of their start date. Valid entries are placed
        /// whole if they start and end on the same day and are split per day otherwise. Every item
        /// keeps the full entry as OriginalTranzakcio, which the corrected view uses to tell the
        /// first day from later days.
        /// </summary>
        public static SavVendegTranzakciok CreateSavFromTranzakciok(DBVendeg vendeg, List<DBTranzakcio> list)
        {
            SavVendegTranzakciok ret = new SavVendegTranzakciok(vendeg);
            ret.ListTranzakcio = list;
            _dictBrush.Clear(); 
            DateTime oldDt = DateTime.MinValue;
            // An empty list yields a view with no rows; FillAndSort is skipped because there would
            // be nothing to fill.
            if(list.Count == 0) return ret;
            foreach (DBTranzakcio tr in list)
            {
                if (tr.IsValid)
                {
                    if (tr.KezdoDatumIdo.Date == tr.VegDatumIdo.Date)
                    {
                        _addSavItemToSav(tr, tr, ret);
                    }
                    else
                    {
                        // split in pieces
                        DateTime kk = tr.KezdoDatumIdo;
                        // Each full-day piece ends at 23:59:59 of its day. Example: 22:00 on day 1
                        // to 02:00 on day 3 gives 22:00 to 23:59:59 on day 1 and 00:00 to 23:59:59
                        // on day 2. After the loop, the last piece is 00:00 to 02:00 on day 3.
                        DateTime vv = new DateTime(kk.Year, kk.Month, kk.Day, 23, 59, 59);
                        while (vv < tr.VegDatumIdo)
                        {
                            DBTranzakcio ct = tr.Copy();
                            ct.KezdoDatumIdo = kk;
                            ct.VegDatumIdo = vv;
                            ct.RefreshIdotartam();
                            _addSavItemToSav(ct, tr, ret);
                            // The next piece starts at midnight of the following day.
                            kk = new DateTime(kk.Year, kk.Month, kk.Day).AddDays(1);
                            vv = new DateTime(kk.Year, kk.Month, kk.Day, 23, 59, 59);
                        }
                        // The final piece only gets a new start; its end is whatever the copy
                        // carries from tr.
                        DBTranzakcio ct2 = tr.Copy();
                        ct2.KezdoDatumIdo = kk;
                        ct2.RefreshIdotartam();
                        _addSavItemToSav(ct2, tr, ret);
                    }
                }
                else
                {
                    // Invalid entries are never split, even when they cross midnight.
                    _addSavItemToSav(tr, tr, ret);
                }
            }
            // Adds empty rows for days without entries between the first and last day, and orders
            // the rows by date.
            ret.FillAndSort();
            return ret;
        }
         
        /// <summary>
        /// Works through svt's rows one day at a time and only reads svt's items. Items are added
        /// to ret inside _addSavItemVendegTranzakciok, and ret shares svt's ListTranzakcio object.
        /// </summary>
        public static SavVendegTranzakciok CreateKorrigaltTranzakcioListMozgasJogcimmel(SavVendegTranzakciok svt, DBMunkaidoSablon ms, ObservableDictionary<DateTime, DBKalendar> odKalendar)
        {
            SavVendegTranzakciok ret = new SavVendegTranzakciok(svt.Vendeg);
            ret.ListTranzakcio = svt.ListTranzakcio;

            // az egyes napokra vonatkozó dictionay:
            Dictionary<short, TimeSpan> _dictNapiMunkaidoMozgasJogcimenkent = new Dictionary<short, TimeSpan>();

            List<SavItemVendegTranzakciok> tempListSavItem = new List<SavItemVendegTranzakciok>();

            foreach (KeyValuePair<DateTime, SavRowVendegTranzakciok> vt in svt.DictSavRow)
            {
                // The per-id totals and the temporary list are reused across days, so they are
                // emptied each day; the NapiMunkaido limits therefore apply per day.
                _dictNapiMunkaidoMozgasJogcimenkent.Clear();
                tempListSavItem.Clear();

                // max nt
                TimeSpan maxNapiMunkaidoOsszesen = new TimeSpan();
                // az aznap számító mozgásjogcímes tételek száma
                int hasznaltMozgasJogcimek = 0;
                // aktualis napi munkaidö
                TimeSpan aktualisNapiMunkaido = new TimeSpan();

                foreach (SavItemVendegTranzakciok si in vt.Value.ListSavItem)
                {
                    // eltüntetni a duplikált 00:00:00-s órákat
                    if (si.Idotartam > TimeSpan.Zero)
                    {
                        // Every id with a positive-duration item gets a zero total here, so
                        // CreateSavItemVendegTranzakciok can index the dictionary without a key
                        // check.
                        if (!_dictNapiMunkaidoMozgasJogcimenkent.ContainsKey(si.MozgasJogcimId))
                            _dictNapiMunkaidoMozgasJogcimenkent.Add(si.MozgasJogcimId, new TimeSpan());
                        // This counts items, not distinct ids: two KILEPES items on one day give
                        // 2. A count above 1 is what enables trimming to the overall cap in
                        // _addSavItemVendegTranzakciok.
                        if (si.MozgasJogcimId == DBMozgasJogcim.KILEPES.Id || ms.ODMozgasJogcim.ContainsKey(si.MozgasJogcimId))
                            hasznaltMozgasJogcimek++;
                    }
                }
                // nem lehet tobb, mint 23:59:59
                maxNapiMunkaidoOsszesen = new TimeSpan(23, 59, 59);
                // a napi felső korlát a mozgásjogcímek legkisebb összesített napi munkaideje
                foreach (short key in _dictNapiMunkaidoMozgasJogcimenkent.Keys)
                {
                    // Only ids present that day and listed in ms.ODMozgasJogcim can lower the cap.
                    // Example: NapiMunkaidoOsszesJogcimmel values of 8h and 6h give a cap of 6h. A
                    // day with no listed ids keeps 23:59:59.
                    if (ms.ODMozgasJogcim.ContainsKey(key))
                    {
                        if (ms.ODMozgasJogcim[key].NapiMunkaidoOsszesJogcimmel < maxNapiMunkaidoOsszesen)
                            maxNapiMunkaidoOsszesen = ms.ODMozgasJogcim[key].NapiMunkaidoOsszesJogcimmel;
                    }
                }

                // Days absent from odKalendar are treated as IsMunkanap false and get no items.
                bool IsMunkanap = false;
                if (odKalendar.ContainsKey(vt.Key))
                    IsMunkanap = odKalendar[vt.Key].IsMunkanap;

                if (IsMunkanap)
                {
                    // exclusions
                    foreach (SavItemVendegTranzakciok si in vt.Value.ListSavItem)
                    {
                        if (si.Idotartam > TimeSpan.Zero)
                        {
                            // Times of day are used because the source view keeps each valid item
                            // inside a single calendar day.
                            TimeSpan start = si.KezdoDatumIdo.TimeOfDay;
                            TimeSpan end = si.VegDatumIdo.TimeOfDay;
                            // With IsEgeszNap, the item keeps its own bounds.
                            if (ms.IsEgeszNap)
                            {
                                // no changes
                                if (end > start)
                                {
                                    SavItemVendegTranzakciok newItem = CreateSavItemVendegTranzakciok(si, start, end, ret, ms,
                                        _dictNapiMunkaidoMozgasJogcimenkent, maxNapiMunkaidoOsszesen, aktualisNapiMunkaido, hasznaltMozgasJogcimek);
                                    if (newItem != null)
                                    {
                                        // aktualisNapiMunkaido is passed by value, so the running
                                        // total only advances here, after an item has actually
                                        // been created.
                                        tempListSavItem.Add(newItem);
                                        // the idotartam of one row
                                        aktualisNapiMunkaido = aktualisNapiMunkaido.Add(newItem.Idotartam);
                                    }
                                }
                            }
                            else
                            {
                                // The window lies inside one day, so the item is intersected with
                                // Kezdet to Veg. Example: window 08:00 to 16:00 and item 06:00 to
                                // 12:00 give 08:00 to 12:00.
                                if (ms.Kezdet < ms.Veg)
                                {
                                    if (ms.Kezdet > start) start = ms.Kezdet;
                                    if (ms.Veg < end) end = ms.Veg;
                                    if (end > start)
                                    {
                                        SavItemVendegTranzakciok newItem = CreateSavItemVendegTranzakciok(si, start, end, ret, ms,
                                            _dictNapiMunkaidoMozgasJogcimenkent, maxNapiMunkaidoOsszesen, aktualisNapiMunkaido, hasznaltMozgasJogcimek);
                                        if (newItem != null)
                                        {
                                            tempListSavItem.Add(newItem);
                                            // the idotartam of one row
                                            aktualisNapiMunkaido = aktualisNapiMunkaido.Add(newItem.Idotartam);
                                        }
                                    }
                                }
                                else
                                {
                                    // Kezdet not before Veg means the window wraps past midnight,
                                    // so two pieces are tried. The first runs from the later of
                                    // start and Kezdet to the item's end. The second runs from the
                                    // item's start to the earlier of end and Veg. Example: window
                                    // 22:00 to 06:00 and item 04:00 to 23:00 give 22:00 to 23:00
                                    // and 04:00 to 06:00.
                                    if (ms.Kezdet > start) start = ms.Kezdet;

                                    if (end > start)
                                    {
                                        SavItemVendegTranzakciok newItem = CreateSavItemVendegTranzakciok(si, start, end, ret, ms,
                                            _dictNapiMunkaidoMozgasJogcimenkent, maxNapiMunkaidoOsszesen, aktualisNapiMunkaido, hasznaltMozgasJogcimek);
                                        if (newItem != null)
                                        {
                                            tempListSavItem.Add(newItem);
                                            // the idotartam of one row
                                            aktualisNapiMunkaido = aktualisNapiMunkaido.Add(newItem.Idotartam);
                                        }
                                    }
                                    // Restores the item's own bounds, because the first piece may
                                    // have moved start.
                                    start = si.KezdoDatumIdo.TimeOfDay;
                                    end = si.VegDatumIdo.TimeOfDay;
                                    if (ms.Veg < end) end = ms.Veg;
                                    if (end > start)
                                    {
                                        SavItemVendegTranzakciok newItem = CreateSavItemVendegTranzakciok(si, start, end, ret, ms,
                                            _dictNapiMunkaidoMozgasJogcimenkent, maxNapiMunkaidoOsszesen, aktualisNapiMunkaido, hasznaltMozgasJogcimek);
                                        if (newItem != null)
                                        {
                                            tempListSavItem.Add(newItem);
                                            // the idotartam of one row
                                            aktualisNapiMunkaido = aktualisNapiMunkaido.Add(newItem.Idotartam);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Gap filling and ordering run once, after all days have been processed.
            ret.FillAndSort();
            return ret;
        }

        /// <summary>
        /// Returns the added item, or null when the piece is excluded. For an id listed in ms,
        /// IsMaSzamit off drops pieces on the OriginalTranzakcio start day, and IsHolnaptolSzamit
        /// off drops pieces on later days; with both off, every piece is dropped. KILEPES pieces
        /// then go straight to _addSavItemVendegTranzakciok. Unlisted ids are dropped, and the rest
        /// are first clipped to their own window and NapiMunkaido. start and end are value copies,
        /// so clipping here leaves the caller's values unchanged.
        /// </summary>
        public static SavItemVendegTranzakciok CreateSavItemVendegTranzakciok(SavItemVendegTranzakciok si, TimeSpan start, TimeSpan end, SavVendegTranzakciok entity, DBMunkaidoSablon ms, Dictionary<short, TimeSpan> _dictNapiMunkaidoMozgasJogcimenkent, TimeSpan maxNapiMunkaidoOsszesen, TimeSpan aktualisNapiMunkaido, int hasznaltMozgasJogcimek)
        {
            // mai számít
            if (ms.ODMozgasJogcim.ContainsKey(si.MozgasJogcimId) && !ms.ODMozgasJogcim[si.MozgasJogcimId].IsMaSzamit)
            {
                // OriginalTranzakcio is the whole entry from before the midnight split, so this
                // compares the piece's day with the day the entry began.
                if (si.KezdoDatumIdo.Date == si.OriginalTranzakcio.KezdoDatumIdo.Date)
                {
                    return null;
                }
            }
            // holnaptol számít
            if (ms.ODMozgasJogcim.ContainsKey(si.MozgasJogcimId) && !ms.ODMozgasJogcim[si.MozgasJogcimId].IsHolnaptolSzamit)
            {
                if (si.KezdoDatumIdo.Date > si.OriginalTranzakcio.KezdoDatumIdo.Date)
                {
                    return null;
                }
            }

            // 100% kilépés
            if (si.MozgasJogcimId == DBMozgasJogcim.KILEPES.Id)
            {
                return _addSavItemVendegTranzakciok(si, start, end, entity, ms,
                                                    _dictNapiMunkaidoMozgasJogcimenkent, maxNapiMunkaidoOsszesen, aktualisNapiMunkaido, hasznaltMozgasJogcimek);
            }
            else
            {
                if (ms.ODMozgasJogcim.ContainsKey(si.MozgasJogcimId))
                {
                    DBMozgasJogcim mj = ms.ODMozgasJogcim[si.MozgasJogcimId];

                    // a napi munkaidő már betelt
                    if (_dictNapiMunkaidoMozgasJogcimenkent[si.MozgasJogcimId] >= ms.ODMozgasJogcim[si.MozgasJogcimId].NapiMunkaido)
                    {
                        return null;
                    }

                    // mjcimtol napiidős
                    if (mj.IsEgeszNap)
                    {

                    }
                    else
                    {
                        // The id's own window is applied only when it lies within one day. A
                        // wrapping window, like IsEgeszNap, leaves the piece unchanged.
                        if (mj.Kezdet < mj.Veg)
                        {
                            if (mj.Kezdet > start) start = mj.Kezdet;
                            if (mj.Veg < end) end = mj.Veg;
                        }
                    }   // mjcimtol napiidos


                    if (end > start)
                    {
                        TimeSpan newTime = end - start;
                        // Trims the piece so the id's daily total reaches NapiMunkaido without
                        // exceeding it. Example: limit 8h with 6h already counted turns a 09:00 to
                        // 13:00 piece into 09:00 to 11:00.
                        if (_dictNapiMunkaidoMozgasJogcimenkent[si.MozgasJogcimId].Add(newTime) > ms.ODMozgasJogcim[si.MozgasJogcimId].NapiMunkaido)
                        {
                            newTime = ms.ODMozgasJogcim[si.MozgasJogcimId].NapiMunkaido - _dictNapiMunkaidoMozgasJogcimenkent[si.MozgasJogcimId];
                            end = start.Add(newTime);
                        }
                        return _addSavItemVendegTranzakciok(si, start, end, entity, ms,
                                                            _dictNapiMunkaidoMozgasJogcimenkent, maxNapiMunkaidoOsszesen, aktualisNapiMunkaido, hasznaltMozgasJogcimek);
                    }
                    else
                    {
                        return null;
                    }

                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Builds the corrected item and adds it to entity. Returns null once the running day total
        /// has reached maxNapiMunkaidoOsszesen.
        /// </summary>
        private static SavItemVendegTranzakciok _addSavItemVendegTranzakciok(SavItemVendegTranzakciok si, TimeSpan start, TimeSpan end, SavVendegTranzakciok entity, DBMunkaidoSablon ms, Dictionary<short, TimeSpan> _dictNapiMunkaidoMozgasJogcimenkent, TimeSpan maxNapiMunkaidoOsszesen, TimeSpan aktualisNapiMunkaido, int hasznaltMozgasJogcimek)
        {
            // abba hagyjuk, mert elertuk a cap-ot 
            if (aktualisNapiMunkaido >= maxNapiMunkaidoOsszesen)
                return null;

            // ha tobb van benne, mint a cap: CSÖKKENTÉS
            if (hasznaltMozgasJogcimek > 1)
            {
                // Trimming to the overall cap only happens when the day has more than one counted
                // item. Example: cap 6h with 5h used cuts a 2h piece to 1h.
                TimeSpan newTime = end - start;
                if (aktualisNapiMunkaido.Add(newTime) > maxNapiMunkaidoOsszesen)
                {
                    newTime = maxNapiMunkaidoOsszesen - aktualisNapiMunkaido;
                    end = start.Add(newTime);
                }
            }



            SavItemVendegTranzakciok siv = new SavItemVendegTranzakciok();
            // The bounds are the source item's date plus the clipped times of day, so the new item
            // lands in the same day row as its source.
            siv.KezdoDatumIdo = si.KezdoDatumIdo.Date.Add(start);
            siv.VegDatumIdo = si.KezdoDatumIdo.Date.Add(end);
            siv.MozgasJogcimId = si.MozgasJogcimId;
            siv.MozgasJogcimNev = si.MozgasJogcimNev;
            siv.Szin = si.Szin;
            // Clone gives each corrected item its own Brush instance instead of the shared cached
            // one.
            siv.Brush = si.Brush.Clone();
            siv.Tranzakcio = si.Tranzakcio;

            // AddSavItem creates the day row on first use.
            entity.AddSavItem(siv);

            // Adds the duration actually kept, after any trimming, to the id's daily total. The
            // key was registered in the caller's first pass over the day.
            _dictNapiMunkaidoMozgasJogcimenkent[si.MozgasJogcimId] =
                _dictNapiMunkaidoMozgasJogcimenkent[si.MozgasJogcimId].Add(siv.VegDatumIdo.TimeOfDay - siv.KezdoDatumIdo.TimeOfDay);
            return siv;
        }

        /// <summary>
        /// Files the item under tr's start date, which for a split piece is that piece's own day.
        /// </summary>
        private static void _addSavItemToSav(DBTranzakcio tr, DBTranzakcio originalTranzakcio, SavVendegTranzakciok s)
        {
            SavItemVendegTranzakciok si = _createSavItemFromTranzakcio(tr, originalTranzakcio);
            if (!s.DictSavRow.ContainsKey(tr.KezdoDatumIdo.Date))
                s.DictSavRow.Add(tr.KezdoDatumIdo.Date, new SavRowVendegTranzakciok(tr.KezdoDatumIdo.Date));
            s.DictSavRow[tr.KezdoDatumIdo.Date].AddSavItem(si);
        }
        /// <summary>
        /// tr is the piece that is shown, and originalTranzakcio is the entry it came from; they
        /// are the same object when nothing was split. Brushes come from the static cache, which
        /// creates one brush per colour per build.
        /// </summary>
        private static SavItemVendegTranzakciok _createSavItemFromTranzakcio(DBTranzakcio tr, DBTranzakcio originalTranzakcio)
        {
            SavItemVendegTranzakciok ret = new SavItemVendegTranzakciok();
            ret.Tranzakcio = tr;
            ret.OriginalTranzakcio = originalTranzakcio;
            ret.KezdoDatumIdo = tr.KezdoDatumIdo;
            ret.VegDatumIdo = tr.VegDatumIdo;
            ret.MozgasJogcimId = tr.MozgasJogcimId;
            ret.MozgasJogcimNev = tr.MozgasJogcimNev;
            ret.Szin = tr.MozgasJogcimSzin;
            if (!_dictBrush.ContainsKey(ret.Szin))
            {
                Brush b = ImageProcessing.CreateBrushFromARGB(ret.Szin);
                _dictBrush.Add(ret.Szin, b);
            }
            ret.Brush = _dictBrush[ret.Szin];
            return ret;
        }
        #endregion
        #region Methods

        /// <summary>
        /// Files the item under its start date, creating the row if it does not exist.
        /// </summary>
        public void AddSavItem(SavItemVendegTranzakciok si)
        {
            if (!DictSavRow.ContainsKey(si.KezdoDatumIdo.Date))
                DictSavRow.Add(si.KezdoDatumIdo.Date, new SavRowVendegTranzakciok(si.KezdoDatumIdo.Date));
            DictSavRow[si.KezdoDatumIdo.Date].AddSavItem(si);
        }

        public TimeSpan GetSumIdotartam()
        {
            TimeSpan ret = new TimeSpan();
            foreach (SavRowVendegTranzakciok srvt in DictSavRow.Values)
            {
                TimeSpan ts = srvt.GetSumIdotartam();
                ret = ret.Add(ts);
            }
            return ret;
        }
        /// <summary>
        /// Counts all items, invalid ones included.
        /// </summary>
        public int GetItemCount()
        {
            int c = 0;
            foreach (SavRowVendegTranzakciok srvt in DictSavRow.Values)
            {
                c += srvt.GetItemCount();
            }
            return c;
        }
        public int GetValidItemCount()
        {
            int c = 0;
            foreach (SavRowVendegTranzakciok srvt in DictSavRow.Values)
            {
                c += srvt.GetValidItemCount();
            }
            return c;
        }
        /// <summary>
        /// Counts source entries, not items. A valid entry split over three days counts once here
        /// and three times in GetItemCount.
        /// </summary>
        public int GetValidTranzakcioCount()
        {
            int c = 0;
            foreach (DBTranzakcio dbt in ListTranzakcio)
            {
                if (dbt.IsValid) c++;
            }
            return c;
        }
        public int GetNotEmptyRowCount()
        {
            int c = 0;
            foreach (SavRowVendegTranzakciok srvt in DictSavRow.Values)
            {
                if (srvt.ListSavItem.Count > 0) c++;
            }
            return c;
        }
        /// <summary>
        /// Adds empty rows for missing days from the first key to the last key in enumeration
        /// order. It then reinserts all keys in ascending order into a new dictionary, which also
        /// raises the DictSavRow change notification.
        /// </summary>
        public void FillAndSort()
        {
            // Add empty days
            if (DictSavRow.Count > 0)
            {
                DateTime firstT = DictSavRow.Keys.First();
                DateTime lastT = DictSavRow.Keys.Last();
                for (DateTime dt = firstT; dt < lastT; dt = dt.AddDays(1))
                {
                    if (!DictSavRow.ContainsKey(dt))
                    {
                        DictSavRow.Add(dt, new SavRowVendegTranzakciok(dt.Date));
                    }
                }
            }

            List<DateTime> lsKeys = DictSavRow.Keys.ToList();
            lsKeys.Sort();
            Dictionary<DateTime, SavRowVendegTranzakciok> dictTempsav = new Dictionary<DateTime, SavRowVendegTranzakciok>();
            foreach (DateTime key in lsKeys)
            {
                dictTempsav.Add(key, DictSavRow[key]);
            }
            DictSavRow = dictTempsav;
        }
        #endregion
    }
}
