using System;

using TalsaTix.Classes;
using TalsaTix.Xml;

namespace TalsaTix.DatabaseManager.Entities
{
    /// <summary>
    /// A kereséshez használható szűrés objektum
    /// </summary>
    public class FilterDateTime : EntityBase
    {

        #region Konstanták, statikus értékek

        /// <summary>
        /// XML csomópont név
        /// </summary>
        public const string XML_NODE_NAME = "FILTER_DATE_TIME";

        /// <summary>
        /// Alapértelmezett dátum idő kereső objektum
        /// </summary>
        static FilterDateTime _alap;
        #endregion

        #region Privát változóok

        /// <summary>
        /// Date and time of day are held separately so the date and time parts of the filter can be
        /// edited on their own.
        /// </summary>
        DateTime _mettolDatum;
        TimeSpan _mettolIdo;
        DateTime _meddigDatum;
        TimeSpan _meddigIdo;
        bool _isEnabled;

        #endregion

        #region Publikus változók

        #endregion

        #region Konstruktorok

        /// <summary>
        /// Osztály konstruktora
        /// </summary>
        static FilterDateTime()
        {
            // Built once from the parameterless constructor, so its dates are fixed to the day the
            // class was first used.
            _alap = new FilterDateTime();
        }

        /// <summary>
        /// Példány konstruktora
        /// </summary>
        public FilterDateTime()
        {
            // The default range covers the whole current day, 00:00:00 to 23:59:59.
            MettolDatum = DateTime.Now;
            MettolIdo = new TimeSpan(0, 0, 0);
            MeddigDatum = DateTime.Now;
            MeddigIdo = new TimeSpan(23, 59, 59);
            IsEnabled = true;
        }

        /// <summary>
        /// Példány konstruktora, megadjuk a kezdő és a vég dátumot/időt
        /// </summary>
        /// <param name="mettol">Mettől procedura FilterDateTime.MettolDatum és FilterDateTime.MettolIdo</param>
        /// <param name="meddig">Meddig procedura FilterDateTime.MeddigDatum és FilterDateTime.MeddigIdo</param>
        public FilterDateTime(DateTime mettol, DateTime meddig)
        {
            // The DateTime is split into a date part and a time-of-day part, matching how the
            // fields are stored.
            MettolDatum = mettol.Date;
            MettolIdo = mettol.TimeOfDay;
            MeddigDatum = meddig.Date;
            MeddigIdo = meddig.TimeOfDay;
            IsEnabled = true;
        }

        /// <summary>
        /// Példány konstruktora, megadjuk a kezdő és a vég dátumot/időt
        /// </summary>
        /// <param name="mettolDatum">Mettől dátum részt specifikálja</param>
        /// <param name="mettolIdo">Mettől idő részt specifikálja</param>
        /// <param name="meddigDatum">Meddig dátum részt specifikálja</param>
        /// <param name="meddigIdo">Meddig idő részt specifikálja</param>
        public FilterDateTime(DateTime mettolDatum, TimeSpan mettolIdo, DateTime meddigDatum, TimeSpan meddigIdo)
        {
            // Only the date part of the date arguments is kept; their time components are dropped.
            MettolDatum = mettolDatum.Date;
            MettolIdo = mettolIdo;
            MeddigDatum = meddigDatum.Date;
            MeddigIdo = meddigIdo;
            IsEnabled = true;
        }
        #endregion

        #region Tulajdonságok

        /// <summary>
        /// Alap szűrése datetime értékekre
        /// </summary>
        public static FilterDateTime Alap
        {
            // A copy is returned so callers cannot change the shared default instance.
            get { return _alap.Copy(); }
        }
        
        /// <summary>
        /// Mettől dátum része
        /// </summary>
        public DateTime MettolDatum
        {
            get { return _mettolDatum; }
            // Change notification fires only when the value really changes; the other setters
            // follow the same rule.
            set { if (value != _mettolDatum) { _mettolDatum = value; OnPropertyChanged("MettolDatum"); } }
        }

        /// <summary>
        /// Mettől idő része
        /// </summary>
        public TimeSpan MettolIdo
        {
            get { return _mettolIdo; }
            set { if (value != _mettolIdo) { _mettolIdo = value; OnPropertyChanged("MettolIdo"); } }
        }

        /// <summary>
        /// Meddig dátum része
        /// </summary>
        public DateTime MeddigDatum
        {
            get { return _meddigDatum; }
            set { if (value != _meddigDatum) { _meddigDatum = value; OnPropertyChanged("MeddigDatum"); } }
        }

