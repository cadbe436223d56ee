/*
 * Turns a report's name, grid settings and chart settings into an XML element and back. Init
 * builds default grid and chart objects and is called from the parameterless constructor. The
 * element constructor then lets LoadFromXml overwrite all three. SaveToXml appends a new element
 * under the given parent, writing NAME, then the grid, then the chart.
 */
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.WPF.Controls;
using TalsaTix.Xml;

namespace TalsaTix.DatabaseManager.Entities
{
    /// <summary>
    /// View settings for the TalsaTix weather station log report, with a grid and a chart, stored
    /// under KIMUTATAS_TALSATIX_WEATHER_STATION_NAPLO.
    /// </summary>
    public class SettingsKimutatasTalsaTixWeatherStationNaplo : TalsaTix.Classes.EntityBase, TalsaTix.Interfaces.IXmlStore
    {
        private static SettingsKimutatasTalsaTixWeatherStationNaplo _alap;
        /// <summary>
        /// Every read constructs and initializes a new object, so changes to one never reach
        /// another read.
        /// </summary>
        public static SettingsKimutatasTalsaTixWeatherStationNaplo Alap
        {
            get
            {
                SettingsKimutatasTalsaTixWeatherStationNaplo a = new SettingsKimutatasTalsaTixWeatherStationNaplo();
                a.Init();
                return a;
            }
        }

        public const string XML_NODE_NAME = "KIMUTATAS_TALSATIX_WEATHER_STATION_NAPLO";

        private string _name = "";
        private DataGridSettings _dgs;
        private ChartSettings _cs;

        static SettingsKimutatasTalsaTixWeatherStationNaplo()
        {
            _alap = new SettingsKimutatasTalsaTixWeatherStationNaplo();
            _alap.Init();
        }
        public SettingsKimutatasTalsaTixWeatherStationNaplo()
        {

            Name = "";
            Init();
        }
        /// <summary>
        /// Defaults from this() stay in place if element is null, since LoadFromXml returns early.
        /// </summary>
        public SettingsKimutatasTalsaTixWeatherStationNaplo(XmlExtendedElement element)
            : this()
        {

            LoadFromXml(element);
        }
        /// <summary>
        /// Replaces DGS and CS with new objects; the chart default is built from the string
        /// "CHART", not from XML.
        /// </summary>
        public void Init()
        {
            DGS = new DataGridSettings();
            CS = new ChartSettings("CHART");
        }
        /// <summary>
        /// Clears the existing grid and chart objects rather than replacing them; Name is
        /// unchanged.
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
                // A notification goes out only when != reports a different chart settings object.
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
            Name = XmlExtendedDocument.CheckAttribute(element, "NAME", "");
            DGS = new DataGridSettings(element.SelectSingleNode("DATA_GRID_SETTINGS") as XmlExtendedElement);
            // A missing CHART_SETTINGS child gives null through the as cast, and that null is
            // passed to the ChartSettings constructor.
            CS = new ChartSettings(element.SelectSingleNode("CHART_SETTINGS") as XmlExtendedElement);
        }
        public void SaveToXml(XmlExtendedElement parent)
        {
            XmlExtendedElement newelem = (XmlExtendedElement)parent.AddNodeWithPath(XML_NODE_NAME + "[new()]");
            newelem.AddNodeWithPath("@NAME", Name);
            DGS.SaveToXml(newelem);
            CS.SaveToXml(newelem);
        }
    }
}
