/*
 * Represents one entry of the vehicle log: a driver, start and end times, odometer readings and
 * distance in metres, and start and end GPS coordinates. Settable properties raise
 * OnPropertyChanged only on a real change. The two DateTime setters also keep a formatted string
 * copy in step, and that copy is what SaveToXml writes. The XML carries only the driver, time and
 * odometer values; GPS coordinates, ListItem and the remaining properties stay in memory.
 */
using System;
using System.Collections.Generic;
using TalsaTix.Xml;
using TalsaTix.Classes;

namespace TalsaTix.DatabaseManager.Entities
{
    public class DBEgyszerusitettMenetlevelItem : EntityBase
    {
        public const string XML_NODE_NAME = "ITEM";

        public DBEgyszerusitettMenetlevelItem() : base()
        {
            DatumIdoKezdet = DateTime.MinValue;
            DatumIdoVeg = DateTime.MinValue;
            MinimumKilometer = 0.0;
            NagyElteres = "";
            ListItem = new List<DBKimutatasTapGPSKilometerora>();
            // A blank DBVendeg is created so SoforNev, LoadFromXml and SaveToXml can dereference
            // Sofor. Assigning null to Sofor makes them throw.
            Sofor = new DBVendeg();
        }

        /// <summary>
        /// Plain fields without change notification. A value of 0.0 counts as not set in
        /// IsKezdetGPSValid and IsVegGPSValid.
        /// </summary>
        public double KezdetSzelesseg;
        public double KezdetHosszusag;

        public double VegSzelesseg;
        public double VegHosszusag;


        private DateTime _datumIdoKezdet;
        public DateTime DatumIdoKezdet
        {
            get { return _datumIdoKezdet; }
            set
            {
                // The string is refreshed before the equality test, so it is set even when the
                // value is unchanged. In the constructor, MinValue equals the field's default, so
                // no DatumIdoKezdet event fires, yet the string still receives the formatted
                // MinValue.
                DatumIdoKezdetString = value.ToString("yyyy.MM.dd HH:mm:ss");

                if (_datumIdoKezdet != value)
                {
                    _datumIdoKezdet = value;
                    OnPropertyChanged("DatumIdoKezdet");
                }
            }
        }

        private string _datumIdoKezdetString;
        /// <summary>
        /// This string can be set directly without touching DatumIdoKezdet. Because SaveToXml
        /// writes the string, a value set this way is what gets saved.
        /// </summary>
        public string DatumIdoKezdetString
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

        private DateTime _datumIdoVeg;
        public DateTime DatumIdoVeg
        {
            get { return _datumIdoVeg; }
            set
            {
                // Same ordering as DatumIdoKezdet: the string copy is always refreshed, and the
                // change event fires only on a real change.
                DatumIdoVegString = value.ToString("yyyy.MM.dd HH:mm:ss");
                if (_datumIdoVeg != value)
                {
                    _datumIdoVeg = value;
                    OnPropertyChanged("DatumIdoVeg");
                }
            }
        }

        private string _datumIdoVegString;
        public string DatumIdoVegString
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

        private string _logTipusString;
        public string LogTipusString
        {
            get { return _logTipusString; }
            set
            {
                if (value != _logTipusString)
                {
                    _logTipusString = value;
                    OnPropertyChanged("LogTipusString");
                }
            }
        }

        private int _kilometeroraKezdetMeter;
        public int KilometeroraKezdetMeter
        {
            get { return _kilometeroraKezdetMeter; }
            set
            {
                if (_kilometeroraKezdetMeter != value)
                {
                    _kilometeroraKezdetMeter = value;
                    OnPropertyChanged("KilometeroraKezdetMeter");
                }
            }
        }
        public double KilometeroraKezdet
        {
            get { return KilometeroraKezdetMeter / 1000.0; }
        }

        public string KilometeroraKezdetString
        {
            get { return KilometeroraKezdet.ToString("0."); }
        }

        private int _kilometeroraVegMeter;
        public int KilometeroraVegMeter
        {
            get { return _kilometeroraVegMeter; }
            set
            {
                if (_kilometeroraVegMeter != value)
                {
                    _kilometeroraVegMeter = value;
                    OnPropertyChanged("KilometeroraVegMeter");
                }
            }
        }
        public double KilometeroraVeg
        {
            get { return KilometeroraVegMeter / 1000.0; }
        }

        public string KilometeroraVegString
        {
            get { return KilometeroraVeg.ToString("0."); }
        }

        private DBVendeg _sofor;
        public DBVendeg Sofor
        {
            get { return _sofor; }
            set
            {
                if (_sofor != value)
                {
                    _sofor = value;
                    OnPropertyChanged("Sofor");
                }
            }
        }

        public string SoforNev
        {
            get
            {
                return Sofor.Nev;
            }
        }

