/*
 * Holds one DBEgyszerusitettMenetlevel document: the Jarmu with its Ceg, start and end odometer
 * readings and distance kept in metres, a Menetido and a list of DBEgyszerusitettMenetlevelItem
 * rows. The kilometre and string properties are read-only views computed from the metre fields.
 * The object travels as an XML string: SaveToXml writes every field as an attribute on one
 * XML_NODE_NAME root with an ITEMS child. SetXMLFromRow reads that string back from a DataRow
 * "XML" column through LoadFromXml, which overwrites the fields and rebuilds the item list.
 */
using System;
using System.Collections.Generic;
using System.Data;
using TalsaTix.Xml;

namespace TalsaTix.DatabaseManager.Entities
{
    /// <summary>
    /// Egyszerüsített menetlevél osztály
    /// </summary>
    public class DBEgyszerusitettMenetlevel : DBBizonylat
    {
        #region Változók

        /// <summary>
        /// Backing field for Jarmu; the Rendszam, Gyartmany, Ossztomeg and Teherbiras getters read
        /// it directly, so they fail if Jarmu is later set to null.
        /// </summary>
        private DBJarmu _jarmu;

        #endregion Változók


        #region Publikus változók

        /// <summary>
        /// Public list whose order is kept when written under ITEMS; LoadFromXml empties and
        /// refills this same instance rather than replacing it.
        /// </summary>
        public List<DBEgyszerusitettMenetlevelItem> ListEgyszerusitettMenetlevelItem;

        #endregion Publikus változók

        /// <summary>
        /// Root element name written by SaveToXml; LoadFromXml reads whatever the document element
        /// is, without checking this name.
        /// </summary>
        public static string XML_NODE_NAME = "EGYSZERUSITETT_MENETLEVEL";

        /// <summary>
        /// Passed to the base constructor so every instance carries this BizonylatTipus, which
        /// SaveToXml writes as TIPUS.
        /// </summary>
        public static BizonylatTipus BT = BizonylatTipus.JarmuEgyszerusitettMenetlevel;
        #region Konstruktorok

        public DBEgyszerusitettMenetlevel()
            : base(BT)
        {
            // Assigned through the property rather than the field, so EgyedId1 is set to the new
            // Jarmu's Id from the start and the Jarmu-based getters never see null.
            Jarmu = new DBJarmu();
            DatumIdoKezdet = DateTime.MinValue;
            DatumIdoVeg = DateTime.MinValue;
            ListEgyszerusitettMenetlevelItem = new List<DBEgyszerusitettMenetlevelItem>();
        }
        #endregion Konstruktorok


        #region Tulajdonság

        /// <summary>
        /// A jármű
        /// </summary>
        public DBJarmu Jarmu
        {
            get { return _jarmu; }
            // EgyedId1 is refreshed whenever a non-null Jarmu is assigned, even the same
            // reference; assigning null keeps the old EgyedId1. Changing Jarmu.Id later does not
            // go through this setter, so EgyedId1 is not updated.
            set { if (!object.ReferenceEquals(_jarmu, value)) { _jarmu = value; } if (_jarmu != null) EgyedId1 = _jarmu.Id; }
        }

        /// <summary>
        /// "ÜGYFÉL":
        /// </summary>
        public string UzembentartoNeve
        {
            // Requires Jarmu.Ceg to be non-null, otherwise a NullReferenceException is thrown.
            get { return Jarmu.Ceg.Nev; }        
        }

        /// <summary>
        /// "ÜGYFÉL" címe
        /// </summary>
        public string UzembentartoCime
        {
            // The text comes from the Cim type's own ToString.
            get { return Jarmu.Ceg.Cim.ToString(); }
        }

        /// <summary>
        /// "RENDSZÁM":
        /// </summary>
        public string JarmuRendszam
        {
            get
            {
                return _jarmu.Rendszam;
            }


        }

        /// <summary>
        /// "GYÁRTMÁNY":
        /// </summary>
        public string JarmuGyartmany
        {
            get
            {
                return _jarmu.Gyartmany.Nev;
            }


        }

        /// <summary>
        /// Össztömeg
        /// </summary>
        public int JarmuOssztomeg
        {
            get
            {
                return _jarmu.Ossztomeg;
            }

        }

        /// <summary>
        /// Teherbírás
        /// </summary>
        public int JarmuTeherbiras
        {
            get
            {
                return _jarmu.Teherbiras;
            }

        }

