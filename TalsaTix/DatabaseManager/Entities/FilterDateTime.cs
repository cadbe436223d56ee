/*
 * Describes a from-to time filter, holding the date and the time of day of each end separately and
 * combining them into MettolDatumIdo and MeddigDatumIdo on demand. A static default instance,
 * built when the type is first used, supplies fallbacks for the XML constructor and is handed out
 * only as copies through Alap. Refresh copies the four range values and Copy builds on it.
 * SaveToXml and the XML constructor move the same four values as current-culture text; IsEnabled
 * is kept in memory only.
 */
using System;
using TalsaTix.Classes;
using TalsaTix.Xml;

namespace TalsaTix.DatabaseManager.Entities
{
    public class FilterDateTime : EntityBase
    {
        public const string XML_NODE_NAME = "FILTER_DATE_TIME";
        /// <summary>
        /// Created once by the static constructor, so its dates reflect the moment the type was
        /// initialised, not the moment a value is read later.
        /// </summary>
        private static FilterDateTime _alap;
        static FilterDateTime()
        {
            _alap = new FilterDateTime();
        }

        public FilterDateTime()
            : base()
        {
            // MettolDatum keeps the current time of day as well. MettolDatumIdo reads only its
            // year, month and day, so that time is ignored there but still appears in the text
            // SaveToXml writes.
            MettolDatum = DateTime.Now;
            MettolIdo = new TimeSpan(0,0,0);
            MeddigDatum = DateTime.Now;
            // With these defaults the range covers the current day from 00:00:00 to 23:59:59.
            MeddigIdo = new TimeSpan(23, 59, 59);
            IsEnabled = true;
        }

        public FilterDateTime(DateTime mettol, DateTime meddig)
            : base()
        {
            MettolDatum = mettol.Date;
            MettolIdo = mettol.TimeOfDay;
            MeddigDatum = meddig.Date;
            MeddigIdo = meddig.TimeOfDay;
            IsEnabled = true;

        }

        public FilterDateTime(DateTime mettolDatum, TimeSpan mettolIdo, DateTime meddigDatum, TimeSpan meddigIdo)
            : base()
        {
            MettolDatum = mettolDatum.Date;
            MettolIdo = mettolIdo;
            MeddigDatum = meddigDatum.Date;
            MeddigIdo = meddigIdo;
            IsEnabled = true;

        }

        public static FilterDateTime Alap
        {
            get
            {
                // A copy is returned so callers cannot change the shared default.
                return _alap.Copy();
            }
        }

        private DateTime _mettolDatum;
        private TimeSpan _mettolIdo;
        private DateTime _meddigDatum;
        private TimeSpan _meddigIdo;
        private bool _isEnabled;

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

        public bool IsEnabled
        {
            get { return _isEnabled; }
            set
            {
                if (value != _isEnabled)
                {
                    _isEnabled = value;
                    OnPropertyChanged("IsEnabled");
                }
            }
        }

        public DateTime MettolDatumIdo
        {
            get
            {
                // Milliseconds and whole days of the TimeSpan are dropped: a MettolIdo of
                // 1.02:30:00 yields 02:30:00 on MettolDatum's day.
                return new DateTime(MettolDatum.Year, MettolDatum.Month, MettolDatum.Day, MettolIdo.Hours, MettolIdo.Minutes, MettolIdo.Seconds);
            }
            set
            {
                // The value is split so the separate date and time properties each raise their own
                // change event.
                MettolDatum = value.Date;
                MettolIdo = value.TimeOfDay;
            }
        }

        public DateTime MeddigDatumIdo
        {
            get
            {
                return new DateTime(MeddigDatum.Year, MeddigDatum.Month, MeddigDatum.Day, MeddigIdo.Hours, MeddigIdo.Minutes, MeddigIdo.Seconds);
            }
            set
            {
                MeddigDatum = value.Date;
                MeddigIdo = value.TimeOfDay;
            }
        }
        
        /// <summary>
        /// IsEnabled is not copied, so Copy, which starts from the default constructor, returns an
        /// enabled filter whatever the source's setting.
        /// </summary>
        public void Refresh(FilterDateTime fdt)
        {
            MettolDatum = fdt.MettolDatum;
            MettolIdo = fdt.MettolIdo;
            MeddigDatum = fdt.MeddigDatum;
            MeddigIdo = fdt.MeddigIdo;
        }
        
        public FilterDateTime Copy()
        {
            FilterDateTime res = new FilterDateTime();
            res.Refresh(this);
            return res;
        }

        public FilterDateTime(XmlExtendedElement ELEMENT)
            : this()
        {
            // Starts from this() and then replaces each value. A missing attribute falls back to
            // the static default's value, which is formatted and reparsed in the current culture.
            MettolDatum = DateTime.Parse(XmlExtendedDocument.CheckAttribute(ELEMENT, "METTOL_DATUM", _alap.MettolDatum.ToString()));
            MettolIdo = TimeSpan.Parse(XmlExtendedDocument.CheckAttribute(ELEMENT, "METTOL_IDO", _alap.MettolIdo.ToString()));
            MeddigDatum = DateTime.Parse(XmlExtendedDocument.CheckAttribute(ELEMENT, "MEDDIG_DATUM", _alap.MeddigDatum.ToString()));
            MeddigIdo = TimeSpan.Parse(XmlExtendedDocument.CheckAttribute(ELEMENT, "MEDDIG_IDO", _alap.MeddigIdo.ToString()));
        }

        public void SaveToXml(XmlExtendedElement PARENT)
        {
            XmlExtendedElement element = (XmlExtendedElement)PARENT.AddNodeWithPath(XML_NODE_NAME);
            // Writes the four values as default ToString text, the same form the XML constructor
            // parses back; IsEnabled is not written.
            element.AddNodeWithPath("@METTOL_DATUM", MettolDatum.ToString());
            element.AddNodeWithPath("@METTOL_IDO", MettolIdo.ToString());
            element.AddNodeWithPath("@MEDDIG_DATUM", MeddigDatum.ToString());
            element.AddNodeWithPath("@MEDDIG_IDO", MeddigIdo.ToString());
        }


    }
}
