/*
 * Holds one line of the monthly report: a DBVendeg reference, a count of distinct days, and a
 * distance in metres that is also shown in kilometres. Days are gathered through
 * AddVezetettMunkanap into a private date list that keeps the count in step. LoadFromXml and
 * SaveToXml move only the count and the distance to and from one XML element; the date list itself
 * is not stored.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using TalsaTix.Classes;
using TalsaTix.Database;
using TalsaTix.Interfaces;
using TalsaTix.Xml;

namespace TalsaTix.DatabaseManager.Entities
{
    public class DBKimutatasVendegKullancs3NSHaviItem : EntityBase, IRekord
    {
        public static string XML_NODE_NAME = "ITEM";

        private uint _id;
        private DBVendeg _vendeg;
        /// <summary>
        /// Distinct calendar dates with the time part stripped; its size becomes
        /// VezetettMunkanapokSzama.
        /// </summary>
        private List<DateTime> ListVezetettMunkanapok;
        private int _vezetettMunkanapokSzama;
        private int _megtettUtMeter;
        
        public DBKimutatasVendegKullancs3NSHaviItem()
        {
            // Vendeg is created up front because LoadFromXml writes into its Id and Nev.
            this.Vendeg = new DBVendeg();
            this.ListVezetettMunkanapok = new List<DateTime>();
        }

        public DBKimutatasVendegKullancs3NSHaviItem(DataRow dr) : this()
        {
        }

        public uint Id
        {
            get
            {
                return _id;
            }

            set
            {
                if (_id != value)
                {
                    _id = value;
                    OnPropertyChanged("Id");
                }
            }
        }

        public DBVendeg Vendeg
        {
            get
            {
                return _vendeg;
            }

            set
            {
                if (_vendeg != value)
                {
                    _vendeg = value;
                    OnPropertyChanged("Vendeg");
                }
            }
        }

        public int VezetettMunkanapokSzama
        {
            get
            {
                return _vezetettMunkanapokSzama;
            }

            set
            {
                if (_vezetettMunkanapokSzama != value)
                {
                    _vezetettMunkanapokSzama = value;
                    OnPropertyChanged("VezetettMunkanapokSzama");
                }
            }
        }

        public int MegtettUtMeter
        {
            get
            {
                return _megtettUtMeter;
            }

            // This setter raises no change notification, so assigning it does not refresh bindings
            // to MegtettUtMeter, MegtettUt or MegtettUtString.
            set
            {
                if (_megtettUtMeter != value)
                {
                    _megtettUtMeter = value;
                }
            }
        }

        public Double MegtettUt
        {
            get
            {
                // Converts metres to kilometres with a floating-point divide; for example, 12500
                // gives 12.5.
                return MegtettUtMeter / 1000.0;
            }
        }

        public string MegtettUtString
        {
            get
            {
                // Shows up to two decimals and drops trailing zeros: 12500 m shows as 12.5 and
                // 12000 m as 12.
                return MegtettUt.ToString("0.##");
            }
        }

        public string VendegNev
        {
            get
            {
                return Vendeg.Nev;
            }
        }

        public void AddVezetettMunkanap(DateTime tol, DateTime ig)
        {
            // Steps one day at a time from tol to ig inclusive, comparing dates only, so 22:00 on
            // one day to 06:00 two days later adds three dates; if ig falls on an earlier date
            // than tol, nothing is added.
            for (DateTime t = tol; t.Date <= ig.Date; t = t.AddDays(1))
            {
                // The Contains check means repeated or overlapping ranges count each date once.
                if (!this.ListVezetettMunkanapok.Contains(t.Date))
                    this.ListVezetettMunkanapok.Add(t.Date);
            }

            // The count is replaced by the list size, so a count set by LoadFromXml is overwritten
            // on the next call.
            this.VezetettMunkanapokSzama = this.ListVezetettMunkanapok.Count;
        }

        public void SetIdFromRow(DataRow dr)
        {
            Id = UInt32.Parse(dr["ID"].ToString());
        }

        public string ToStringAll()
        {
            StringBuilder str = new StringBuilder();

            str.Append(string.Format("Id: {0}, ", Id));

            return str.ToString();
        }

        #region XML

        public void LoadFromXml(XmlExtendedElement element)
        {
            // Missing attributes default to 0 or an empty string; MEGTETT_UT holds metres,
            // matching MegtettUtMeter.
            Vendeg.Id = int.Parse(XmlExtendedDocument.CheckAttribute(element, "VENDEG_ID", "0"));
            Vendeg.Nev = XmlExtendedDocument.CheckAttribute(element, "VENDEG_NEV", "");
            VezetettMunkanapokSzama = int.Parse(XmlExtendedDocument.CheckAttribute(element, "VEZETETT_MUNKANAPOK_SZAMA", "0"));
            MegtettUtMeter = int.Parse(XmlExtendedDocument.CheckAttribute(element, "MEGTETT_UT", "0"));
        }

        public void SaveToXml(XmlExtendedElement parent)
        {
            XmlExtendedElement element = parent.AddNodeWithPath(string.Format("{0}[new()]", XML_NODE_NAME)) as XmlExtendedElement;

            element.AddNodeWithPath("@VENDEG_ID", Vendeg.Id);
            element.AddNodeWithPath("@VENDEG_NEV", Vendeg.Nev);
            element.AddNodeWithPath("@VEZETETT_MUNKANAPOK_SZAMA", VezetettMunkanapokSzama);
            element.AddNodeWithPath("@MEGTETT_UT", MegtettUtMeter);
        }
        #endregion

        /// <summary>
        /// Widens the uint Id to long for IRekord.
        /// </summary>
        public long GetId()
        {
            return Id;
        }
    }
}
