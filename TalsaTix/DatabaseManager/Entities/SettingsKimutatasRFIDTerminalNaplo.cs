/*
 * Stores one report's name and data grid settings and maps them onto an XML element named by
 * XML_NODE_NAME. The parameterless constructor sets defaults, and LoadFromXml reads the NAME
 * attribute and a DATA_GRID_SETTINGS child over them. SaveToXml appends a new element under a
 * parent.
 */
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.WPF.Controls;
using TalsaTix.Xml;

namespace TalsaTix.DatabaseManager.Entities
{
    public class SettingsKimutatasRFIDTerminalNaplo : TalsaTix.Classes.EntityBase, TalsaTix.Interfaces.IXmlStore
    {
        private static SettingsKimutatasRFIDTerminalNaplo _alap;
        /// <summary>
        /// A new instance is made and initialized on every read.
        /// </summary>
        public static SettingsKimutatasRFIDTerminalNaplo Alap
        {
            get
            {
                SettingsKimutatasRFIDTerminalNaplo a = new SettingsKimutatasRFIDTerminalNaplo();
                a.Init();
                return a;
            }
        }

        public const string XML_NODE_NAME = "KIMUTATAS_RFID_TERMINAL_NAPLO";

        private string _name = "";
        private DataGridSettings _dgs;

        static SettingsKimutatasRFIDTerminalNaplo()
        {
            _alap = new SettingsKimutatasRFIDTerminalNaplo();
            _alap.Init();
        }
        public SettingsKimutatasRFIDTerminalNaplo()
        {

            Name = "";
            DGS = new DataGridSettings();
        }
        /// <summary>
        /// this() runs first, so an empty Name and default grid settings remain when element is
        /// null.
        /// </summary>
        public SettingsKimutatasRFIDTerminalNaplo(XmlExtendedElement element)
            : this()
        {

            LoadFromXml(element);
        }
        public void Init()
        {
            DGS = new DataGridSettings();
        }
        public void Clear()
        {
            DGS.Clear();
        }

        /// <summary>
        /// Unlike DGS, assigning Name raises no change notification.
        /// </summary>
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
                // The setter stays silent if != finds the incoming value equal to the current one.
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
            // A missing grid child leaves the as cast with null, which the DataGridSettings
            // constructor then receives.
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