        /// <summary>
        /// Meddig idő része
        /// </summary>
        public TimeSpan MeddigIdo
        {
            get { return _meddigIdo; }
            set { if (value != _meddigIdo) { _meddigIdo = value; OnPropertyChanged("MeddigIdo"); } }
        }

        /// <summary>
        /// Azt jelzi, hogy van szűrés alkalmazva
        /// </summary>
        public bool IsEnabled
        {
            get { return _isEnabled; }
            set { if (value != _isEnabled) { _isEnabled = value; OnPropertyChanged("IsEnabled"); } }
        }

        /// <summary>
        /// A mettől dátum és idő a DateTime típisra konvertálva metikusan
        /// </summary>
        public DateTime MettolDatumIdo
        {
            // Milliseconds and whole days inside MettolIdo are dropped; for example 1.02:03:04
            // becomes 02:03:04 on MettolDatum.
            get { return new DateTime(MettolDatum.Year, MettolDatum.Month, MettolDatum.Day, MettolIdo.Hours, MettolIdo.Minutes, MettolIdo.Seconds); }
            set { MettolDatum = value.Date; MettolIdo = value.TimeOfDay; }
        }

        /// <summary>
        /// A meddig dátum és idő a DateTime típisra konvertálva metikusan
        /// </summary>
        public DateTime MeddigDatumIdo
        {
            // Same combination as MettolDatumIdo, and it also drops milliseconds and day overflow.
            get { return new DateTime(MeddigDatum.Year, MeddigDatum.Month, MeddigDatum.Day, MeddigIdo.Hours, MeddigIdo.Minutes, MeddigIdo.Seconds); }
            set { MeddigDatum = value.Date; MeddigIdo = value.TimeOfDay; }
        }

        #endregion

        #region Publikus metodusok

        /// <summary>
        /// A dátum és idő értékek átvétele egy másik objektumból
        /// </summary>
        /// <param name="fdt">Forrás objektum</param>
        public void Refresh(FilterDateTime fdt)
        {
            // IsEnabled is not copied, so the result of Copy always has IsEnabled true.
            MettolDatum = fdt.MettolDatum;
            MettolIdo = fdt.MettolIdo;
            MeddigDatum = fdt.MeddigDatum;
            MeddigIdo = fdt.MeddigIdo;
        }

        /// <summary>
        /// Az objektum klónozása. Tiszta másolat jön létre
        /// </summary>
        /// <returns>Klónozott objektum</returns>
        public FilterDateTime Copy()
        {
            // Start from the default constructor, then take this instance's four date and time
            // values.
            FilterDateTime fdt = new FilterDateTime();
            fdt.Refresh(this);
            return fdt;
        }

        /// <summary>
        /// Az objektum létrehozása XML elemből.
        /// </summary>
        /// <param name="ELEMENT">XML csomópont</param>
        public FilterDateTime(XmlExtendedElement ELEMENT)
            : this()
        {
            // A missing attribute falls back to the static default's value; the round trip uses
            // the current culture, so the file must be read under the same culture settings it was
            // written with.
            MettolDatum = DateTime.Parse(XmlExtendedDocument.CheckAttribute(ELEMENT, "METTOL_DATUM", _alap.MettolDatum.ToString()));
            MettolIdo = TimeSpan.Parse(XmlExtendedDocument.CheckAttribute(ELEMENT, "METTOL_IDO", _alap.MettolIdo.ToString()));
            MeddigDatum = DateTime.Parse(XmlExtendedDocument.CheckAttribute(ELEMENT, "MEDDIG_DATUM", _alap.MeddigDatum.ToString()));
            MeddigIdo = TimeSpan.Parse(XmlExtendedDocument.CheckAttribute(ELEMENT, "MEDDIG_IDO", _alap.MeddigIdo.ToString()));
        }

        /// <summary>
        /// Az objektum mentése XML formátumba
        /// </summary>
        /// <param name="PARENT">Szülő csomópont</param>
        public void SaveToXml(XmlExtendedElement PARENT)
        {
            // All four values are stored as attributes of a single FILTER_DATE_TIME child element.
            XmlExtendedElement EL = (XmlExtendedElement)PARENT.AddNodeWithPath(XML_NODE_NAME);

            EL.AddNodeWithPath("@METTOL_DATUM", MettolDatum.ToString());
            EL.AddNodeWithPath("@METTOL_IDO", MettolIdo.ToString());
            EL.AddNodeWithPath("@MEDDIG_DATUM", MeddigDatum.ToString());
            EL.AddNodeWithPath("@MEDDIG_IDO", MeddigIdo.ToString());
        }

        #endregion

        #region Statikus metodusok


        #endregion

        #region Privát metodusook

        #endregion

        #region Bővítő és disztpécser metodusok


        #endregion
    }

}
