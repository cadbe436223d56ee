/*
 * Holds one trip-log leg as a bindable entity, where most setters raise OnPropertyChanged only
 * when the value actually changes. Setting a start or end time also fills a matching display
 * string. Distances are stored as whole metres and exposed as kilometres and rounded strings,
 * which NagyElteres compares. LoadFromXml reads attributes of one element into the properties, and
 * SaveToXml appends a new ITEM element under a parent and writes the same attributes back, with
 * the dates written with the year included.
 */
using System;
using System.Collections.Generic;
using TalsaTix.Xml;

namespace TalsaTix.DatabaseManager.Entities
{
    /// <summary>
    /// One leg of a trip log: departure and arrival times and addresses, distance travelled, and
    /// the minimum expected distance.
    /// </summary>
    public class DBMenetlevelItem : TalsaTix.Classes.EntityBase
    {
        /// <summary>
        /// Element name used by SaveToXml; LoadFromXml takes whatever element it is given and does
        /// not check its name.
        /// </summary>
        public const string XML_NODE_NAME = "ITEM";

        /// <summary>
        /// The times are assigned through their setters even though the fields already hold
        /// MinValue, because the setters fill the display strings before their equality check;
        /// without this the strings would stay null until a time is set.
        /// </summary>
        public DBMenetlevelItem()
        {
            // Eszkoz starts as an empty DBDevice rather than null, and neither XML method touches
            // it.
            Eszkoz = new DBDevice();
            DatumIdoKezdet = DateTime.MinValue;
            DatumIdoVeg = DateTime.MinValue;
            CimKezdet = "";
            CimVeg = "";
            MinimumKilometerMeter = 0;

            // The list is created here so callers can add to it at once; the XML methods neither
            // read nor write it.
            ListDBKimutatasTapGPS = new List<DBKimutatasTapGPS>();
        }

        #region properties

        #region id
        UInt32 _id = 0;
        public UInt32 Id
        {
            get { return _id; }
            set
            {
                if (_id != value)
                {
                    _id = value;
                    OnPropertyChanged("Id");
                }
            }
        }
        #endregion id

        #region eszkoz
        DBDevice _eszkoz = null;
        public DBDevice Eszkoz
        {
            get { return _eszkoz; }
            set
            {
                if (_eszkoz != value)
                {
                    _eszkoz = value;
                    OnPropertyChanged("Eszkoz");
                }
            }
        }

        #endregion eszkoz

        #region sorszam
        UInt32 _sorszam = 0;
        public UInt32 Sorszam
        {
            get { return _sorszam; }
            set
            {
                if (_sorszam != value)
                {
                    _sorszam = value;
                    OnPropertyChanged("Sorszam");
                }
            }
        }
        #endregion Sorszam

        #region datum-ido
        DateTime _datumIdoKezdet = DateTime.MinValue;
        public DateTime DatumIdoKezdet
        {
            get { return _datumIdoKezdet; }
            set
            {
                // The display string omits the year, e.g. "03.14 08:05:00"; the WithYear variant
                // is the one written to XML so the year survives a round trip.
                DatumIdoKezdetString = value.ToString("MM.dd HH:mm:ss");
                if (_datumIdoKezdet != value)
                {
                    _datumIdoKezdet = value;
                    OnPropertyChanged("DatumIdoKezdet");
                }
            }
        }

        public string DatumIdoKezdetStringWithYear
        {
            get { return _datumIdoKezdet.ToString("yyyy.MM.dd HH:mm:ss"); }
        }

        /// <summary>
        /// Normally written only by the DatumIdoKezdet setter; assigning it directly leaves it out
        /// of step with the stored time until the time is set again.
        /// </summary>
        String _datumIdoKezdetString;
        public String DatumIdoKezdetString
        {
            get { return _datumIdoKezdetString; }
            set
            {
                if (_datumIdoKezdetString != value)
                {
                    _datumIdoKezdetString = value;
                    OnPropertyChanged("DatumIdoKezdetString");
                }
            }
        }

        DateTime _datumIdoVeg = DateTime.MinValue;
        public DateTime DatumIdoVeg
        {
            get { return _datumIdoVeg; }
            set
            {
                // Set before the equality check, for the same reason as the start time.
                DatumIdoVegString = value.ToString("MM.dd HH:mm:ss");
                if (_datumIdoVeg != value)
                {
                    _datumIdoVeg = value;
                    OnPropertyChanged("DatumIdoVeg");
                }
            }
        }

        public string DatumIdoVegStringWithYear
        {
            get { return _datumIdoVeg.ToString("yyyy.MM.dd HH:mm:ss"); }
        }

        String _datumIdoVegString;
        public String DatumIdoVegString
        {
            get { return _datumIdoVegString; }
            set
            {
                if (_datumIdoVegString != value)
                {
                    _datumIdoVegString = value;
                    OnPropertyChanged("DatumIdoVegString");
                }
            }
        }
        #endregion datum-ido

        #region log-tipus

        /// <summary>
        /// Not set in the constructor, so it stays null until assigned, and it is not part of the
        /// XML.
        /// </summary>
        String _logTipusString;
        public String LogTipusString
        {
            get { return _logTipusString; }
            set { if (value != _logTipusString) { _logTipusString = value; OnPropertyChanged("LogTipusString"); } }
        }
        #endregion log-tipus

        #region cim

        /// <summary>
        /// Plain public fields rather than properties, so changing them raises no notification;
        /// they feed only the two GPS validity checks.
        /// </summary>
        public double KezdetSzelesseg = 0;
        public double KezdetHosszusag = 0;
        public double VegSzelesseg = 0;
        public double VegHosszusag = 0;

