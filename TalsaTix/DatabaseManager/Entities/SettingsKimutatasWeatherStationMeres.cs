/*
 * Stores one report's name, grid settings and chart settings and moves them to and from an XML
 * element named by XML_NODE_NAME. Init sets up default grid and chart objects and runs from the
 * parameterless constructor. LoadFromXml overwrites name, grid and chart from an element, and
 * SaveToXml appends a new element holding them.
 */
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.WPF.Controls;
using TalsaTix.Xml;

namespace TalsaTix.DatabaseManager.Entities
{
    public class SettingsKimutatasWeatherStationMeres : TalsaTix.Classes.EntityBase, TalsaTix.Interfaces.IXmlStore
    {
        private static SettingsKimutatasWeatherStationMeres _alap;
        /// <summary>
        /// Returns a freshly built and initialized object each time it is read.
        /// </summary>
        public static SettingsKimutatasWeatherStationMeres Alap
        {
            get
            {
                SettingsKimutatasWeatherStationMeres a = new SettingsKimutatasWeatherStationMeres();
                a.Init();
                return a;
            }
        }

        public const string XML_NODE_NAME = "KIMUTATAS_WEATHER_STATION_MERES";

        private string _name = "";
        private DataGridSettings _dgs;
        private ChartSettings _cs;

        static SettingsKimutatasWeatherStationMeres()
        {
            _alap = new SettingsKimutatasWeatherStationMeres();
            _alap.Init();
        }
        public SettingsKimutatasWeatherStationMeres()
        {

            Name = "";
            Init();
        }
        /// <summary>
        /// this() runs before LoadFromXml, so a null element still yields the Init defaults.
        /// </summary>
        public SettingsKimutatasWeatherStationMeres(XmlExtendedElement element)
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
        /// Works on the current DGS and CS in place, unlike Init, and keeps Name.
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
                // As with DGS, no notification is raised when != sees the same value again.
                if (_cs != value)
                {
                    _cs = value;
                    OnPropertyChanged("CS");
                }
            }
        }

        public void LoadFromXml(XmlExtendedElement element)
        {
            // Must receive the KIMUTATAS_WEATHER_STATION_MERES element itself; a null argument
            // returns with no change.
            if (element == null) return;
            Name = XmlExtendedDocument.CheckAttribute(element, "NAME", "");
            DGS = new DataGridSettings(element.SelectSingleNode("DATA_GRID_SETTINGS") as XmlExtendedElement);
            CS = new ChartSettings(element.SelectSingleNode("CHART_SETTINGS") as XmlExtendedElement);
        }
        public void SaveToXml(XmlExtendedElement parent)
        {
            // The explicit cast throws InvalidCastException when the added node is not an
            // XmlExtendedElement.
            XmlExtendedElement newelem = (XmlExtendedElement)parent.AddNodeWithPath(XML_NODE_NAME + "[new()]");
            newelem.AddNodeWithPath("@NAME", Name);
            DGS.SaveToXml(newelem);
            CS.SaveToXml(newelem);
        }
    }
}
