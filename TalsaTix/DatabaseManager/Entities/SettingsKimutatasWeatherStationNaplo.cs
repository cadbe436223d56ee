/*
 * Serializes a report's view settings, its name, data grid settings and chart settings, into an
 * XML element named by XML_NODE_NAME and reads them back. The parameterless constructor calls Init
 * for default grid and chart objects, and the element constructor loads over them. SaveToXml
 * appends a new element under a parent, with NAME followed by the grid and chart settings.
 */
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.WPF.Controls;
using TalsaTix.Xml;

namespace TalsaTix.DatabaseManager.Entities
{
    public class SettingsKimutatasWeatherStationNaplo : TalsaTix.Classes.EntityBase, TalsaTix.Interfaces.IXmlStore
    {
        private static SettingsKimutatasWeatherStationNaplo _alap;
        /// <summary>
        /// Each read makes and initializes a new instance rather than returning one shared object.
        /// </summary>
        public static SettingsKimutatasWeatherStationNaplo Alap
        {
            get
            {
                SettingsKimutatasWeatherStationNaplo a = new SettingsKimutatasWeatherStationNaplo();
                a.Init();
                return a;
            }
        }

        public const string XML_NODE_NAME = "KIMUTATAS_WEATHER_STATION_NAPLO";

        private string _name = "";
        private DataGridSettings _dgs;
        private ChartSettings _cs;

        static SettingsKimutatasWeatherStationNaplo()
        {
            _alap = new SettingsKimutatasWeatherStationNaplo();
            _alap.Init();
        }
        public SettingsKimutatasWeatherStationNaplo()
        {

            Name = "";
            Init();
        }
        /// <summary>
        /// The chained this() makes sure defaults are present even if element is null.
        /// </summary>
        public SettingsKimutatasWeatherStationNaplo(XmlExtendedElement element)
            : this()
        {

            LoadFromXml(element);
        }
        public void Init()
        {
            DGS = new DataGridSettings();
            CS = new ChartSettings("CHART");
        }
        public void Clear()
        {
            DGS.Clear();
            CS.Clear();
        }

        /// <summary>
        /// Assigning Name sends no change notification, unlike DGS and CS.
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
            // Reads NAME, then the DATA_GRID_SETTINGS and CHART_SETTINGS children, each assigned
            // through its notifying setter.
            Name = XmlExtendedDocument.CheckAttribute(element, "NAME", "");
            DGS = new DataGridSettings(element.SelectSingleNode("DATA_GRID_SETTINGS") as XmlExtendedElement);
            CS = new ChartSettings(element.SelectSingleNode("CHART_SETTINGS") as XmlExtendedElement);
        }
        public void SaveToXml(XmlExtendedElement parent)
        {
            // LoadFromXml expects the element created here, not parent.
            XmlExtendedElement newelem = (XmlExtendedElement)parent.AddNodeWithPath(XML_NODE_NAME + "[new()]");
            newelem.AddNodeWithPath("@NAME", Name);
            DGS.SaveToXml(newelem);
            CS.SaveToXml(newelem);
        }
    }
}