        /// <summary>
        /// Kilométeróra kezdet ...
        /// </summary>
        /// 
        public int KilometeroraKezdetMeter
        {
            // Raw odometer value in metres, as read from INDULAS_KM and written back unchanged.
            get;

            set;
        }
        public double KilometeroraKezdet
        {
            get
            {
                // Double division keeps the fraction, e.g. 123456 m gives 123.456 km.
                return (double)KilometeroraKezdetMeter / 1000;
            }
        }
        public string KilometeroraKezdetString
        {
            // The "0." format prints whole kilometres with no decimals, so 123.456 prints as
            // "123".
            get { return KilometeroraKezdet.ToString("0."); }
        }

        /// <summary>
        /// Kilométeróra vég ...
        /// </summary>
        /// 
        public int KilometeroraVegMeter
        {
            get;
            set;
        }
        public double KilometeroraVeg
        {
            get
            {
                // Same metre-to-kilometre conversion as KilometeroraKezdet, e.g. 250500 m gives
                // 250.5.
                return (double)KilometeroraVegMeter / 1000;
            }
        }
        public string KilometeroraVegString
        {
            get { return KilometeroraVeg.ToString("0."); }
        }

        /// <summary>
        /// Megtétt távolság
        /// </summary>
        public int MegtettKilometerMeter
        {
            // Stored separately from the two odometer readings, in metres, as MEGTETT_UT; it is
            // not computed from their difference.
            get;
            set;
        }


        public double MegtettKilometer
        {
            get
            {
                return (double)MegtettKilometerMeter / 1000;
            }
        }
        public string MegtettKilometerString
        {
            get { return MegtettKilometer.ToString("0."); }
        }


        /// <summary>
        /// Menetidő
        /// </summary>
        public TimeSpan Menetido
        {
            get;
            set;
        }

        /// <summary>
        /// Menetidő stringben
        /// </summary>
        public string MenetidoString
        {
            get
            {
                // Hours come from TotalHours cast to int, so they do not wrap at 24: one day, 2 h
                // 3 min 4 s prints as "26:03:04".
                return string.Format("{0:00}:{1:00}:{2:00}", (int)Menetido.TotalHours, Menetido.Minutes, Menetido.Seconds);
            }
        }
        /// <summary>
        /// Kihasználtság napokban
        /// </summary>
        public int KihasznaltsagNap
        {
            // Neither LoadFromXml nor SaveToXml reads or writes this value.
            get;
            set;
        }

        #endregion Tulajdonság


        #region Metodusok



        public void SetIdFromRow(DataRow dr)
        {
            // Parses the ID column's text; a DBNull or non-numeric value makes uint.Parse throw
            // FormatException.
            Id = uint.Parse(dr["ID"].ToString());
        }

        public void SetXMLFromRow(DataRow dr)
        {
            //Az XML-t is kiolvassa ...
            string XMLDocument = dr["XML"].ToString();

            // An empty or null XML column leaves the object as constructed, with no error.
            if (!string.IsNullOrEmpty(XMLDocument))
            {
                XmlExtendedDocument doc = new XmlExtendedDocument(false);
                doc.LoadXml(XMLDocument);
                this.LoadFromXml(doc);
            }

        }

