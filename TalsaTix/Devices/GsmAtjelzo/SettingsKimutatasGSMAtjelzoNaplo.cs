/*
 * Holds a name plus a data grid settings object and a chart settings object, and round-trips them
 * through one XML element named XML_NODE_NAME. Every constructor builds fresh defaults through
 * Init, and the XML constructor then overwrites them with LoadFromXml. SaveToXml writes the name
 * and asks both child settings to write themselves under the new element.
 */
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.Xml;

namespace TalsaTix.Devices.GsmAtjelzo
{
    public class SettingsKimutatasGSMAtjelzoNaplo : Classes.EntityBase, Interfaces.IXmlStore
    {
        public const string XML_NODE_NAME = "KIMUTATAS_GSMAtjelzo_NAPLO";
        private static SettingsKimutatasGSMAtjelzoNaplo _alap = new SettingsKimutatasGSMAtjelzoNaplo();
        public static SettingsKimutatasGSMAtjelzoNaplo Alap
        {
            // Each access builds and initialises a new instance, so callers can change the result
            // without affecting other callers.
            get
            {
                SettingsKimutatasGSMAtjelzoNaplo result = new SettingsKimutatasGSMAtjelzoNaplo();
                result.Init();
                return result;
            }
        }
        static SettingsKimutatasGSMAtjelzoNaplo()
        {
            _alap.Init();
        }

        string _name = "";
        public SettingsKimutatasGSMAtjelzoNaplo()
        {
            Name = "";
            Init();
        }
        public SettingsKimutatasGSMAtjelzoNaplo(XmlExtendedElement element)
            : this()
        {
            LoadFromXml(element);
        }

        public void Init()
        {
            // Replaces both objects instead of emptying them, so the property setters raise change
            // notifications for the new references.
            DGS = new DataGridSettings();
            CS = new WPF.Controls.ChartSettings("CHART");
        }
        /// <summary>
        /// Keeps the same DGS and CS instances and empties them, unlike Init, which swaps in new
        /// ones.
        /// </summary>
        public void Clear()
        {
            DGS.Clear();
            CS.Clear();
        }

        public string Name { get { return _name; } set { _name = value; } }

        DataGridSettings _dgs;
        WPF.Controls.ChartSettings _cs;
        public TalsaTix.DatabaseManager.Entities.DataGridSettings DGS
        {
            get { return _dgs; }
            set
            {
                // Compares references, so assigning the same instance raises no notification.
                if (_dgs != value)
                {
                    _dgs = value;
                    OnPropertyChanged("DGS");
                }
            }
        }
        public WPF.Controls.ChartSettings CS
        {
            get { return _cs; }
            set
            {
                if (_cs != value)
                {
                    _cs = value;
                    OnPropertyChanged("CS");
                }
            }
        }

        public void LoadFromXml(XmlExtendedElement element)
        {
            // A null element leaves the defaults set by the constructor.
            if (element == null) return;
            Name = XmlExtendedDocument.CheckAttribute(element, "NAME", "");
            // A missing child node turns into null through the as cast, and that null is passed on
            // to the settings constructor.
            DGS = new DataGridSettings(element.SelectSingleNode("DATA_GRID_SETTINGS") as XmlExtendedElement);
            CS = new WPF.Controls.ChartSettings(element.SelectSingleNode("CHART_SETTINGS") as XmlExtendedElement);
        }
        public void SaveToXml(XmlExtendedElement parent)
        {
            XmlExtendedElement element = (XmlExtendedElement)parent.AddNodeWithPath(string.Format("{0}[new()]", XML_NODE_NAME));
            // Writes the NAME attribute that LoadFromXml reads back, defaulting to an empty
            // string.
            element.AddNodeWithPath("@NAME", Name);
            DGS.SaveToXml(element);
            CS.SaveToXml(element);
        }
    }
}
