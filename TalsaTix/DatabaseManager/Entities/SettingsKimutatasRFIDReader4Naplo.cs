/*
 * Keeps a report's name and grid view settings and saves them as, or loads them from, an XML
 * element named by XML_NODE_NAME. Defaults come from the constructor, and the element constructor
 * and LoadFromXml replace them. SaveToXml appends the data as a new child of a parent element.
 */
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.WPF.Controls;
using TalsaTix.Xml;

namespace TalsaTix.DatabaseManager.Entities
{
    public class SettingsKimutatasRFIDReader4Naplo : TalsaTix.Classes.EntityBase, TalsaTix.Interfaces.IXmlStore
    {
        private static SettingsKimutatasRFIDReader4Naplo _alap;
        /// <summary>
        /// Gives out a new, initialized object per read.
        /// </summary>
        public static SettingsKimutatasRFIDReader4Naplo Alap
        {
            get
            {
                SettingsKimutatasRFIDReader4Naplo a = new SettingsKimutatasRFIDReader4Naplo();
                a.Init();
                return a;
            }
        }

        public const string XML_NODE_NAME = "KIMUTATAS_RFID_READER4_NAPLO";

        private string _name = "";
        private DataGridSettings _dgs;

        static SettingsKimutatasRFIDReader4Naplo()
        {
            _alap = new SettingsKimutatasRFIDReader4Naplo();
            _alap.Init();
        }
        public SettingsKimutatasRFIDReader4Naplo()
        {

            Name = "";
            DGS = new DataGridSettings();
        }
        /// <summary>
        /// Defaults are set by this() before loading, and a null element keeps them.
        /// </summary>
        public SettingsKimutatasRFIDReader4Naplo(XmlExtendedElement element)
            : this()
        {

            LoadFromXml(element);
        }
        public void Init()
        {
            DGS = new DataGridSettings();
        }
        /// <summary>
        /// Works on the current grid settings object in place and does not touch Name.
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
            // Needs the element built by SaveToXml, not the parent passed to it; null returns with
            // nothing changed.
            if (element == null) return;
            Name = XmlExtendedDocument.CheckAttribute(element, "NAME", "");
            DGS = new DataGridSettings(element.SelectSingleNode("DATA_GRID_SETTINGS") as XmlExtendedElement);
        }
        public void SaveToXml(XmlExtendedElement parent)
        {
            // The cast is explicit and throws InvalidCastException if the node returned is not an
            // XmlExtendedElement.
            XmlExtendedElement newelem = (XmlExtendedElement)parent.AddNodeWithPath(XML_NODE_NAME + "[new()]");
            newelem.AddNodeWithPath("@NAME", Name);
            DGS.SaveToXml(newelem);
        }
    }
}
