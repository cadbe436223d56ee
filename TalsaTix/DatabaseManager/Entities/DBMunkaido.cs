/*
 * Holds a worked-time summary for one DBVendeg: days, decimal hours with an hours-and-minutes
 * text, and the related DBTranzakcio list. MunkaidoFilter holds date and time-of-day bounds plus
 * DBVendegCsoport and DBKartya lists, and its setters raise change notifications.
 */
using System;
using System.Collections.Generic;

namespace TalsaTix.DatabaseManager.Entities
{
    public class DBMunkaido : TalsaTix.Classes.EntityBase
    {
        public DBMunkaido()
        {
            // Both start non-null, so ToString and code that adds transactions need no null check.
            Vendeg = new DBVendeg();
            ListTranzakcio = new List<DBTranzakcio>();
        }

        #region properties

        public DBVendeg Vendeg { get; set; }
        public int LedolgozottNapokSzama { get; set; }
        public double LedolgozottOrakSzama { get; set; }
        /// <summary>
        /// Splits decimal hours into whole hours and minutes, both truncated: 7.75 gives hora 7,
        /// percTort 0.75, perc 45 and "07ó 45p", while 12.5 gives "12ó 30p".
        /// </summary>
        public String LedolgozottOrakSzamaString
        {
            get
            {
                int hora = (int)Math.Truncate(LedolgozottOrakSzama);
                double percTort = LedolgozottOrakSzama - hora;
                int perc = (int)(percTort * 60);

                if (hora < 10)
                    return String.Format("{0}ó {1}p", hora.ToString("D2"), perc.ToString("D2"));

                return String.Format("{0}ó {1}p", hora.ToString(), perc.ToString("D2"));
            }
        }

        public List<DBTranzakcio> ListTranzakcio { get; set; }
        #endregion properties

        public override string ToString()
        {
            // The text of a DBMunkaido is the text of its Vendeg.
            return Vendeg.ToString();
        }
    }

    public class MunkaidoFilter : TalsaTix.Classes.EntityBase
    {
        public MunkaidoFilter()
        {
            // Both dates default to DateTime.Now, including the current time of day; the
            // time-of-day bounds are kept separately, as 00:00:00 in MettolIdo and 23:59:59 in
            // MeddigIdo.
            MettolDatum = DateTime.Now;
            MettolIdo = new TimeSpan(0, 0, 0);
            MeddigDatum = DateTime.Now;
            MeddigIdo = new TimeSpan(23, 59, 59);
            ListVendegCsoport = new List<DBVendegCsoport>();
            ListKartya = new List<DBKartya>();
        }

        #region properties
        DateTime _mettolDatum;
        public DateTime MettolDatum
        {
            get { return _mettolDatum; }
            // Every setter raises OnPropertyChanged only when the value differs. For the two lists
            // this is a reference comparison, so adding to the existing list raises nothing.
            set { if (value != _mettolDatum) { _mettolDatum = value; OnPropertyChanged("MettolDatum"); } }
        }

        TimeSpan _mettolIdo;
        public TimeSpan MettolIdo
        {
            get { return _mettolIdo; }
            set { if (value != _mettolIdo) { _mettolIdo = value; OnPropertyChanged("MettolIdo"); } }
        }

        DateTime _meddigDatum;
        public DateTime MeddigDatum
        {
            get { return _meddigDatum; }
            set { if (value != _meddigDatum) { _meddigDatum = value; OnPropertyChanged("MeddigDatum"); } }
        }

        TimeSpan _meddigIdo;
        public TimeSpan MeddigIdo
        {
            get { return _meddigIdo; }
            set { if (value != _meddigIdo) { _meddigIdo = value; OnPropertyChanged("MeddigIdo"); } }
        }

        List<DBVendegCsoport> _listVendegCsoport;
        public List<DBVendegCsoport> ListVendegCsoport
        {
            get { return _listVendegCsoport; }
            set { if(value != _listVendegCsoport) {_listVendegCsoport = value; OnPropertyChanged("ListVendegCsoport"); } }
        }

        List<DBKartya> _listKartya;
        public List<DBKartya> ListKartya
        {
            get { return _listKartya; }
            set { if (value != _listKartya) { _listKartya = value; OnPropertyChanged("ListKartya"); } }
        }

        #endregion properties
    }
}
