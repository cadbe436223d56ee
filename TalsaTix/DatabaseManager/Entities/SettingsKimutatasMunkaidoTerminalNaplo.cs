/*
 * Carries a report's name and data grid settings and converts them to and from an XML element
 * named by XML_NODE_NAME. The constructor fills in defaults, and LoadFromXml overwrites them when
 * given an element. SaveToXml adds a new element under the parent with NAME and the grid settings.
 */
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.WPF.Controls;
using TalsaTix.Xml;

namespace TalsaTix.DatabaseManager.Entities
{
    public class SettingsKimutatasMunkaidoTerminalNaplo : TalsaTix.Classes.EntityBase, TalsaTix.Interfaces.IXmlStore
    {
        private static SettingsKimutatasMunkaidoTerminalNaplo _alap;
        /// <summary>
        /// Yields a newly built, initialized object each time it is read.
        /// </summary>
        public static SettingsKimutatasMunkaidoTerminalNaplo Alap
        {
            get
            {
                SettingsKimutatasMunkaidoTerminalNaplo a = new SettingsKimutatasMunkaidoTerminalNaplo();
                a.Init();
                return a;
            }
        }

        public const string XML_NODE_NAME = "KIMUTATAS_MUNKAIDO_TERMINAL_NAPLO";

        private string _name = "";
        private DataGridSettings _dgs;

        static SettingsKimutatasMunkaidoTerminalNaplo()
        {
            _alap = new SettingsKimutatasMunkaidoTerminalNaplo();
            _alap.Init();
        }
        public SettingsKimutatasMunkaidoTerminalNaplo()
        {

            Name = "";
            DGS = new DataGridSettings();
        }
        /// <summary>
        /// Runs this() before loading, so a null element yields an object with an empty Name and
        /// default grid settings.
        /// </summary>
        public SettingsKimutatasMunkaidoTerminalNaplo(XmlExtendedElement element)
            : this()
        {

            LoadFromXml(element);
        }
        public void Init()
        {
            DGS = new DataGridSettings();
        }
        /// <summary>
        /// Resets only the grid settings, in place; Name is kept.
        /// </summary>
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
            // Assigning the object already held raises no PropertyChanged, as the != check skips
            // it.
            set
            {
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
            DGS = new DataGridSettings(element.SelectSingleNode("DATA_GRID_SETTINGS") as XmlExtendedElement);
        }
        public void SaveToXml(XmlExtendedElement parent)
        {
            // An explicit cast, so a returned node of another type throws InvalidCastException.
            XmlExtendedElement newelem = (XmlExtendedElement)parent.AddNodeWithPath(XML_NODE_NAME + "[new()]");
            newelem.AddNodeWithPath("@NAME", Name);
            DGS.SaveToXml(newelem);
        }
    }
}
