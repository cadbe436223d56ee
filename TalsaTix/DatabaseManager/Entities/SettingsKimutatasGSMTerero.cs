/*
 * Holds one named DataGridSettings object and reads and writes it as the KIMUTATAS_GSM_TERERO XML
 * element. LoadFromXml takes the name from the NAME attribute and builds DGS from the
 * DATA_GRID_SETTINGS child. SaveToXml writes a node with the same attribute and child, so a saved
 * object loads back into the same values. A null element on load leaves the empty name and new DGS
 * set by the constructor.
 */
using TalsaTix.Classes;
using TalsaTix.Interfaces;
using TalsaTix.Xml;

namespace TalsaTix.DatabaseManager.Entities
{
    public class SettingsKimutatasGSMTerero : EntityBase, IXmlStore
    {
        public const string XML_NODE_NAME = "KIMUTATAS_GSM_TERERO"; // DataGrid-ek

        static SettingsKimutatasGSMTerero _alap;
        /// <summary>
        /// Each read yields a new instance with a new DGS, never a shared default object.
        /// </summary>
        public static SettingsKimutatasGSMTerero Alap
        {
            get
            {
                var settings = new SettingsKimutatasGSMTerero();
                settings.Init();
                return settings;
            }
        }

        #region Statikus konstruktor
        static SettingsKimutatasGSMTerero()
        {
            _alap = new SettingsKimutatasGSMTerero();
            _alap.Init();
        }
        #endregion Statikus konstruktor

        string _name = "";
        #region Konstruktor
        public SettingsKimutatasGSMTerero()
        {
            Name = "";
            DGS = new DataGridSettings();
        }

        public SettingsKimutatasGSMTerero(XmlExtendedElement element)
            : this()
        {
            LoadFromXml(element);
        }

        #endregion Konstruktor

        public void Init()
        {
            DGS = new DataGridSettings();
        }

        /// <summary>
        /// Clears DGS in place. Unlike Init, it keeps the same DGS instance and so raises no DGS
        /// change notification from this class.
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

        DataGridSettings _dgs;
        public DataGridSettings DGS
        {
            get { return _dgs; }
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
            Name = element.CheckAttribute("NAME", "");
            DGS = new DataGridSettings(element.SelectSingleNode("DATA_GRID_SETTINGS") as XmlExtendedElement);
        }

        public void SaveToXml(XmlExtendedElement parent)
        {
            XmlExtendedElement node = (XmlExtendedElement)parent.AddNodeWithPath(string.Format("{0}[new()]", XML_NODE_NAME));
            node.AddNodeWithPath("@NAME", Name);
            DGS.SaveToXml(node);
        }
    }
}
