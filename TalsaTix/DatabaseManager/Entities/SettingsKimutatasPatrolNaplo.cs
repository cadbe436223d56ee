/*
 * Persists one report's view setup, a name with grid and chart settings, as an XML element called
 * XML_NODE_NAME. Init creates the default grid and chart objects and is called by the
 * parameterless constructor. The element constructor loads over these defaults, and SaveToXml
 * writes the three values back under a new element.
 */
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.WPF.Controls;
using TalsaTix.Xml;

namespace TalsaTix.DatabaseManager.Entities
{
    public class SettingsKimutatasPatrolNaplo : TalsaTix.Classes.EntityBase, TalsaTix.Interfaces.IXmlStore
    {
        private static SettingsKimutatasPatrolNaplo _alap;
        /// <summary>
        /// Builds a separate initialized object per read instead of handing out a shared default.
        /// </summary>
        public static SettingsKimutatasPatrolNaplo Alap
        {
            get
            {
                SettingsKimutatasPatrolNaplo a = new SettingsKimutatasPatrolNaplo();
                a.Init();
                return a;
            }
        }

        public const string XML_NODE_NAME = "KIMUTATAS_PATROL_NAPLO";

        private string _name = "";
        private DataGridSettings _dgs;
        private ChartSettings _cs;

        static SettingsKimutatasPatrolNaplo()
        {
            _alap = new SettingsKimutatasPatrolNaplo();
            _alap.Init();
        }
        public SettingsKimutatasPatrolNaplo()
        {

            Name = "";
            Init();
        }
        /// <summary>
        /// With a null element, LoadFromXml returns at once and the Init defaults remain.
        /// </summary>
        public SettingsKimutatasPatrolNaplo(XmlExtendedElement element)
            : this()
        {

            LoadFromXml(element);
        }
        public void Init()
        {
            DGS = new DataGridSettings();
            CS = new ChartSettings("CHART");
        }
        /// <summary>
        /// Calls Clear on the current grid and chart objects instead of replacing them as Init
        /// does; Name stays.
        /// </summary>
        public void Clear()
        {
            DGS.Clear();
            CS.Clear();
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
        public ChartSettings CS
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
            if (element == null) return;
            // Reads NAME before the grid and chart, and both objects are assigned through their
            // notifying setters.
            Name = XmlExtendedDocument.CheckAttribute(element, "NAME", "");
            DGS = new DataGridSettings(element.SelectSingleNode("DATA_GRID_SETTINGS") as XmlExtendedElement);
            CS = new ChartSettings(element.SelectSingleNode("CHART_SETTINGS") as XmlExtendedElement);
        }
        public void SaveToXml(XmlExtendedElement parent)
        {
            // LoadFromXml later needs this created element, not parent, and looks inside it for
            // DATA_GRID_SETTINGS and CHART_SETTINGS children.
            XmlExtendedElement newelem = (XmlExtendedElement)parent.AddNodeWithPath(XML_NODE_NAME + "[new()]");
            newelem.AddNodeWithPath("@NAME", Name);
            DGS.SaveToXml(newelem);
            CS.SaveToXml(newelem);
        }
    }
}