        String _cimKezdet;
        public String CimKezdet
        {
            get { return _cimKezdet; }
            set
            {
                if (value != _cimKezdet)
                {
                    _cimKezdet = value;
                    OnPropertyChanged("CimKezdet");
                }
            }
        }

        String _cimVeg;
        public String CimVeg
        {
            get { return _cimVeg; }
            set
            {
                if (value != _cimVeg)
                {
                    _cimVeg = value;
                    OnPropertyChanged("CimVeg");
                }
            }
        }

        /// <summary>
        /// A coordinate counts as present only when both latitude and longitude are strictly
        /// positive. A 0/0 default is treated as missing, and so is any position with a negative
        /// latitude or longitude.
        /// </summary>
        public bool IsKezdetGPSValid()
        {
            if (KezdetSzelesseg > 0 && KezdetHosszusag > 0)
                return true;
            return false;
        }

        /// <summary>
        /// Same rule as the start check: both end values must be strictly positive.
        /// </summary>
        public bool IsVegGPSValid()
        {
            if (VegSzelesseg > 0 && VegHosszusag > 0)
                return true;
            return false;
        }

        #endregion cim

        #region kilometer

        /// <summary>
        /// Stored in metres; unlike most setters here this one raises no notification, so bound
        /// views of the derived kilometre values and NagyElteres are not refreshed by a change.
        /// </summary>
        int _megtettKilometerMeter = 0;
        public int MegtettKilometerMeter
        {
            get { return _megtettKilometerMeter; }
            set
            {
                if (_megtettKilometerMeter != value)
                {
                    _megtettKilometerMeter = value;
                }
            }
        }
        public double MegtettKilometer
        {
            // Dividing by 1000.0 rather than 1000 keeps the fraction, e.g. 12345 m gives 12.345
            // km.
            get { return MegtettKilometerMeter / 1000.0; }
        }
        public string MegtettKilometerString
        {
            // The "0." format rounds to whole kilometres with no decimals, e.g. 12.345 km is shown
            // as "12".
            get { return MegtettKilometer.ToString("0."); }
        }

        /// <summary>
        /// Also in metres, and also silent on change, like the travelled distance.
        /// </summary>
        int _minimumKilometerMeter = 0;
        public int MinimumKilometerMeter
        {
            get { return _minimumKilometerMeter; }
            set
            {
                if (_minimumKilometerMeter != value)
                {
                    _minimumKilometerMeter = value;
                }
            }
        }
        public double MinimumKilometer
        {
            get { return MinimumKilometerMeter / 1000.0; }
        }
        public string MinimumKilometerString
        {
            get { return MinimumKilometer.ToString("0."); }
        }

        /// <summary>
        /// Returns "*" when the distance travelled exceeds the minimum by more than 20%, e.g. 12.5
        /// km against 10 km. With a zero minimum, any positive distance is flagged.
        /// </summary>
        public string NagyElteres
        {
            // The test is strict, so a leg exactly 20% over, 12 km against 10 km, is not flagged.
            get { return MegtettKilometer > (MinimumKilometer * 1.2) ? "*" : ""; }
        }
        #endregion kilometer

        /// <summary>
        /// A public field, so replacing the list raises no notification.
        /// </summary>
        public List<DBKimutatasTapGPS> ListDBKimutatasTapGPS = null;

        #endregion

        #region Xml

        /// <summary>
        /// The GPS coordinates, Id, Sorszam and the GPS list are not part of the XML and keep their
        /// current values.
        /// </summary>
        public void LoadFromXml(XmlExtendedElement element)
        {
            // A missing attribute falls back to DateTime.MinValue as text, which is parsed back.
            // Present but unparseable text makes DateTime.Parse throw, and the properties assigned
            // before the failing line keep their new values. Assigning through the setter also
            // refreshes the display string.
            DatumIdoKezdet = DateTime.Parse(XmlExtendedDocument.CheckAttribute(element, "INDULAS_IDEJE", DateTime.MinValue.ToString()));
            CimKezdet = XmlExtendedDocument.CheckAttribute(element, "INDULAS_CIM", "");
            DatumIdoVeg = DateTime.Parse(XmlExtendedDocument.CheckAttribute(element, "ERKEZES_IDEJE", DateTime.MinValue.ToString()));
            CimVeg = XmlExtendedDocument.CheckAttribute(element, "ERKEZES_CIM", "");
            // Values are whole metres; int.Parse throws on text such as "12.5", leaving the
            // earlier properties already updated.
            MegtettKilometerMeter = int.Parse(XmlExtendedDocument.CheckAttribute(element, "MEGTETT_UT", "0"));
            MinimumKilometerMeter =  int.Parse(XmlExtendedDocument.CheckAttribute(element, "MINIMUM_UT", "0"));
        }

        public void SaveToXml(XmlExtendedElement parent)
        {
            // "[new()]" appends a fresh ITEM on each call instead of reusing an existing one, so
            // every leg gets its own element.
            var element = (XmlExtendedElement)parent.AddNodeWithPath(String.Format("{0}[new()]", XML_NODE_NAME));

            // The attribute names match those read in LoadFromXml, so a saved item can be loaded
            // back; Eszkoz, LogTipusString and the GPS data are not written.
            element.AddNodeWithPath("@INDULAS_IDEJE", DatumIdoKezdetStringWithYear);
            element.AddNodeWithPath("@INDULAS_CIM", CimKezdet);
            element.AddNodeWithPath("@ERKEZES_IDEJE", DatumIdoVegStringWithYear);
            element.AddNodeWithPath("@ERKEZES_CIM", CimVeg);
            // Written as metres, not kilometres, matching the int.Parse on load.
            element.AddNodeWithPath("@MEGTETT_UT", MegtettKilometerMeter);
            element.AddNodeWithPath("@MINIMUM_UT", MinimumKilometerMeter);
        }

        #endregion
    }
}
