/*
 * Carries the criteria for a transaction search. It holds a from date and a to date, each paired
 * with a separate time of day, and lists of DBKartya and DBVendeg entries. The constructor fills
 * in a default window covering the last twelve months, with times spanning a whole day, and starts
 * both lists empty so callers can add to them at once. Each setter raises PropertyChanged only
 * when the value changes. Nothing here merges a date with its time or checks that the start comes
 * before the end.
 */
using System;
using System.Collections.Generic;
using TalsaTix.Classes;
namespace TalsaTix.DatabaseManager.Entities
{
    public class TranzakcioFilter : EntityBase
    {
        private DateTime _mettolDatum;
        private TimeSpan _mettolIdo;
        private DateTime _meddigDatum;
        private TimeSpan _meddigIdo;

        private List<DBKartya> _listKartya;
        private List<DBVendeg> _listVendeg;
        public TranzakcioFilter()
        {
            // DateTime.Now keeps the current time of day in both default dates, separate from
            // MettolIdo and MeddigIdo. AddMonths(-12) clamps the day to the length of the target
            // month.
            MettolDatum = DateTime.Now.AddMonths(-12);
            MettolIdo = new TimeSpan(0, 0, 0);
            MeddigDatum = DateTime.Now;
            // 23:59:59 makes the default end reach the last full second of MeddigDatum's day.
            MeddigIdo = new TimeSpan(23, 59, 59);
            ListKartya = new List<DBKartya>();
            ListVendeg = new List<DBVendeg>();
        }
        public DateTime MettolDatum
        {
            get { return _mettolDatum; }
            set
            {
                if (value != _mettolDatum)
                {
                    _mettolDatum = value;
                    OnPropertyChanged("MettolDatum");
                }
            }
        }
        public TimeSpan MettolIdo
        {
            get { return _mettolIdo; }
            set
            {
                if (value != _mettolIdo)
                {
                    _mettolIdo = value;
                    OnPropertyChanged("MettolIdo");
                }
            }
        }
        public DateTime MeddigDatum
        {
            get { return _meddigDatum; }
            set
            {
                if (value != _meddigDatum)
                {
                    _meddigDatum = value;
                    OnPropertyChanged("MeddigDatum");
                }
            }

        }
        public TimeSpan MeddigIdo
        {
            get { return _meddigIdo; }
            set
            {
                if (value != _meddigIdo)
                {
                    _meddigIdo = value;
                    OnPropertyChanged("MeddigIdo");
                }
            }
        }
        public List<DBKartya> ListKartya
        {
            get { return _listKartya; }
            set
            {
                if (value != _listKartya)
                {
                    _listKartya = value;
                    OnPropertyChanged("ListKartya");
                }
            }

        }
        public List<DBVendeg> ListVendeg
        {
            get { return _listVendeg; }
            set
            {
                if (value != _listVendeg)
                {
                    _listVendeg = value;
                    OnPropertyChanged("ListVendeg");
                }
            }

        }


    }
}
