/*
 * Holds one day's SavItemVendegTranzakciok in two independent lists: the plain items and the
 * Korrigalt items. The two Add methods append in call order and ignore null. The two GetSum
 * methods total each list separately, and an empty list sums to zero.
 */
using TalsaTix.Classes;
using TalsaTix.DatabaseManager;
using System;
using System.Collections.Generic;
namespace TalsaTix.DatabaseManager.Entities
{
    public class SavRowKorrigaltMunkaido : EntityBase
    {
        #region Property

        private DateTime _datum;
        private List<SavItemVendegTranzakciok> _listSavItem;
        private List<SavItemVendegTranzakciok> _listSavItemKorrigalt;

        #region Notify property
        public DateTime Datum
        {
            get { return _datum; }
            set { if (_datum != value) { _datum = value; OnPropertyChanged("Datum"); } }
        }

        /// <summary>
        /// Two-digit month and day joined by a literal dot; month 3, day 7 gives 03.07.
        /// </summary>
        public string DatumHonapNap
        {
            get
            {
                return this.Datum.ToString("MM.dd");
            }
        }
        public List<SavItemVendegTranzakciok> ListSavItem
        {
            get { return _listSavItem; }
            set { if (_listSavItem != value) { _listSavItem = value; OnPropertyChanged("ListSavItem"); } }
        }
        public List<SavItemVendegTranzakciok> ListSavItemKorrigalt
        {
            get { return _listSavItemKorrigalt; }
            set { if (_listSavItemKorrigalt != value) { _listSavItemKorrigalt = value; OnPropertyChanged("ListSavItemKorrigalt"); } }
        } 
        #endregion

        #endregion

        #region Constructors

        /// <summary>
        /// Both lists start empty, so the Add and GetSum methods never meet a null list.
        /// </summary>
        public SavRowKorrigaltMunkaido(DateTime datum)
        {
            Datum = datum;
            ListSavItem = new List<SavItemVendegTranzakciok>();
            ListSavItemKorrigalt = new List<SavItemVendegTranzakciok>();
        }
        #endregion

        #region Methods

        public void AddSavItem(SavItemVendegTranzakciok si)
        {
            if (si == null) return;
            ListSavItem.Add(si);
        }
        public void AddSavItemKorrigalt(SavItemVendegTranzakciok si)
        {
            if (si == null) return;
            ListSavItemKorrigalt.Add(si);
        }
        /// <summary>
        /// Adds Idotartam over ListSavItem only; the Korrigalt items are totalled by the next
        /// method.
        /// </summary>
        public TimeSpan GetSumIdotartam()
        {
            TimeSpan ret = new TimeSpan();
            foreach (SavItemVendegTranzakciok item in ListSavItem)
            {
                ret = ret.Add(item.Idotartam);
            }
            return ret;
        }
        public TimeSpan GetSumIdotartamKorrigalt()
        {
            TimeSpan ret = new TimeSpan();
            foreach (SavItemVendegTranzakciok item in ListSavItemKorrigalt)
            {
                ret = ret.Add(item.Idotartam);
            }
            return ret;
        }
        #endregion
    }
}
