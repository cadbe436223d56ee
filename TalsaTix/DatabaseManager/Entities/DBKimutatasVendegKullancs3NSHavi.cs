/*
 * Represents a report document of type BizonylatTipus.VendegHaviKimutatas whose content is stored
 * as XML. The document holds the header inherited from DBBizonylat, the company block, two
 * threshold values and a list of DBKimutatasVendegKullancs3NSHaviItem entries. SetXMLFromRow
 * passes a row's XML column to LoadFromXml, which rebuilds the header and replaces the item list.
 * SaveToXml writes the same attribute names back and has each item add its own element under
 * ITEMS. The threshold setters raise change notifications only when the value actually changes.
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
    public class DBKimutatasVendegKullancs3NSHavi : DBBizonylat
    {
        private int _minimumVezetettNap;
        private int _minimumVezetettKM;

        public static string XML_NODE_NAME = "JARMU_HASZNALATI_STATISZTIKA";
        /// <summary>
        /// Passed to the base constructor, so both constructors produce this report type.
        /// </summary>
        public static BizonylatTipus BT = BizonylatTipus.VendegHaviKimutatas;

        public List<DBKimutatasVendegKullancs3NSHaviItem> ListDBKimutatasVendegKullancs3NSHaviItem;
        /// <summary>
        /// Starts with an empty item list, so LoadFromXml and SaveToXml can use it without a null
        /// check.
        /// </summary>
        public DBKimutatasVendegKullancs3NSHavi() : base(BT)
        {
            ListDBKimutatasVendegKullancs3NSHaviItem = new List<DBKimutatasVendegKullancs3NSHaviItem>();
        }

        public DBKimutatasVendegKullancs3NSHavi(DataRow dr) : this()
        {
        }

        public int MinimumVezetettNap
        {
            get
            {
                return _minimumVezetettNap;
            }

            set
            {
                // Comparing first means that assigning the same value raises no PropertyChanged
                // event.
                if (_minimumVezetettNap != value)
                {
                    _minimumVezetettNap = value;
                    OnPropertyChanged("MinimumVezetettNap");
                }
            }
        }

        public int MinimumVezetettKM
        {
            get
            {
                return _minimumVezetettKM;
            }

            set
            {
                if (_minimumVezetettKM != value)
                {
                    _minimumVezetettKM = value;
                    OnPropertyChanged("MinimumVezetettKM");
                }
            }
        }

        public void SetIdFromRow(DataRow dr)
        {
            Id = UInt32.Parse(dr["ID"].ToString());
        }

        public void SetXMLFromRow(DataRow dr)
        {
            // A DBNull column gives an empty string here, which skips loading and leaves the
            // object at its defaults.
            string xml = dr["XML"].ToString();

            if (!string.IsNullOrEmpty(xml))
            {
                XmlExtendedDocument document = new XmlExtendedDocument(false);
                document.LoadXml(xml);
                this.LoadFromXml(document);
            }
        }

        public string ToStringAll()
        {
            StringBuilder str = new StringBuilder();

            str.Append(string.Format("Id: {0}, ", Id));

            return str.ToString();
        }

        #region XML

        public void LoadFromXml(XmlExtendedDocument doc)
        {
            XmlExtendedElement root = doc.DocumentElement as XmlExtendedElement;

            // Missing attributes fall back before parsing: numbers to "0", and dates to
            // DateTime.MinValue written in the current culture, which DateTime.Parse then reads
            // back under that same culture.
            Sorszam = int.Parse(XmlExtendedDocument.CheckAttribute(root, "SORSZAM", "0"));
            DatumIdo = DateTime.Parse(XmlExtendedDocument.CheckAttribute(root, "KELT", DateTime.MinValue.ToString()));
            Verzio = Int32.Parse(XmlExtendedDocument.CheckAttribute(root, "VERZIO", "0"));
            DatumIdoKezdet = DateTime.Parse(XmlExtendedDocument.CheckAttribute(root, "KEZDO_DATUM_IDO", DateTime.MinValue.ToString()));
            DatumIdoVeg = DateTime.Parse(XmlExtendedDocument.CheckAttribute(root, "VEG_DATUM_IDO", DateTime.MinValue.ToString()));

            // Ceg and Ceg.Cim are written into rather than replaced, so they must already exist on
            // the base object.
            Ceg.Id = short.Parse(XmlExtendedDocument.CheckAttribute(root, "CEG_ID", "0"));
            Ceg.Nev = XmlExtendedDocument.CheckAttribute(root, "CEG_NEV", "");
            Ceg.Cim.Iranyitoszam = Int32.Parse(XmlExtendedDocument.CheckAttribute(root, "CEG_CIM_IRANYITOSZAM", "0"));
            Ceg.Cim.Varos = XmlExtendedDocument.CheckAttribute(root, "CEG_CIM_VAROS", "");
            Ceg.Cim.UtcaHazszam = XmlExtendedDocument.CheckAttribute(root, "CEG_CIM_UTCA_HAZSZAM", "");

            MinimumVezetettNap = int.Parse(XmlExtendedDocument.CheckAttribute(root, "MINIMUM_VEZETETT_NAP", "0"));
            MinimumVezetettKM = int.Parse(XmlExtendedDocument.CheckAttribute(root, "MINIMUM_VEZETETT_KM", "0"));

            // The list is cleared before reading, so loading twice does not duplicate entries;
            // only ITEM children of the ITEMS element are taken.
            XmlExtendedElement element = root.SelectSingleNode(string.Format("ITEMS")) as XmlExtendedElement;
            this.ListDBKimutatasVendegKullancs3NSHaviItem.Clear();
            foreach (XmlExtendedElement el in element.SelectNodes(DBKimutatasVendegKullancs3NSHaviItem.XML_NODE_NAME))
            {
                DBKimutatasVendegKullancs3NSHaviItem item = new DBKimutatasVendegKullancs3NSHaviItem();
                item.LoadFromXml(el);
                this.ListDBKimutatasVendegKullancs3NSHaviItem.Add(item);
            }
        }

        public override string SaveToXml()
        {
            XmlExtendedDocument document = new XmlExtendedDocument(false);

            XmlExtendedElement root = document.AddNodeWithPath(string.Format("{0}", XML_NODE_NAME)) as XmlExtendedElement;

            // The attribute names match those read in LoadFromXml, so a saved document loads back.
            // TIPUS is written but not read on load, because the constructor fixes the type.
            root.AddNodeWithPath("@SORSZAM", Sorszam);
            root.AddNodeWithPath("@KELT", DatumIdoString);
            root.AddNodeWithPath("@TIPUS", (int)this.BizonylatTipus);
            root.AddNodeWithPath("@VERZIO", Verzio);

            root.AddNodeWithPath("@CEG_ID", Ceg.Id);
            root.AddNodeWithPath("@CEG_NEV", Ceg.Nev);
            root.AddNodeWithPath("@CEG_CIM_IRANYITOSZAM", Ceg.Cim.Iranyitoszam);
            root.AddNodeWithPath("@CEG_CIM_VAROS", Ceg.Cim.Varos);
            root.AddNodeWithPath("@CEG_CIM_UTCA_HAZSZAM", Ceg.Cim.UtcaHazszam);

            root.AddNodeWithPath("@KEZDO_DATUM_IDO", DatumIdoKezdetString);
            root.AddNodeWithPath("@VEG_DATUM_IDO", DatumIdoVegString);
            root.AddNodeWithPath("@MINIMUM_VEZETETT_NAP", MinimumVezetettNap);
            root.AddNodeWithPath("@MINIMUM_VEZETETT_KM", MinimumVezetettKM);

            // An empty list still produces an empty ITEMS element, which LoadFromXml expects to
            // find.
            XmlExtendedElement items = root.AddNodeWithPath(string.Format("ITEMS")) as XmlExtendedElement;

            foreach (DBKimutatasVendegKullancs3NSHaviItem b in ListDBKimutatasVendegKullancs3NSHaviItem)
            {
                b.SaveToXml(items);
            }

            return document.OuterXml;
        }

        #endregion
    }
}
