/*
 * Merges two SavVendegTranzakciok views of one Vendeg into a single table keyed by day, where each
 * day row holds the first view's items and the second view's items in separate lists. The
 * constructor sends every item of s through AddSavItem and every item of sk through
 * AddSavItemKorrigalt; both create the day row on first use. It then calls FillAndSort, which adds
 * empty rows for missing days and rebuilds the table in ascending date order. GetSumIdotartam and
 * GetSumIdotartamKorrigalt total one list or the other across all rows.
 */
using TalsaTix.Classes;
using TalsaTix.DatabaseManager;
using System;
using System.Collections.Generic;
using System.Linq;
namespace TalsaTix.DatabaseManager.Entities
{
    public class SavKorrigaltMunkaido : EntityBase
    {
        private DBVendeg _vendeg;
        private List<DBTranzakcio> _listTranzakcio;
        /// <summary>
        /// Keyed by the midnight date of each item's KezdoDatumIdo, so all items starting on the
        /// same day share one row.
        /// </summary>
        private Dictionary<DateTime, SavRowKorrigaltMunkaido> _dictSavRow;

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
        public Dictionary<DateTime, SavRowKorrigaltMunkaido> DictSavRow
        {
            get { return _dictSavRow; }
            set { if (_dictSavRow != value) { _dictSavRow = value; OnPropertyChanged("DictSavRow"); } }
        }
        public SavKorrigaltMunkaido(DBVendeg vendeg, SavVendegTranzakciok s, SavVendegTranzakciok sk)
        {
            Vendeg = vendeg;
            DictSavRow = new Dictionary<DateTime, SavRowKorrigaltMunkaido>();
            // Shares s's list object rather than building a new one, so GetValidTranzakcioCount
            // counts the same DBTranzakcio entries as s does.
            ListTranzakcio = s.ListTranzakcio;
            foreach (var row in s.DictSavRow.Values)
            {
                foreach (var item in row.ListSavItem)
                {
                    AddSavItem(item);
                }
            }
            foreach (var row in sk.DictSavRow.Values)
            {
                foreach (var item in row.ListSavItem)
                {
                    AddSavItemKorrigalt(item);
                    // This reassigns Brush on sk's own item objects, so the change is also visible
                    // anywhere sk itself is shown.
                    item.Brush = System.Windows.Media.Brushes.Black;
                }
            }

            // Runs after both loops, because gap filling and ordering only see rows that already
            // exist.
            FillAndSort();
        }
        #region Methods

        public void AddSavItem(SavItemVendegTranzakciok si)
        {
            if (!DictSavRow.ContainsKey(si.KezdoDatumIdo.Date))
                DictSavRow.Add(si.KezdoDatumIdo.Date, new SavRowKorrigaltMunkaido(si.KezdoDatumIdo.Date));
            DictSavRow[si.KezdoDatumIdo.Date].AddSavItem(si);
        }
        public void AddSavItemKorrigalt(SavItemVendegTranzakciok si)
        {
            if (!DictSavRow.ContainsKey(si.KezdoDatumIdo.Date))
                DictSavRow.Add(si.KezdoDatumIdo.Date, new SavRowKorrigaltMunkaido(si.KezdoDatumIdo.Date));
            DictSavRow[si.KezdoDatumIdo.Date].AddSavItemKorrigalt(si);
        }
        public TimeSpan GetSumIdotartam()
        {
            TimeSpan ts = new TimeSpan();
            foreach (SavRowKorrigaltMunkaido srvt in DictSavRow.Values)
            {
                TimeSpan ts2 = srvt.GetSumIdotartam();
                ts = ts.Add(ts2);
            }
            return ts;
        }
        public TimeSpan GetSumIdotartamKorrigalt()
        {
            TimeSpan ts = new TimeSpan();
            foreach (SavRowKorrigaltMunkaido srvt in DictSavRow.Values)
            {
                TimeSpan ts2 = srvt.GetSumIdotartamKorrigalt();
                ts = ts.Add(ts2);
            }
            return ts;
        }
        /// <summary>
        /// Counts source DBTranzakcio entries, not items, so an entry split over several days
        /// counts once.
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
        /// <summary>
        /// Adds an empty row for each missing day, from the first key to the last key in
        /// enumeration order. It then inserts the keys in ascending order into a new dictionary.
        /// Example: keys day 1 and day 4 gain rows for day 2 and day 3. An empty table stays empty,
        /// and the new dictionary raises the DictSavRow change notification.
        /// </summary>
        public void FillAndSort()
        {
            // Add empty days
            if (DictSavRow.Count > 0)
            {
                DateTime firstT = DictSavRow.Keys.First();
                DateTime lastT = DictSavRow.Keys.Last();
                // Keys are midnight dates, so whole-day steps land exactly on existing keys. The
                // loop stops before lastT, which already exists.
                for (DateTime dt = firstT; dt < lastT; dt = dt.AddDays(1))
                {
                    if (!DictSavRow.ContainsKey(dt))
                    {
                        DictSavRow.Add(dt, new SavRowKorrigaltMunkaido(dt.Date));
                    }
                }
            }

            List<DateTime> lsKeys = DictSavRow.Keys.ToList();
            lsKeys.Sort();
            Dictionary<DateTime, SavRowKorrigaltMunkaido> dictTempsav = new Dictionary<DateTime, SavRowKorrigaltMunkaido>();
            foreach (DateTime key in lsKeys)
            {
                dictTempsav.Add(key, DictSavRow[key]);
            }
            DictSavRow = dictTempsav;
        }
        #endregion
    }
}
