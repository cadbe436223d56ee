/*
 * Keeps one report's view settings, a name plus data grid settings, and moves them to and from
 * XML. Constructors set defaults, LoadFromXml overwrites them from an existing element, and
 * SaveToXml appends a fresh element under a parent.
 */
using TalsaTix.WPF.Controls;
using TalsaTix.Xml;

namespace TalsaTix.DatabaseManager.Entities
{
    public class SettingsKimutatasErtesites : TalsaTix.Classes.EntityBase, TalsaTix.Interfaces.IXmlStore
    {
        private static SettingsKimutatasErtesites _alap;
        /// <summary>
        /// Every read builds and initializes a new object, so callers never share or alter a common
        /// default.
        /// </summary>
        public static SettingsKimutatasErtesites Alap
        {
            get
            {
                SettingsKimutatasErtesites a = new SettingsKimutatasErtesites();
                a.Init();
                return a;
            }
        }

        public const string XML_NODE_NAME = "KIMUTATAS_ERTESITES";

        private string _name = "";
        private DataGridSettings _dgs;

        static SettingsKimutatasErtesites()
        {
            _alap = new SettingsKimutatasErtesites();
            _alap.Init();
        }
        public SettingsKimutatasErtesites()
        {

            Name = "";
            DGS = new DataGridSettings();
        }
        /// <summary>
        /// this() runs first, so a null element leaves the default Name and grid settings in place.
        /// </summary>
        public SettingsKimutatasErtesites(XmlExtendedElement element)
            : this()
        {

            LoadFromXml(element);
        }
        /// <summary>
        /// Init swaps in a new DataGridSettings, while Clear below empties the current one in place
        /// and leaves Name as it is.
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
                if (_dgs != value)
                {
                    _dgs = value;
                    OnPropertyChanged("DGS");
                }
            }
        }

        public void LoadFromXml(XmlExtendedElement element)
        {
            // Expects the KIMUTATAS_ERTESITES element itself, whereas SaveToXml takes its parent.
            if (element == null) return;
            Name = XmlExtendedDocument.CheckAttribute(element, "NAME", "");
            // With no DATA_GRID_SETTINGS child the as cast gives null, and that null is passed on
            // to the DataGridSettings constructor.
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
