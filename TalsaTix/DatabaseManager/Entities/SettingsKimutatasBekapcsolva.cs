/*
 * Stores a name together with one DataGridSettings object and round-trips them through XML under
 * the KIMUTATAS_BEKAPCSOLVA element. Construction sets an empty name and a new DGS first. The
 * element constructor then hands the element to LoadFromXml, which replaces the name from the NAME
 * attribute (empty when absent) and rebuilds DGS from the DATA_GRID_SETTINGS child. SaveToXml
 * mirrors that layout.
 */
using TalsaTix.Classes;
using TalsaTix.Interfaces;

namespace TalsaTix.DatabaseManager.Entities
{
    using TalsaTix.Xml;

    public class SettingsKimutatasBekapcsolva : EntityBase, IXmlStore
    {
        public const string XML_NODE_NAME = "KIMUTATAS_BEKAPCSOLVA"; // DataGrid-ek;

        static SettingsKimutatasBekapcsolva _alap;
        /// <summary>
        /// Returns a freshly built instance each time rather than a shared one, so edits to it stay
        /// local.
        /// </summary>
        public static SettingsKimutatasBekapcsolva Alap
        {
            get
            {
                var settings = new SettingsKimutatasBekapcsolva();
                settings.Init();
                return settings;
            }
        }

        #region Statikus konstruktor
        static SettingsKimutatasBekapcsolva()
        {
            _alap = new SettingsKimutatasBekapcsolva();
            _alap.Init();
        }
        #endregion Statikus konstruktor

        #region Konstruktor
        string _name = "";
        public SettingsKimutatasBekapcsolva()
        {
            Name = "";
            DGS = new DataGridSettings();
        }

        public SettingsKimutatasBekapcsolva(XmlExtendedElement element)
            : this()
        {
            LoadFromXml(element);
        }

        #endregion Konstruktor

        /// <summary>
        /// Replaces DGS with a new object through the setter, which raises the DGS change
        /// notification when the new value compares unequal to the old one; Clear keeps the object
        /// instead.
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
            // Gets the XML_NODE_NAME node under parent through a "[new()]" path and writes NAME on
            // it. It then has DGS write its settings inside that node, matching what LoadFromXml
            // reads.
            XmlExtendedElement node = (XmlExtendedElement)parent.AddNodeWithPath(string.Format("{0}[new()]", XML_NODE_NAME));
            node.AddNodeWithPath("@NAME", Name);
            DGS.SaveToXml(node);
        }
    }
}
