/*
 * Represents the saved layout of one report as a name and data grid settings, kept in an XML
 * element named by XML_NODE_NAME. A new object starts with defaults. LoadFromXml copies the NAME
 * attribute and grid settings out of an element, and SaveToXml adds a new element with both under
 * a parent.
 */
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.WPF.Controls;
using TalsaTix.Xml;

namespace TalsaTix.DatabaseManager.Entities
{
    public class SettingsKimutatasRFIDReader4MifareNaplo : TalsaTix.Classes.EntityBase, TalsaTix.Interfaces.IXmlStore
    {
        private static SettingsKimutatasRFIDReader4MifareNaplo _alap;
        /// <summary>
        /// Not cached: each access constructs and initializes another instance.
        /// </summary>
        public static SettingsKimutatasRFIDReader4MifareNaplo Alap
        {
            get
            {
                SettingsKimutatasRFIDReader4MifareNaplo a = new SettingsKimutatasRFIDReader4MifareNaplo();
                a.Init();
                return a;
            }
        }

        public const string XML_NODE_NAME = "KIMUTATAS_RFID_READER4MIFARE_NAPLO";

        private string _name = "";
        private DataGridSettings _dgs;

        static SettingsKimutatasRFIDReader4MifareNaplo()
        {
            _alap = new SettingsKimutatasRFIDReader4MifareNaplo();
            _alap.Init();
        }
        public SettingsKimutatasRFIDReader4MifareNaplo()
        {

            Name = "";
            DGS = new DataGridSettings();
        }
        /// <summary>
        /// The chained this() sets defaults before loading, which matters when element is null.
        /// </summary>
        public SettingsKimutatasRFIDReader4MifareNaplo(XmlExtendedElement element)
            : this()
        {

            LoadFromXml(element);
        }
        /// <summary>
        /// Creates a new DataGridSettings, dropping the previous reference rather than clearing it.
        /// </summary>
        public void Init()
        {
            DGS = new DataGridSettings();
        }
        public void Clear()
        {
            DGS.Clear();
        }

        public string Name
        {
            get { return _name; }
            set
            {
                _name = value;
            }
        }
        public DataGridSettings DGS
        {
            get { return _dgs; }
            set
            {
                // Notification happens only when != reports that a different value arrived.
                if (_dgs != value)
                {
                    _dgs = value;
                    OnPropertyChanged("DGS");
                }
            }
        }

        public void LoadFromXml(XmlExtendedElement element)
        {
            if (element == null) return;
            Name = XmlExtendedDocument.CheckAttribute(element, "NAME", "");
            // If the DATA_GRID_SETTINGS child is absent, null is what the DataGridSettings
            // constructor receives.
            DGS = new DataGridSettings(element.SelectSingleNode("DATA_GRID_SETTINGS") as XmlExtendedElement);
        }
        public void SaveToXml(XmlExtendedElement parent)
        {
            XmlExtendedElement newelem = (XmlExtendedElement)parent.AddNodeWithPath(XML_NODE_NAME + "[new()]");
            newelem.AddNodeWithPath("@NAME", Name);
            DGS.SaveToXml(newelem);
        }
    }
}
