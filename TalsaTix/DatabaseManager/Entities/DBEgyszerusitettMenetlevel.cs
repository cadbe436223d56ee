/*
 * Holds one vehicle log record: vehicle and operator data, start and end odometer readings kept as
 * whole metres, a run time, and a list of DBEgyszerusitettMenetlevelItem entries. SaveToXml writes
 * everything as attributes of one EGYSZERUSITETT_MENETLEVEL root, with one ITEM element per entry
 * under ITEMS. LoadFromXml reads the same attribute names back into the existing Ceg and Jarmu
 * objects. A database row becomes an instance through SetIdFromRow and SetXMLFromRow; the latter
 * parses the row's XML column and hands it to LoadFromXml. Each entry serializes itself through
 * its own SaveToXml and LoadFromXml.
 */
using System;
using System.Collections.Generic;
using TalsaTix.Xml;
using TalsaTix.Classes;
using System.Data;

namespace TalsaTix.DatabaseManager.Entities
{
    public class DBEgyszerusitettMenetlevel : DBBizonylat
    {
        /// <summary>
        /// Root element name used by SaveToXml. It is a mutable static field, so changing it
        /// changes the root for every instance saved afterwards.
        /// </summary>
        public static string XML_NODE_NAME = "EGYSZERUSITETT_MENETLEVEL";
        /// <summary>
        /// Document type handed to the base constructor for every instance of this class.
        /// </summary>
        public static BizonylatTipus BT = BizonylatTipus.JarmuEgyszerusitettMenetlevel;
        private DBJarmu _jarmu;

        public DBEgyszerusitettMenetlevel() : base(BT)
        {
            // A fresh DBJarmu is assigned through the setter, so EgyedId1 takes its Id at
            // construction. The computed properties below dereference Jarmu and throw while it is
            // null.
            Jarmu = new DBJarmu();
            DatumIdoKezdet = DateTime.MinValue;
            DatumIdoVeg = DateTime.MinValue;
            ListEgyszerusitettMenetlevelItem = new List<DBEgyszerusitettMenetlevelItem>();
        }

        public DBJarmu Jarmu
        {
            get
            {
                return _jarmu;
            }
            set
            {
                if (_jarmu != value) 
                {
                    _jarmu = value;
                }
                // This runs even when the same instance is assigned again, so reassigning Jarmu
                // after changing its Id resyncs EgyedId1. Assigning null leaves EgyedId1 at its
                // previous value.
                if (_jarmu!=null) EgyedId1 = _jarmu.Id;
            }
        }

        public string UzembentartoNeve
        {
            get
            {
                // Operator data comes from the vehicle's own Ceg, not from the record's base Ceg
                // that LoadFromXml fills from the CEG_* attributes.
                return Jarmu.Ceg.Nev;
            }
        }

        public string UzembentartoCime
        {
            get
            {
                return Jarmu.Ceg.Cim.ToString();
            }
        }

        public string JarmuRendszam
        {
            get
            {
                return _jarmu.Rendszam;
            }
        }
        
        public string JarmuGyartmany
        {
            get
            {
                return _jarmu.Gyartmany.Nev;
            }
        }

        public int JarmuOssztomeg
        {
            get
            {
                return _jarmu.Ossztomeg;
            }
        }

        public int JarmuTeherbiras
        {
            get
            {
                return _jarmu.Teherbiras;
            }
        }

        /// <summary>
        /// The odometer value is held in whole metres; the kilometre double and the string below
        /// are recomputed from it on each read.
        /// </summary>
        public int KilometeroraKezdetMeter { get; set; }

        public double KilometeroraKezdet
        {
            get { return KilometeroraKezdetMeter / 1000.0; }
        }

        public string KilometeroraKezdetString
        {
            // Formatted with no fractional digits: 12345678 m gives 12345.678 km and displays as
            // 12346.
            get { return KilometeroraKezdet.ToString("0."); }
        }

        public int KilometeroraVegMeter { get; set; }
        public double KilometeroraVeg
        {
            get { return KilometeroraVegMeter / 1000.0; }
        }

        public string KilometeroraVegString
        {
            get { return KilometeroraVeg.ToString("0."); }
        }

        /// <summary>
        /// Set and saved independently of the two odometer readings; nothing here computes it as
        /// their difference.
        /// </summary>
        public int MegtettKilometerMeter { get; set; }
        public double MegtettKilometer
        {
            get { return MegtettKilometerMeter / 1000.0; }
        }

        public string MegtettKilometerString
        {
            get { return MegtettKilometer.ToString("0."); }
        }

