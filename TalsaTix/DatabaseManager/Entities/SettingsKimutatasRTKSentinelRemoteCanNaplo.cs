/*
 * Holds the view settings of one report, its name and data grid settings, and writes or reads them
 * as an XML element named by XML_NODE_NAME. Objects start from defaults. LoadFromXml replaces the
 * name and grid settings from a given element, and SaveToXml appends a new element under a parent.
 */
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.WPF.Controls;
using TalsaTix.Xml;

namespace TalsaTix.DatabaseManager.Entities
{
    public class SettingsKimutatasRTKSentinelRemoteCanNaplo : TalsaTix.Classes.EntityBase, TalsaTix.Interfaces.IXmlStore
    {
        private static SettingsKimutatasRTKSentinelRemoteCanNaplo _alap;
        /// <summary>
        /// Each read returns a separately built and initialized object.
        /// </summary>
        public static SettingsKimutatasRTKSentinelRemoteCanNaplo Alap
        {
            get
            {
                SettingsKimutatasRTKSentinelRemoteCanNaplo a = new SettingsKimutatasRTKSentinelRemoteCanNaplo();
                a.Init();
                return a;
            }
        }

        public const string XML_NODE_NAME = "KIMUTATAS_RTK_SENTINEL_REMOTE_CAN_NAPLO";

        private string _name = "";
        private DataGridSettings _dgs;

        static SettingsKimutatasRTKSentinelRemoteCanNaplo()
        {
            _alap = new SettingsKimutatasRTKSentinelRemoteCanNaplo();
            _alap.Init();
        }
        public SettingsKimutatasRTKSentinelRemoteCanNaplo()
        {

            Name = "";
            DGS = new DataGridSettings();
        }
        /// <summary>
        /// Chains to this(), so defaults exist even when element is null.
        /// </summary>
        public SettingsKimutatasRTKSentinelRemoteCanNaplo(XmlExtendedElement element)
            : this()
        {

            LoadFromXml(element);
        }
        public void Init()
        {
            DGS = new DataGridSettings();
        }
        /// <summary>
        /// Clears the grid settings already held, where Init would swap in a new object; Name is
        /// left alone.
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
            // The argument is the element itself; SaveToXml takes the parent instead.
            if (element == null) return;
            Name = XmlExtendedDocument.CheckAttribute(element, "NAME", "");
            DGS = new DataGridSettings(element.SelectSingleNode("DATA_GRID_SETTINGS") as XmlExtendedElement);
        }
        public void SaveToXml(XmlExtendedElement parent)
        {
            // The node returned is cast explicitly, throwing InvalidCastException if it is of
            // another type.
            XmlExtendedElement newelem = (XmlExtendedElement)parent.AddNodeWithPath(XML_NODE_NAME + "[new()]");
            newelem.AddNodeWithPath("@NAME", Name);
            DGS.SaveToXml(newelem);
        }
    }
}
