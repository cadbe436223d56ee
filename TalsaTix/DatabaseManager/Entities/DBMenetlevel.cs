/*
 * Holds a document of type BizonylatTipus.EszkozMenetlevel: a device, start and end times,
 * distances kept as whole metres with kilometre views, a travel time and a list of
 * DBMenetlevelItem rows. A record is filled from a database row: SetIdFromRow sets Id, and
 * SetXMLFromRow parses the XML column and hands the document to LoadFromXml. SaveToXml builds the
 * matching XML string from the same fields. LoadFromXml and SaveToXml share the attribute names
 * and the ITEMS/ITEM layout, so a change to one has to be mirrored in the other. Loading writes
 * into the Ceg and Eszkoz objects already held and replaces the contents of ListItem.
 */
using System;
using System.Collections.Generic;
using System.Data;
using TalsaTix.Xml;

namespace TalsaTix.DatabaseManager.Entities
{
    public class DBMenetlevel : DBBizonylat
    { 
        /// <summary>
        /// Root element name used by SaveToXml; LoadFromXml takes whatever the document element is
        /// and does not check this name.
        /// </summary>
        public static string XML_NODE_NAME = "EGYSZERUSITETT_UTVONAL";

        /// <summary>
        /// Passed to the base constructor; it is public static and not readonly, so reassigning it
        /// changes the type given to every instance created afterwards.
        /// </summary>
        public static BizonylatTipus BT = BizonylatTipus.EszkozMenetlevel;

        public DBMenetlevel() : base(BT)
        {
            // Eszkoz starts as an empty device rather than null, so LoadFromXml can assign
            // Eszkoz.Id and Eszkoz.Nev, and the EszkozGyariSzam and EszkozNev getters have an
            // object to read.
            Eszkoz = new DBDevice();
            // DateTime.MinValue marks an unset start or end time; LoadFromXml passes the same
            // value to CheckAttribute as the default string for these attributes.
            DatumIdoKezdet = DateTime.MinValue;
            DatumIdoVeg = DateTime.MinValue;

            ListItem = new List<DBMenetlevelItem>();
        }

        #region properties

        #region eszkoz
        DBDevice _eszkoz = null;
        public DBDevice Eszkoz
        {
            get { return _eszkoz; }
            set
            {
                // The same reference returns early, with no change notification and no update of
                // EgyedId1.
                if (_eszkoz == value)
                    return;

                _eszkoz = value;
                OnPropertyChanged("Eszkoz");

                // A non-null device copies its Id into EgyedId1 through a cast to int; assigning
                // null leaves EgyedId1 at its previous value.
                if (_eszkoz != null)
                    EgyedId1 = (int)_eszkoz.Id;
            }
        }

        /// <summary>
        /// Reads through to the current Eszkoz, so it relies on Eszkoz not having been set to null.
        /// </summary>
        public UInt32 EszkozGyariSzam
        {
            get { return _eszkoz.GyariSzam; }
        }

        public string EszkozNev
        {
            get { return _eszkoz.Nev; }
        }
        #endregion eszkoz

       #region kilometer

        /// <summary>
        /// Start reading kept in whole metres; like the other two metre setters it stores a changed
        /// value without raising OnPropertyChanged.
        /// </summary>
        int _kilometeroraKezdetMeter = 0;
        public int KilometeroraKezdetMeter
        {
            get { return _kilometeroraKezdetMeter; }
            set
            {
                if (_kilometeroraKezdetMeter != value)
                {
                    _kilometeroraKezdetMeter = value;
                }
            }
        }
        /// <summary>
        /// Metres divided by 1000.0 as a double, e.g. 152340 gives 152.34.
        /// </summary>
        public double KilometeroraKezdet
        {
            get { return _kilometeroraKezdetMeter / 1000.0; }
        }
        /// <summary>
        /// The "0." format prints no decimal places and drops the point, so 152.34 becomes "152".
        /// </summary>
        public string KilometeroraKezdetString
        {
            get { return KilometeroraKezdet.ToString("0."); }
        }

