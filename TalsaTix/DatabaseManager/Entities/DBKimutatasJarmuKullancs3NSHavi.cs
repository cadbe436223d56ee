/*
 * Holds a monthly vehicle operating-statistics document, a DBBizonylat of type JarmuHaviKimutatas,
 * that is stored as XML. SetXMLFromRow parses the row's XML column and passes it to LoadFromXml,
 * which fills the header attributes, the company data and the item list. SaveToXml writes the same
 * attributes under an UZEMELESI_STATISZTIKA root and lets each item append itself under ITEMS. A
 * round trip depends on both methods using the same attribute names and on DateTime.Parse being
 * able to read the date strings that SaveToXml writes.
 */
namespace TalsaTix.DatabaseManager.Entities
{
    #region Usings

    using System;
    using System.Collections.Generic;
    using TalsaTix.Xml;
    using TalsaTix.Classes;
    using System.Data;
    using System.Xml;

    #endregion

    public class DBKimutatasJarmuKullancs3NSHavi : DBBizonylat
    {
        #region Fields

        public static string XML_NODE_NAME = "UZEMELESI_STATISZTIKA";

        #endregion


        #region Constructor

        public DBKimutatasJarmuKullancs3NSHavi()
            :base(TalsaTix.DatabaseManager.Entities.BizonylatTipus.JarmuHaviKimutatas)
        {
            // DateTime.MinValue marks a period that has not been set.
            DatumIdoKezdet = DateTime.MinValue;
            DatumIdoVeg = DateTime.MinValue;
            ListDBKimutatasJarmuKullancs3NSHaviItem = new List<DBKimutatasJarmuKullancs3NSHaviItem>();
        }

        #endregion
        #region Public methods

       
        #region From DataRow

        public void SetIdFromRow(DataRow dr)
        {
            this.Id = UInt32.Parse(dr["ID"].ToString());
        }

        public void SetXMLFromRow(DataRow dr)
        {
            string str = dr["XML"].ToString();
            // An empty XML column leaves every field as it was.
            if (!string.IsNullOrEmpty(str))
            {
                XmlExtendedDocument doc = new XmlExtendedDocument(false);
                doc.LoadXml(str);
                this.LoadFromXml(doc);
            }
        }

        #endregion

        #region From XML

        public void LoadFromXml(XmlExtendedDocument doc)
        {
            // The document element is read whatever its name; every value below comes from its
            // attributes.
            XmlExtendedElement el = doc.DocumentElement as XmlExtendedElement;

            // A missing attribute falls back to "0" or to the text of DateTime.MinValue, so
            // missing numbers become 0 and missing dates become MinValue, but a present, malformed
            // value makes Parse throw.
            Sorszam = Int32.Parse(XmlExtendedDocument.CheckAttribute(el, "SORSZAM", "0"));
            DatumIdo = DateTime.Parse(XmlExtendedDocument.CheckAttribute(el, "KELT", DateTime.MinValue.ToString()));
            Verzio = Int32.Parse(XmlExtendedDocument.CheckAttribute(el, "VERZIO", "0"));

            DatumIdoKezdet = DateTime.Parse(XmlExtendedDocument.CheckAttribute(el, "KEZDO_DATUM_IDO", DateTime.MinValue.ToString()));
            DatumIdoVeg = DateTime.Parse(XmlExtendedDocument.CheckAttribute(el, "VEG_DATUM_IDO", DateTime.MinValue.ToString()));

            // These lines dereference Ceg and Ceg.Cim, so both must already exist.
            Ceg.Id = short.Parse(XmlExtendedDocument.CheckAttribute(el, "CEG_ID", "0"));
            Ceg.Nev = XmlExtendedDocument.CheckAttribute(el, "CEG_NEV", "");
            Ceg.Cim.Iranyitoszam = Int32.Parse(XmlExtendedDocument.CheckAttribute(el, "CEG_CIM_IRANYITOSZAM", "0"));
            Ceg.Cim.Varos = XmlExtendedDocument.CheckAttribute(el, "CEG_CIM_VAROS", "");
            Ceg.Cim.UtcaHazszam = XmlExtendedDocument.CheckAttribute(el, "CEG_CIM_UTCA_HAZSZAM", "");

            // An ITEMS child is required; without it SelectSingleNode returns null and the loop
            // below fails.
            XmlExtendedElement XEItems = el.SelectSingleNode("ITEMS") as XmlExtendedElement;
            {
                // The list is cleared so that a reload replaces the items instead of appending to
                // them, and document order is kept.
                ListDBKimutatasJarmuKullancs3NSHaviItem.Clear();
                XmlNodeList nl = XEItems.SelectNodes("ITEM");
                foreach (XmlExtendedElement n in nl)
                {
                    DBKimutatasJarmuKullancs3NSHaviItem item = new DBKimutatasJarmuKullancs3NSHaviItem();
                    item.LoadFromXml(n);
                    ListDBKimutatasJarmuKullancs3NSHaviItem.Add(item);
                }
            };
        }

        public override string SaveToXml()
        {
            XmlExtendedDocument xDoc = new XmlExtendedDocument(false);
            XmlExtendedElement el = xDoc.AddNodeWithPath(String.Format("{0}", XML_NODE_NAME)) as XmlExtendedElement;
            {
                el.AddNodeWithPath("@SORSZAM", Sorszam);
                el.AddNodeWithPath("@KELT", DatumIdoString);
                el.AddNodeWithPath("@TIPUS", Convert.ToInt32(this.BizonylatTipus));
                el.AddNodeWithPath("@VERZIO", Verzio);
                el.AddNodeWithPath("@CEG_ID", Ceg.Id);
                el.AddNodeWithPath("@CEG_NEV", Ceg.Nev);
                el.AddNodeWithPath("@CEG_CIM_IRANYITOSZAM", Ceg.Cim.Iranyitoszam);
                el.AddNodeWithPath("@CEG_CIM_VAROS", Ceg.Cim.Varos);
                el.AddNodeWithPath("@CEG_CIM_UTCA_HAZSZAM", Ceg.Cim.UtcaHazszam);

                el.AddNodeWithPath("@KEZDO_DATUM_IDO", DatumIdoKezdetString);
                el.AddNodeWithPath("@VEG_DATUM_IDO", DatumIdoVegString);

                // ITEMS is written even for an empty list, so the output always has the element
                // that LoadFromXml expects.
                XmlExtendedElement items = el.AddNodeWithPath("ITEMS") as XmlExtendedElement;
                {
                    foreach (DBKimutatasJarmuKullancs3NSHaviItem itemBl in ListDBKimutatasJarmuKullancs3NSHaviItem)
                        itemBl.SaveToXml(items);
                };
            };
            return xDoc.OuterXml;
        }

        #endregion

        #endregion

        #region Static 

        public static BizonylatTipus BT = BizonylatTipus.JarmuHaviKimutatas;

        #endregion

        #region Properties

        /// <summary>
        /// Public field created in the constructor; LoadFromXml clears and refills it, and
        /// SaveToXml writes its items in list order.
        /// </summary>
        public List<DBKimutatasJarmuKullancs3NSHaviItem> ListDBKimutatasJarmuKullancs3NSHaviItem;

        #endregion
    } // Eof class
}