        private int _megtettKilometerMeter;
        public int MegtettKilometerMeter
        {
            get { return _megtettKilometerMeter; }
            set
            {
                if (_megtettKilometerMeter != value) 
                {
                    _megtettKilometerMeter = value;
                    OnPropertyChanged("MegtettKilometerMeter");
                }
            }
        }
        public double MegtettKilometer
        {
            get { return MegtettKilometerMeter / 1000.0; }
        }

        public string MegtettKilometerString
        {
            // At most two decimals, with trailing zeros dropped: 1234 m gives 1.234 km and
            // displays as 1.23, while 5000 m displays as 5.
            get { return MegtettKilometer.ToString("0.##"); }
        }

        private double _minimumKilometer;
        public double MinimumKilometer
        {
            get { return _minimumKilometer; }
            set
            {
                if (_minimumKilometer != value)
                {
                    _minimumKilometer = value;
                    OnPropertyChanged("MinimumKilometer");
                }
            }
        }

        private string _nagyElteres;
        public string NagyElteres
        {
            get { return _nagyElteres; }
            set
            {
                if (value != _nagyElteres)
                {
                    _nagyElteres = value;
                    OnPropertyChanged("NagyElteres");
                }
            }
        }

        public bool IsKezdetGPSValid()
        {
            // Both coordinates must be strictly positive, so the 0.0 default or any negative
            // latitude or longitude reports false.
            if (KezdetSzelesseg > 0.0 &&
                KezdetHosszusag > 0.0)
                return true;
            return false;
        }

        public bool IsVegGPSValid()
        {
            if (VegSzelesseg > 0.0 &&
                VegHosszusag > 0.0)
                return true;
            return false;
        }

        public List<DBKimutatasTapGPSKilometerora> ListItem { get; set; }
        
        /// <summary>
        /// Counts calendar days touched, including both ends. A start at 23:00 one day and an end
        /// at 01:00 the next gives 2; a start and end on the same day gives 1.
        /// </summary>
        public int GetVezetettNapokSzama
        {
            get
            {
                // MinValue marks a time that was never set, so if either one is missing the result
                // is 0 rather than a huge span.
                if (DatumIdoKezdet == DateTime.MinValue ||
                    DatumIdoVeg == DateTime.MinValue)
                    return 0;
                // An end before the start also yields 0 instead of a negative count.
                if (DatumIdoVeg < DatumIdoKezdet)
                    return 0;

                return (int)(DatumIdoVeg.Date - DatumIdoKezdet.Date).TotalDays + 1;
            }
        }


        public void LoadFromXml(XmlExtendedElement element)
        {
            Sofor.Id = int.Parse(XmlExtendedDocument.CheckAttribute(element, "SZEMELY_ID", "0"));
            Sofor.Nev = XmlExtendedDocument.CheckAttribute(element, "SZEMELY_NEV", "");
            // Assigning through the setter rebuilds DatumIdoKezdetString in the fixed yyyy.MM.dd
            // HH:mm:ss pattern, whatever form the attribute text had. A missing attribute falls
            // back to MinValue.
            DatumIdoKezdet = DateTime.Parse(XmlExtendedDocument.CheckAttribute(element, "INDULAS_IDEJE", DateTime.MinValue.ToString()));
            KilometeroraKezdetMeter = int.Parse(XmlExtendedDocument.CheckAttribute(element, "INDULAS_KM", "0"));
            DatumIdoVeg = DateTime.Parse(XmlExtendedDocument.CheckAttribute(element, "ERKEZES_IDEJE", DateTime.MinValue.ToString()));
            KilometeroraVegMeter = int.Parse(XmlExtendedDocument.CheckAttribute(element, "ERKEZES_KM", "0"));
            MegtettKilometerMeter = int.Parse(XmlExtendedDocument.CheckAttribute(element, "MEGTETT_UT", "0"));
        }

        public void SaveToXml(XmlExtendedElement parent)
        {
            // Called by the owning record once per entry, in list order, with its ITEMS element as
            // parent.
            XmlExtendedElement element = (XmlExtendedElement)parent.AddNodeWithPath(string.Format("{0}[new()]", XML_NODE_NAME));
            element.AddNodeWithPath("@SZEMELY_ID", Sofor.Id);
            element.AddNodeWithPath("@SZEMELY_NEV", Sofor.Nev);
            // Writes the string copies, not the DateTime values, so the saved text is whatever the
            // string properties currently hold.
            element.AddNodeWithPath("@INDULAS_IDEJE", DatumIdoKezdetString);
            element.AddNodeWithPath("@INDULAS_KM", KilometeroraKezdetMeter);
            element.AddNodeWithPath("@ERKEZES_IDEJE", DatumIdoVegString);
            element.AddNodeWithPath("@ERKEZES_KM", KilometeroraVegMeter);
            element.AddNodeWithPath("@MEGTETT_UT", MegtettKilometerMeter);
        }
    }
}
