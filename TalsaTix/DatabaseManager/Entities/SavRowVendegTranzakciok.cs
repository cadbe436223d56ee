/*
 * Holds one day's SavItemVendegTranzakciok in insertion order and reports their total Idotartam,
 * item count and IsValid count. Null items are ignored on add, and an empty row totals zero.
 */
using TalsaTix.Classes;
using System;
using System.Collections.Generic;
namespace TalsaTix.DatabaseManager.Entities
{
    public class SavRowVendegTranzakciok : EntityBase
    {
        #region Property

        private DateTime _datum;
        private List<SavItemVendegTranzakciok> _listSavItem;

        #region Notify property
        public DateTime Datum
        {
            get { return _datum; }
            set { if (_datum != value) { _datum = value; OnPropertyChanged("Datum"); } }
        }

        /// <summary>
        /// Two-digit month and day joined by a literal dot, for example 03.07 for month 3, day 7.
        /// </summary>
        public string DatumHonapNap
        {
            get
            {
                return Datum.ToString("MM.dd");
            }
        }
        public List<SavItemVendegTranzakciok> ListSavItem
        {
            get { return _listSavItem; }
            set { if (_listSavItem != value) { _listSavItem = value; OnPropertyChanged("ListSavItem"); } }
        }
        #endregion

        #endregion

        #region Constructors

        public SavRowVendegTranzakciok(DateTime datum)
        {
            Datum = datum;
            ListSavItem = new List<SavItemVendegTranzakciok>();
        }
        #endregion

        #region Methods

        public void AddSavItem(SavItemVendegTranzakciok si)
        {
            if (si == null) return;
            ListSavItem.Add(si);
        }
        public TimeSpan GetSumIdotartam()
        {
            TimeSpan ret = new TimeSpan();
            foreach (SavItemVendegTranzakciok item in ListSavItem)
            {
                ret = ret.Add(item.Idotartam);
            }
            return ret;
        }

        public int GetItemCount()
        {
            return ListSavItem.Count;
        }

        /// <summary>
        /// Can be lower than GetItemCount, because invalid entries are stored as items too.
        /// </summary>
        public int GetValidItemCount()
        {
            int ret = 0;
            foreach (var item in ListSavItem)
            {
                if (item.IsValid) ret++;
            }
            return ret;
        } 
        #endregion
    }
}