        public TimeSpan Menetido { get; set; }
        public string MenetidoString 
        { 
            // Hours come from TotalHours, so runs longer than a day do not wrap: 1 day 2 h 5 min
            // prints 26:05:00.
            get { return string.Format("{0:00}:{1:00}:{2:00}", (int)Menetido.TotalHours, Menetido.Minutes, Menetido.Seconds); } 
        }

        public int KihasznaltsagNap { get; set; }

        /// <summary>
        /// LoadFromXml clears and refills this list in place, and SaveToXml writes it in list
        /// order.
        /// </summary>
        public List<DBEgyszerusitettMenetlevelItem> ListEgyszerusitettMenetlevelItem;


        public void SetIdFromRow(DataRow dr)
        {
            // uint.Parse works on the column's text, so a DBNull, empty or negative ID throws.
            Id = uint.Parse(dr["ID"].ToString());
        }

        public void SetXMLFromRow(DataRow dr)
        {
            string xmldata = dr["XML"].ToString();
            // An empty XML value leaves every field at its constructor default instead of failing.
            if (!string.IsNullOrEmpty(xmldata))
            {
                XmlExtendedDocument xdoc = new XmlExtendedDocument(false);
                xdoc.LoadXml(xmldata);
                LoadFromXml(xdoc);
            }
        }

        public void LoadFromXml(XmlExtendedDocument doc)
        {
            XmlExtendedElement element = doc.DocumentElement as XmlExtendedElement;

            // Each attribute is read with a fallback text, so a missing attribute yields 0, an
            // empty string or DateTime.MinValue. A present but malformed number still throws from
            // Parse.
            Sorszam = int.Parse(XmlExtendedDocument.CheckAttribute(element, "SORSZAM", "0"));
            // DateTime.Parse uses the current culture, so the stored text must be in a form that
            // culture accepts. The MinValue fallback is produced in that same culture and parses
            // back.
            DatumIdo = DateTime.Parse(XmlExtendedDocument.CheckAttribute(element, "KELT", DateTime.MinValue.ToString()));
            Verzio = int.Parse(XmlExtendedDocument.CheckAttribute(element, "VERZIO", "0"));
            DatumIdoKezdet = DateTime.Parse(XmlExtendedDocument.CheckAttribute(element, "KEZDO_DATUM_IDO", DateTime.MinValue.ToString()));
            DatumIdoVeg = DateTime.Parse(XmlExtendedDocument.CheckAttribute(element, "VEG_DATUM_IDO", DateTime.MinValue.ToString()));

            Ceg.Id = short.Parse(XmlExtendedDocument.CheckAttribute(element, "CEG_ID", "0"));
            Ceg.Nev = XmlExtendedDocument.CheckAttribute(element, "CEG_NEV", "");
            Ceg.Cim.Iranyitoszam = int.Parse(XmlExtendedDocument.CheckAttribute(element, "CEG_CIM_IRANYITOSZAM", "0"));
            Ceg.Cim.Varos = XmlExtendedDocument.CheckAttribute(element, "CEG_CIM_VAROS", "");
            Ceg.Cim.UtcaHazszam = XmlExtendedDocument.CheckAttribute(element, "CEG_CIM_UTCA_HAZSZAM", "");

            // These lines write into the existing Jarmu and Ceg objects rather than replacing
            // them. The Jarmu setter therefore does not run, and EgyedId1 keeps the Id the vehicle
            // had before this load.
            Jarmu.Ceg.Id = short.Parse(XmlExtendedDocument.CheckAttribute(element, "JARMU_CEG_ID", "0"));
            Jarmu.Ceg.Nev = XmlExtendedDocument.CheckAttribute(element, "JARMU_CEG_NEV", "");
            Jarmu.Ceg.Cim.Iranyitoszam = int.Parse(XmlExtendedDocument.CheckAttribute(element, "JARMU_CEG_CIM_IRANYITOSZAM", "0"));
            Jarmu.Ceg.Cim.Varos = XmlExtendedDocument.CheckAttribute(element, "JARMU_CEG_CIM_VAROS", "");
            Jarmu.Ceg.Cim.UtcaHazszam = XmlExtendedDocument.CheckAttribute(element, "JARMU_CEG_CIM_UTCA_HAZSZAM", "");

            Jarmu.Id = int.Parse(XmlExtendedDocument.CheckAttribute(element, "JARMU_ID", "0"));
            Jarmu.Rendszam = XmlExtendedDocument.CheckAttribute(element, "JARMU_RENDSZAM", "");

            Jarmu.Gyartmany.Id = int.Parse(XmlExtendedDocument.CheckAttribute(element, "JARMU_GYARTMANY_ID", "0"));
            Jarmu.Gyartmany.Nev = XmlExtendedDocument.CheckAttribute(element, "JARMU_GYARTMANY_NEV", "");

            Jarmu.Tipus.Id = int.Parse(XmlExtendedDocument.CheckAttribute(element, "JARMU_TIPUS_ID", "0"));
            Jarmu.Tipus.Nev = XmlExtendedDocument.CheckAttribute(element, "JARMU_TIPUS_NEV", "");
            Jarmu.Ossztomeg = int.Parse(XmlExtendedDocument.CheckAttribute(element, "JARMU_OSSZTOMEG", "0"));
            Jarmu.SajatTomeg = int.Parse(XmlExtendedDocument.CheckAttribute(element, "JARMU_SAJAT_TOMEG", "0"));

            KilometeroraKezdetMeter = int.Parse(XmlExtendedDocument.CheckAttribute(element, "INDULAS_KM", "0"));
            KilometeroraVegMeter = int.Parse(XmlExtendedDocument.CheckAttribute(element, "ERKEZES_KM", "0"));
            MegtettKilometerMeter = int.Parse(XmlExtendedDocument.CheckAttribute(element, "MEGTETT_UT", "0"));

            // The root must contain an ITEMS child. Otherwise SelectSingleNode returns null, and
            // the loop below throws after the list has already been cleared.
            XmlExtendedElement itemsElement = element.SelectSingleNode(string.Format("ITEMS")) as XmlExtendedElement;
            // Clearing first keeps repeated loads from appending duplicate entries.
            ListEgyszerusitettMenetlevelItem.Clear();
            
            foreach (XmlExtendedElement ITEM in itemsElement.SelectNodes("ITEM"))
            {
                DBEgyszerusitettMenetlevelItem menetlevelItem = new DBEgyszerusitettMenetlevelItem();
                menetlevelItem.LoadFromXml(ITEM);
                ListEgyszerusitettMenetlevelItem.Add(menetlevelItem);
            }
        }