        public void LoadFromXml(XmlExtendedDocument doc)
        {
            // Every attribute is read through CheckAttribute with a fallback string, which is then
            // parsed, so the numeric and date fallbacks go through the same int.Parse or
            // DateTime.Parse as the stored values.
            XmlExtendedElement xe = doc.DocumentElement as XmlExtendedElement;

            Sorszam = int.Parse(XmlExtendedDocument.CheckAttribute(xe, "SORSZAM", "0"));
            // DateTime.Parse uses the current culture, so the stored KELT text must be in a form
            // that culture accepts.
            DatumIdo = DateTime.Parse(XmlExtendedDocument.CheckAttribute(xe, "KELT", DateTime.MinValue.ToString()));
            Verzio = int.Parse(XmlExtendedDocument.CheckAttribute(xe, "VERZIO", "0"));
            DatumIdoKezdet = DateTime.Parse(XmlExtendedDocument.CheckAttribute(xe, "KEZDO_DATUM_IDO", DateTime.MinValue.ToString()));
            DatumIdoVeg = DateTime.Parse(XmlExtendedDocument.CheckAttribute(xe, "VEG_DATUM_IDO", DateTime.MinValue.ToString()));
            Ceg.Id = short.Parse(XmlExtendedDocument.CheckAttribute(xe, "CEG_ID", "0"));
            Ceg.Nev = XmlExtendedDocument.CheckAttribute(xe, "CEG_NEV", "");

            Ceg.Cim.Iranyitoszam = int.Parse(XmlExtendedDocument.CheckAttribute(xe, "CEG_CIM_IRANYITOSZAM", "0"));
            Ceg.Cim.Varos = XmlExtendedDocument.CheckAttribute(xe, "CEG_CIM_VAROS", "");
            Ceg.Cim.UtcaHazszam = XmlExtendedDocument.CheckAttribute(xe, "CEG_CIM_UTCA_HAZSZAM", "");

            // The Jarmu's nested Ceg, Cim, Gyartmany and Tipus objects must already exist, because
            // they are filled in place.
            Jarmu.Ceg.Id = short.Parse(XmlExtendedDocument.CheckAttribute(xe, "JARMU_CEG_ID", "0"));
            Jarmu.Ceg.Nev = XmlExtendedDocument.CheckAttribute(xe, "JARMU_CEG_NEV", "");

            Jarmu.Ceg.Cim.Iranyitoszam = int.Parse(XmlExtendedDocument.CheckAttribute(xe, "JARMU_CEG_CIM_IRANYITOSZAM", "0"));
            Jarmu.Ceg.Cim.Varos = XmlExtendedDocument.CheckAttribute(xe, "JARMU_CEG_CIM_VAROS", "");
            Jarmu.Ceg.Cim.UtcaHazszam = XmlExtendedDocument.CheckAttribute(xe, "JARMU_CEG_CIM_UTCA_HAZSZAM", "");

            // Setting Jarmu.Id directly bypasses the Jarmu property setter, so EgyedId1 keeps its
            // earlier value.
            Jarmu.Id = int.Parse(XmlExtendedDocument.CheckAttribute(xe, "JARMU_ID", "0"));
            Jarmu.Rendszam = XmlExtendedDocument.CheckAttribute(xe, "JARMU_RENDSZAM", "");
            Jarmu.Gyartmany.Id = int.Parse(XmlExtendedDocument.CheckAttribute(xe, "JARMU_GYARTMANY_ID", "0"));
            Jarmu.Gyartmany.Nev = XmlExtendedDocument.CheckAttribute(xe, "JARMU_GYARTMANY_NEV", "");
            Jarmu.Tipus.Id = int.Parse(XmlExtendedDocument.CheckAttribute(xe, "JARMU_TIPUS_ID", "0"));
            Jarmu.Tipus.Nev = XmlExtendedDocument.CheckAttribute(xe, "JARMU_TIPUS_NEV", "");
            Jarmu.Ossztomeg = int.Parse(XmlExtendedDocument.CheckAttribute(xe, "JARMU_OSSZTOMEG", "0"));
            Jarmu.SajatTomeg = int.Parse(XmlExtendedDocument.CheckAttribute(xe, "JARMU_SAJAT_TOMEG", "0"));
            // Odometer and distance attributes are stored as whole metres.
            KilometeroraKezdetMeter = int.Parse(XmlExtendedDocument.CheckAttribute(xe, "INDULAS_KM", "0"));
            KilometeroraVegMeter = int.Parse(XmlExtendedDocument.CheckAttribute(xe, "ERKEZES_KM", "0"));
            MegtettKilometerMeter = int.Parse(XmlExtendedDocument.CheckAttribute(xe, "MEGTETT_UT", "0"));

            // The ITEMS child is required, because the foreach dereferences it; SaveToXml always
            // writes it, even when the list is empty.
            XmlExtendedElement xeItems = xe.SelectSingleNode(string.Format("ITEMS")) as XmlExtendedElement;

            // Clearing first makes a repeated load replace the items instead of appending to them.
            ListEgyszerusitettMenetlevelItem.Clear();
            foreach (XmlExtendedElement x in xeItems.SelectNodes("ITEM"))
            {
                DBEgyszerusitettMenetlevelItem m = new DBEgyszerusitettMenetlevelItem();
                // Each ITEM element fills its own new item object.
                m.LoadFromXml(x);
                ListEgyszerusitettMenetlevelItem.Add(m);

            }

        }