        int _kilometeroraVegMeter = 0;
        public int KilometeroraVegMeter
        {
            get { return _kilometeroraVegMeter; }
            set
            {
                if (_kilometeroraVegMeter != value)
                {
                    _kilometeroraVegMeter = value;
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

        /// <summary>
        /// Distance covered in metres; of the three metre values, only this one is carried by
        /// LoadFromXml and SaveToXml, as the MEGTETT_UT attribute.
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
            get { return MegtettKilometerMeter / 1000.0; }
        }
        /// <summary>
        /// Worked case: 12345 m gives 12.345 km and the string "12".
        /// </summary>
        public string MegtettKilometerString
        {
            get { return MegtettKilometer.ToString("0."); }
        }
        #endregion 

        #region ido

        TimeSpan _menetido;
        public TimeSpan Menetido
        {
            get { return _menetido; }
            set
            {
                // Rebuilt on every assignment, even when the value is unchanged. Hours come from
                // TotalHours and do not wrap at 24: 26 h 5 min 3 s gives "26:05:03".
                MenetidoString = String.Format("{0:00}:{1:00}:{2:00}", (int)value.TotalHours, value.Minutes, value.Seconds);
                if (_menetido != value)
                {
                    _menetido = value;
                    OnPropertyChanged("Menetido");
                }
            }
        }

        String _menetidoString;
        /// <summary>
        /// Can also be set directly, which can make it differ from Menetido until Menetido is
        /// assigned again.
        /// </summary>
        public String MenetidoString
        {
            get { return _menetidoString; }
            set
            {
                if (_menetidoString != value)
                {
                    _menetidoString = value;
                    OnPropertyChanged("MenetidoString");
                }
            }
        }
        #endregion ido

        #region list

        /// <summary>
        /// Public field rather than a property, so replacing the list raises no notification; it is
        /// created in the constructor and cleared and refilled by LoadFromXml.
        /// </summary>
        public List<DBMenetlevelItem> ListItem;

        #endregion list

        #endregion

        public void SetIdFromRow(DataRow dr)
        {
            // Parses the ID column through its string form; an empty, negative or non-numeric
            // value makes UInt32.Parse throw.
            Id = UInt32.Parse(dr["ID"].ToString());
        }

        public void SetXMLFromRow(DataRow dr)
        {
            // A DBNull column becomes an empty string here, so a row without XML is skipped and
            // the object keeps its current values.
            String xml = dr["XML"].ToString();
            if (!string.IsNullOrEmpty(xml))
            {
                XmlExtendedDocument doc = new XmlExtendedDocument(false);
                doc.LoadXml(xml);
                LoadFromXml(doc);
            }
        }

        public void LoadFromXml(XmlExtendedDocument doc)
        {
            // Each attribute below is fetched with a default string and then parsed, so the
            // default must parse too ("0" for numbers, DateTime.MinValue.ToString() for dates); a
            // present but malformed value makes the Parse call throw.
            var elementMain = doc.DocumentElement as XmlExtendedElement;

            Sorszam = int.Parse(XmlExtendedDocument.CheckAttribute(elementMain, "SORSZAM", "0"));
            DatumIdo = DateTime.Parse(XmlExtendedDocument.CheckAttribute(elementMain, "KELT", DateTime.MinValue.ToString()));
            Verzio = int.Parse(XmlExtendedDocument.CheckAttribute(elementMain, "VERZIO", "0"));
            DatumIdoKezdet = DateTime.Parse(XmlExtendedDocument.CheckAttribute(elementMain, "KEZDO_DATUM_IDO", DateTime.MinValue.ToString()));
            DatumIdoVeg = DateTime.Parse(XmlExtendedDocument.CheckAttribute(elementMain, "VEG_DATUM_IDO", DateTime.MinValue.ToString()));
            Ceg.Id = Int16.Parse(XmlExtendedDocument.CheckAttribute(elementMain, "CEG_ID", "0"));
            Ceg.Nev = XmlExtendedDocument.CheckAttribute(elementMain, "CEG_NEV", "");
            Ceg.Cim.Iranyitoszam = int.Parse(XmlExtendedDocument.CheckAttribute(elementMain, "CEG_CIM_IRANYITOSZAM", "0"));
            Ceg.Cim.Varos = XmlExtendedDocument.CheckAttribute(elementMain, "CEG_CIM_VAROS", "");
            Ceg.Cim.UtcaHazszam = XmlExtendedDocument.CheckAttribute(elementMain, "CEG_CIM_UTCA_HAZSZAM", "");
            // Sets the device's fields directly and does not go through the Eszkoz setter, so
            // EgyedId1 is not updated from ESZKOZ_ID here.
            Eszkoz.Id = UInt32.Parse(XmlExtendedDocument.CheckAttribute(elementMain, "ESZKOZ_ID", "0"));
            Eszkoz.Nev = XmlExtendedDocument.CheckAttribute(elementMain, "ESZKOZ_NEV", "");
            MegtettKilometerMeter = int.Parse(XmlExtendedDocument.CheckAttribute(elementMain, "MEGTETT_UT", "0"));

            var items = elementMain.SelectSingleNode(String.Format("ITEMS")) as XmlExtendedElement;
            // Cleared first so that a reload replaces the old items instead of adding to them;
            // each ITEM child is parsed by DBMenetlevelItem.LoadFromXml in document order.
            ListItem.Clear();

            foreach (XmlExtendedElement element in items.SelectNodes("ITEM"))
            {
                DBMenetlevelItem item = new DBMenetlevelItem();
                item.LoadFromXml(element);
                ListItem.Add(item);
            }
        }

        public override string SaveToXml()
        {
            XmlExtendedDocument doc = new XmlExtendedDocument(false);
            // Each call builds a fresh document; the @-prefixed paths below use the attribute
            // names LoadFromXml reads, plus TIPUS, which LoadFromXml does not read back.
            var element = (XmlExtendedElement)doc.AddNodeWithPath(String.Format("{0}", XML_NODE_NAME));

            element.AddNodeWithPath("@SORSZAM", Sorszam);
            element.AddNodeWithPath("@KELT", DatumIdoString);
            element.AddNodeWithPath("@TIPUS", (int)BizonylatTipus);
            element.AddNodeWithPath("@VERZIO", Verzio);
            element.AddNodeWithPath("@KEZDO_DATUM_IDO", DatumIdoKezdetString);
            element.AddNodeWithPath("@VEG_DATUM_IDO", DatumIdoVegString);
            element.AddNodeWithPath("@CEG_ID", Ceg.Id);
            element.AddNodeWithPath("@CEG_NEV", Ceg.Nev);
            element.AddNodeWithPath("@CEG_CIM_IRANYITOSZAM", Ceg.Cim.Iranyitoszam);
            element.AddNodeWithPath("@CEG_CIM_VAROS", Ceg.Cim.Varos);
            element.AddNodeWithPath("@CEG_CIM_UTCA_HAZSZAM",Ceg.Cim.UtcaHazszam);
            element.AddNodeWithPath("@ESZKOZ_ID", Eszkoz.Id);
            element.AddNodeWithPath("@ESZKOZ_NEV", Eszkoz.Nev);
            element.AddNodeWithPath("@MEGTETT_UT", MegtettKilometerMeter);
            // ITEMS is created even when ListItem is empty, and each item then writes its own
            // element under it through SaveToXml(items).
            var items = (XmlExtendedElement)element.AddNodeWithPath(String.Format("ITEMS"));

            foreach (DBMenetlevelItem item in ListItem)
                item.SaveToXml(items);

            return doc.OuterXml;
        }
    }
}