        public override string SaveToXml()
        {
            XmlExtendedDocument doc = new XmlExtendedDocument(false);
            XmlExtendedElement element = (XmlExtendedElement)doc.AddNodeWithPath(string.Format("{0}", XML_NODE_NAME));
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
            element.AddNodeWithPath("@CEG_CIM_UTCA_HAZSZAM", Ceg.Cim.UtcaHazszam);

            element.AddNodeWithPath("@JARMU_CEG_ID", Jarmu.Ceg.Id);
            element.AddNodeWithPath("@JARMU_CEG_NEV", Jarmu.Ceg.Nev);
            element.AddNodeWithPath("@JARMU_CEG_CIM_IRANYITOSZAM", Jarmu.Ceg.Cim.Iranyitoszam);
            element.AddNodeWithPath("@JARMU_CEG_CIM_VAROS", Jarmu.Ceg.Cim.Varos);
            element.AddNodeWithPath("@JARMU_CEG_CIM_UTCA_HAZSZAM", Jarmu.Ceg.Cim.UtcaHazszam);

            element.AddNodeWithPath("@JARMU_ID", Jarmu.Id);
            element.AddNodeWithPath("@JARMU_RENDSZAM", Jarmu.Rendszam);
            element.AddNodeWithPath("@JARMU_GYARTMANY_ID", Jarmu.Gyartmany.Id);
            element.AddNodeWithPath("@JARMU_GYARTMANY_NEV", Jarmu.Gyartmany.Nev);
            element.AddNodeWithPath("@JARMU_TIPUS_ID", Jarmu.Tipus.Id);
            element.AddNodeWithPath("@JARMU_TIPUS_NEV", Jarmu.Tipus.Nev);
            element.AddNodeWithPath("@JARMU_OSSZTOMEG", Jarmu.Ossztomeg);
            element.AddNodeWithPath("@JARMU_SAJAT_TOMEG", Jarmu.SajatTomeg);
            element.AddNodeWithPath("@JARMU_TEHERBIRAS", Jarmu.Teherbiras);

            element.AddNodeWithPath("@INDULAS_KM", KilometeroraKezdetMeter);
            element.AddNodeWithPath("@ERKEZES_KM", KilometeroraVegMeter);
            element.AddNodeWithPath("@MEGTETT_UT", MegtettKilometerMeter);

            // Entries append themselves under this single ITEMS element in list order. SelectNodes
            // in LoadFromXml returns them in the same document order.
            XmlExtendedElement listElement = (XmlExtendedElement)element.AddNodeWithPath(string.Format("ITEMS")); ;
            foreach (DBEgyszerusitettMenetlevelItem EMLItem in ListEgyszerusitettMenetlevelItem)
            {
                EMLItem.SaveToXml(listElement);
            }

            // Only the text is returned; SetXMLFromRow and LoadFromXml read this same format back.
            return doc.OuterXml;
        }
    }
}