        /// <summary>
        /// Builds a new document each call and returns its OuterXml, the same string form that
        /// SetXMLFromRow passes to LoadFromXml.
        /// </summary>
        public override string SaveToXml()
        {
            XmlExtendedDocument doc = new XmlExtendedDocument(false);

            XmlExtendedElement xeKeletkezett = (XmlExtendedElement)doc.AddNodeWithPath(string.Format("{0}", XML_NODE_NAME));

            // Paths starting with "@" create attributes on the root rather than child elements.
            xeKeletkezett.AddNodeWithPath("@SORSZAM", Sorszam);
            xeKeletkezett.AddNodeWithPath("@KELT", DatumIdoString);
            // The document type is stored as its int value.
            xeKeletkezett.AddNodeWithPath("@TIPUS", (int)this.BizonylatTipus);
            xeKeletkezett.AddNodeWithPath("@VERZIO", Verzio);
            xeKeletkezett.AddNodeWithPath("@KEZDO_DATUM_IDO", DatumIdoKezdetString);
            xeKeletkezett.AddNodeWithPath("@VEG_DATUM_IDO", DatumIdoVegString);

            xeKeletkezett.AddNodeWithPath("@CEG_ID", Ceg.Id);
            xeKeletkezett.AddNodeWithPath("@CEG_NEV", Ceg.Nev);

            xeKeletkezett.AddNodeWithPath("@CEG_CIM_IRANYITOSZAM", Ceg.Cim.Iranyitoszam);
            xeKeletkezett.AddNodeWithPath("@CEG_CIM_VAROS", Ceg.Cim.Varos);
            xeKeletkezett.AddNodeWithPath("@CEG_CIM_UTCA_HAZSZAM", Ceg.Cim.UtcaHazszam);

            xeKeletkezett.AddNodeWithPath("@" + "JARMU_CEG_ID", Jarmu.Ceg.Id);
            xeKeletkezett.AddNodeWithPath("@" + "JARMU_CEG_NEV", Jarmu.Ceg.Nev);

            xeKeletkezett.AddNodeWithPath("@" + "JARMU_CEG_CIM_IRANYITOSZAM", Jarmu.Ceg.Cim.Iranyitoszam);
            xeKeletkezett.AddNodeWithPath("@" + "JARMU_CEG_CIM_VAROS", Jarmu.Ceg.Cim.Varos);
            xeKeletkezett.AddNodeWithPath("@" + "JARMU_CEG_CIM_UTCA_HAZSZAM", Jarmu.Ceg.Cim.UtcaHazszam);

            xeKeletkezett.AddNodeWithPath("@JARMU_ID", Jarmu.Id);
            xeKeletkezett.AddNodeWithPath("@" + "JARMU_RENDSZAM", Jarmu.Rendszam);

            xeKeletkezett.AddNodeWithPath("@" + "JARMU_GYARTMANY_ID", Jarmu.Gyartmany.Id);
            xeKeletkezett.AddNodeWithPath("@" + "JARMU_GYARTMANY_NEV", Jarmu.Gyartmany.Nev);

            xeKeletkezett.AddNodeWithPath("@" + "JARMU_TIPUS_ID", Jarmu.Tipus.Id);
            xeKeletkezett.AddNodeWithPath("@" + "JARMU_TIPUS_NEV", Jarmu.Tipus.Nev);

            xeKeletkezett.AddNodeWithPath("@" + "JARMU_OSSZTOMEG", Jarmu.Ossztomeg);
            xeKeletkezett.AddNodeWithPath("@" + "JARMU_SAJAT_TOMEG", Jarmu.SajatTomeg);
            xeKeletkezett.AddNodeWithPath("@" + "JARMU_TEHERBIRAS", Jarmu.Teherbiras);

            xeKeletkezett.AddNodeWithPath("@INDULAS_KM", KilometeroraKezdetMeter);
            xeKeletkezett.AddNodeWithPath("@ERKEZES_KM", KilometeroraVegMeter);
            xeKeletkezett.AddNodeWithPath("@MEGTETT_UT", MegtettKilometerMeter);

            // ITEMS is always created, and each item then appends its own element to it in list
            // order.
            XmlExtendedElement xeItems = (XmlExtendedElement)xeKeletkezett.AddNodeWithPath(string.Format("ITEMS"));


            foreach (DBEgyszerusitettMenetlevelItem m in ListEgyszerusitettMenetlevelItem)
            {
                m.SaveToXml(xeItems);
            }

            return doc.OuterXml;
        }

        #endregion Metodusok

    }

}
