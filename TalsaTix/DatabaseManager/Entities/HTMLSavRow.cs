/*
 * Groups HTMLSavItem segments under one date and totals their duration. OsszesitettIdo walks
 * ListSavItem on every read and adds the Idotartam of items whose ItemType is
 * HTMLSavItem.ValidItem. Nothing is cached, so changes to the list or its items show up on the
 * next read.
 */
using System;
using System.Collections.Generic;
using TalsaTix.Classes;
namespace TalsaTix.DatabaseManager.Entities
{
    public class HTMLSavRow : EntityBase
    {
        private DateTime _datum;

        private List<HTMLSavItem> _listSavItem;

        public HTMLSavRow() {

            // Starting with an empty list lets OsszesitettIdo iterate at once. An empty list sums
            // to TimeSpan.Zero.
            ListSavItem = new List<HTMLSavItem>();
        }
        #region Properties
        public DateTime Datum
        {
            get { return _datum; }
            set
            {
                if (_datum != value)
                {
                    _datum = value;

                    OnPropertyChanged("Datum");
                }
            }
        }
        public string DatumString
        {
            // Gives the month before the day, both as two digits with a dot between them and no
            // year.
            get { return Datum.ToString("MM.dd"); }
        }
        public List<HTMLSavItem> ListSavItem
        {
            get { return _listSavItem; }
            set
            {
                if (_listSavItem != value)
                {
                    _listSavItem = value;

                    OnPropertyChanged("ListSavItem");
                }
            }
        }
        #endregion Properties

        public TimeSpan OsszesitettIdo 
        {
            get 
            {
                TimeSpan o = new TimeSpan();
                foreach(var i in ListSavItem)
                {
                    // For example, valid items of 1:00 and 0:30 plus an InvalidItem of 2:00 give a
                    // total of 1:30.
                    if (i.ItemType == HTMLSavItem.ValidItem)
                        o += i.Idotartam;
                }
                return o;
            }
        }
        public string OsszesitettIdoString
        {
            get { return OsszesitettIdo.ToString(""); }
        }
    }
}
