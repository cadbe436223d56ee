/*
 * Holds the program-wide settings as a dictionary of parameter objects, keyed by the string names
 * of the DBProgramBeallitasNev enum values. The parameterless constructor builds the full set with
 * defaults, display labels and ranges. LoadFromXml, SaveToXml, Refresh and Copy move values in and
 * out of that set. The typed properties read single entries through the enum indexer, casting to
 * ParameterNumber where a number is needed. A key missing from the dictionary makes those reads
 * throw KeyNotFoundException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using TalsaTix.Classes;
using TalsaTix.Xml;
using TalsaTix.Devices;

namespace TalsaTix.DatabaseManager.Entities
{
    /// <summary>
    /// Program beállítás adatok
    /// </summary>
    public class DBProgramBeallitas : EntityBase, IParameters
    {
        /// <summary>
        /// LoadFromXml and SaveToXml both use this element name, so renaming it makes LoadFromXml
        /// silently ignore XML saved under the old name.
        /// </summary>
        public const string XML_NODE_NAME = "PROGRAM_PARAMETERS";

        /// <summary>
        /// Konstruktor, ami inicializálja a belső listát
        /// fix sorrendben tölti fel a listát
        /// Fontos: ezen paraméterek sorrendje ellen befolyásolhatja az XML -t és az adatbázisba mentés sorrendjét
        /// </summary>
        public DBProgramBeallitas()
        {
            // SaveToXml, ToStringAll, Copy and the copy constructor all walk
            // DictParameters.Values, so their output follows the order the dictionary yields for
            // these additions.
            DictParameters = new Dictionary<string, AParameter>();
            AParameter param = null;
            // Keys come from the enum's ToString, so both indexers reach the same entry.
            // Dictionary.Add throws ArgumentException on a duplicate key, so each enum name can be
            // added only once. The second constructor argument runs from 1 to 18 in the order the
            // entries are added.
            param = new ParameterString(DBProgramBeallitasNev.SMTP_SZERVER_CIM.ToString(), 1, "", "SMTP szerver cím:", "",
                                VisualType.TextBox, true, 17);
            DictParameters.Add(param.DBName, param);
            param = new ParameterNumber(DBProgramBeallitasNev.SMTP_SZERVER_PORT.ToString(), 2, "0", ParameterType.UInt16,
                                "SMTP szerver port:", "", VisualType.NumBox, true);
            DictParameters.Add(param.DBName, param);
            param = new ParameterString(DBProgramBeallitasNev.SZERVER_EMAIL_CIM.ToString(), 3, "", "Küldő email cím:", "",
                                VisualType.TextBox, true, 33);
            DictParameters.Add(param.DBName, param);
            param = new ParameterString(DBProgramBeallitasNev.SZERVER_EMAIL_FELHASZNALO.ToString(), 4, "",
                                "Küldő email felhasználónév:", "", VisualType.TextBox, true, 33);
            DictParameters.Add(param.DBName, param);
            param = new ParameterString(DBProgramBeallitasNev.SZERVER_EMAIL_JELSZO.ToString(), 5, "",
                                "Küldő email jelszó:", "", VisualType.TextBox, true, 33);
            DictParameters.Add(param.DBName, param);
            // SSL is stored as a Byte number with default "0" but shown as a CheckBox.
            param = new ParameterNumber(DBProgramBeallitasNev.SSL_ENGEDELYEZES.ToString(), 6, "0", ParameterType.Byte,
                                "SSL engedélyezés:", "", VisualType.CheckBox, true);
            DictParameters.Add(param.DBName, param);
            param = new ParameterString(DBProgramBeallitasNev.EMAIL_TARGYA.ToString(), 7, "Babilon - Értesítés", "Email tárgya:", "",
                                VisualType.TextBox, true, 17);
            DictParameters.Add(param.DBName, param);
            //Programparaméterek
            param = new ParameterNumber(DBProgramBeallitasNev.TOOLTIP_HATARIDO.ToString(), 8, "60", ParameterType.Byte,
                                "Felbukkanó üzenetek megjelenítési ideje [másodperc]", "Ennyi ideig jelennek meg a felbukkanó üzenetek", VisualType.NumBox, false, 1, 255);

            DictParameters.Add(param.DBName, param);
            param = new ParameterNumber(DBProgramBeallitasNev.BENTLEVO_KAPACITAS.ToString(), 9, "100", ParameterType.UInt16,
                                "Maximális férőhelyek száma:", "Egyszerre legfeljebb ennyien tartózkodhatnak bent", VisualType.NumBox, true, 1, 15000);
            // Only this entry and KARTYA_JOG_KEZELES get ProgramModulId 2000. Every other entry
            // keeps whatever value the parameter constructor leaves.
            param.ProgramModulId = 2000;
            DictParameters.Add(param.DBName, param);

            // The item order matters because IsKartyankentiJogAllitas treats a stored value of 0
            // as the first item. Any other value counts as the second item.
            List<String> comboBoxItems = new List<String>() { "Kártyánkénti jog állítás", "Személy csoportonkénti jog állítás" };
            param = new ParameterNumber(DBProgramBeallitasNev.KARTYA_JOG_KEZELES.ToString(), 10, "0", ParameterType.UInt16,
                                "Kártya jog kezelés:", "", VisualType.ComboBox, true, comboBoxItems);
            param.ProgramModulId = 2000;
            DictParameters.Add(param.DBName, param);
            //Kamera beállítások
            param = new ParameterString(DBProgramBeallitasNev.KAMERA_TEMP_MAPPA.ToString(), 11, "", "Kamera ideiglenes mappa", "",
                                VisualType.TextBox, true, 500);
            DictParameters.Add(param.DBName, param);
            param = new ParameterString(DBProgramBeallitasNev.KAMERA_VEGLEGES_MAPPA.ToString(), 12, "", "Kamera végleges mappa", "",
                                VisualType.TextBox, true, 500);
            DictParameters.Add(param.DBName, param);
            param = new ParameterNumber(DBProgramBeallitasNev.KAMERA_KEP_KERESES_INTERVAL.ToString(), 13, "10", ParameterType.Byte,
                                "Kamera kép keresés +/- másodperc", "", VisualType.NumBox, false, 1, 200);
            DictParameters.Add(param.DBName, param);
            // The range is 0 to 1 with default "1". IsAutomatikusKameraKepTorles tests for a value
            // above 0, so the default turns deletion on.
            param = new ParameterNumber(DBProgramBeallitasNev.KAMERA_KEP_AUTOMATIKUS_TORLES.ToString(), 14, "1",
                                ParameterType.Byte, "Kamera képek automatikus törlése",
                                "Kamera képek automatikus törlése az ideiglenes mappából", VisualType.NumBox, false, 0, 1);

            DictParameters.Add(param.DBName, param);
            param = new ParameterNumber(DBProgramBeallitasNev.KAMERE_KEP_TORLES_HATARIDO.ToString(), 15, "1", ParameterType.Byte,
                                "Kamera képek törlésének határideje [nap]", "Kamera képek törlése az ideiglenes mappából, ha regebbiek mint az aktuális idő mínusz a megadott napok száma",
                                VisualType.NumBox, false, 1, 100);
            DictParameters.Add(param.DBName, param);

            // This entry uses Int32 because its range of 700 to 1,000,000 exceeds UInt16, whose
            // maximum is 65535. The default of 750 lies inside that range.
            param = new ParameterNumber(DBProgramBeallitasNev.KAMERA_KEP_MENTES_INTERVAL.ToString(), 16, "750", ParameterType.Int32,
                "Kamera kép mentés időköz[ms]",
                "", VisualType.NumBox, false, 700, 1000000);
            DictParameters.Add(param.DBName, param);

            //Kamera
            param = new ParameterString(DBProgramBeallitasNev.KAMERA_FELHASZNALONEV.ToString(), 17, "", "Kamera felhasználónév", "",
                                VisualType.TextBox, true, 500);
            DictParameters.Add(param.DBName, param);
            param = new ParameterString(DBProgramBeallitasNev.KAMERA_JELSZO.ToString(), 18, "", "Kamera jelszó", "",
                                VisualType.TextBox, true, 500);
            DictParameters.Add(param.DBName, param);
            
        }
        /// <summary>
        /// Copy konstruktor, Mély másolat
        /// </summary>
        /// <param name="p"></param>
        public DBProgramBeallitas(DBProgramBeallitas p)
        {
            // Each parameter is copied with its own Copy, so editing the new instance does not
            // change p's parameter objects. Only the parameters are carried over; Verzio keeps its
            // default.
            DictParameters = new Dictionary<string, AParameter>();
            foreach (var prop in p.DictParameters.Values)
            {
                DictParameters.Add(prop.DBName, prop.Copy());
            }
        }
        /// <summary>
        /// Adatverzió
        /// </summary>
        public ushort Verzio { get; set; }
        /// <summary>
        /// Paraméterek listája
        /// </summary>
        public Dictionary<string, AParameter> DictParameters { get; private set; }

        #region IParameters Members

        public List<AParameter> ListAzonosErtekuParameterek
        {
            // A new list is built on every call, but it holds the same AParameter objects, so
            // changing an element changes this instance.
            get { return new List<AParameter>(DictParameters.Values); }
        }

        public bool IsKartyankentiJogAllitas
        {
            // The cast assumes the entry is a ParameterNumber. A value of 0 selects per-card
            // rights and any other value selects per-group rights.
            get { return ((ParameterNumber) this[DBProgramBeallitasNev.KARTYA_JOG_KEZELES]).GetValue() == 0; }
        }

        public bool IsCsoportonkentiJogAllitas
        {
            get { return !IsKartyankentiJogAllitas; }
        }

        public AParameter this[string s]
        {
            // The getter throws KeyNotFoundException for an unknown name. The setter adds the
            // entry if it is missing and replaces it otherwise.
            get { return DictParameters[s]; }
            set { DictParameters[s] = value; }
        }

        /// <summary>
        /// Értékadás és lekérdezés név alapján, védendő a nevekben bekövetkező változástól
        /// </summary>
        /// <param name="dbpn">DBProgramBeallitasNev ENUM</param>
        /// <returns></returns>
        public AParameter this[DBProgramBeallitasNev dbpn]
        {
            get { return DictParameters[dbpn.ToString()]; }
            set { DictParameters[dbpn.ToString()] = value; }
        }

        /// <summary>
        /// Output looks like "P: x P: y " with one ToString result per parameter and a trailing
        /// space.
        /// </summary>
        public string ToStringAll()
        {
            StringBuilder sb = new StringBuilder();
            foreach (var param in DictParameters.Values)
            {
                sb.Append(string.Format("P: {0} ", param.ToString()));
            }
            return sb.ToString();
        }

        public void Refresh(IParameters p)
        {
            // Only Value is copied, and only for names present in both sets. Names that exist only
            // in p are ignored, and entries missing from p keep their current values.
            foreach (AParameter param in DictParameters.Values)
            {
                if (p.DictParameters.ContainsKey(param.DBName))
                    param.Value = p.DictParameters[param.DBName].Value;
            }
        }

        public TalsaTix.Devices.IParameters Copy()
        {
            // The new instance starts with the full default set, but its dictionary is then
            // replaced. The result therefore holds exactly this instance's keys, each as a fresh
            // copy; Verzio is not copied.
            DBProgramBeallitas p = new DBProgramBeallitas();
            p.DictParameters = new Dictionary<string, AParameter>();
            foreach (AParameter param in DictParameters.Values)
            {
                p.DictParameters.Add(param.DBName, param.Copy());
            }

            return p;
        }

        public void LoadFromXml(XmlExtendedElement element)
        {
            // A null element, or one without a PROGRAM_PARAMETERS child, leaves every value
            // unchanged.
            if (element == null) return;
            XmlElement parameter = element.SelectSingleNode(XML_NODE_NAME) as XmlElement;
            if (parameter == null) return;
            var nlParameters = parameter.SelectNodes("PARAMETER");
            // The foreach casts each PARAMETER node to XmlExtendedElement. Nodes with an empty
            // NAME, or a NAME not in the dictionary, are skipped, so parameters absent from the
            // XML keep their current values.
            foreach (XmlExtendedElement parameterNode in nlParameters)
            {
                string name = XmlExtendedDocument.CheckAttribute(parameterNode, "NAME", "");
                if (!String.IsNullOrEmpty(name))
                {
                    if (DictParameters.ContainsKey(name))
                    {
                        DictParameters[name].LoadFromXml(parameterNode);
                    }
                }
            }
        }

        public void SaveToXml(XmlExtendedElement parent)
        {
            // Each parameter writes itself into the element returned by AddNodeWithPath. This is
            // the same element name that LoadFromXml later selects.
            var el = (XmlExtendedElement)parent.AddNodeWithPath(String.Format("{0}[new()]", XML_NODE_NAME));
            foreach (var param in DictParameters.Values)
            {
                param.SaveToXml(el);
            }
        }

        public Dictionary<string, AParameter> GetParameterGroup(int parameterGroup)
        {
            // The result is a new dictionary that points to the same parameter objects. It is
            // empty when no parameter's ParameterGroup matches.
            Dictionary<string, AParameter> dict = new Dictionary<string, AParameter>();
            foreach (AParameter param in DictParameters.Values)
            {
                if (param.ParameterGroup == parameterGroup)
                    dict.Add(param.DBName, param);
            }
            return dict;
        }
        #endregion

        #region Kamera paraméterek

        public string KameraTempMappa
        {
            // Text parameters are returned as their raw Value string, with no check that the
            // folder exists.
            get { return this[DBProgramBeallitasNev.KAMERA_TEMP_MAPPA].Value;}
        }

        public string KameraVegelgesMappa
        {
            get { return this[DBProgramBeallitasNev.KAMERA_VEGLEGES_MAPPA].Value;}
        }

        public long KameraKepKeresesInterval
        {
            // The value is read as a long through GetValue. The label describes it as plus or
            // minus seconds around a search point, within a range of 1 to 200.
            get { return ((ParameterNumber) this[DBProgramBeallitasNev.KAMERA_KEP_KERESES_INTERVAL]).GetValue();}
        }

        public bool IsAutomatikusKameraKepTorles
        {
            // True for any stored value above 0. Because the range is 0 to 1, only 1 enables
            // deletion.
            get { return ((ParameterNumber) this[DBProgramBeallitasNev.KAMERA_KEP_AUTOMATIKUS_TORLES]).GetValue() > 0;}
        }

        public long KameraKepTorlesHatarido
        {
            // The label gives this value in days, within a range of 1 to 100 and a default of 1.
            get { return ((ParameterNumber) this[DBProgramBeallitasNev.KAMERE_KEP_TORLES_HATARIDO]).GetValue();}
        }

        public long KameraKepMentesInterval
        {
            // The label gives this value in milliseconds, for example the default of 750.
            get { return ((ParameterNumber)this[DBProgramBeallitasNev.KAMERA_KEP_MENTES_INTERVAL]).GetValue(); }
        }

        public string KameraFelhasznalonev
        {
            get { return this[DBProgramBeallitasNev.KAMERA_FELHASZNALONEV].Value;}
        }

        public string KameraJelszo
        {
            // The password is returned exactly as stored in the parameter's Value string.
            get { return this[DBProgramBeallitasNev.KAMERA_JELSZO].Value;}
        }
        #endregion
    }
}
