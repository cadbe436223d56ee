/*
 * Carries a report's display settings (a name, a data grid configuration and a chart
 * configuration) and stores them in an XML element named KIMUTATAS_TALSATIX_WEATHER_STATION_MERES.
 * Init runs during every construction, so the two settings objects exist before any load.
 * LoadFromXml takes the NAME attribute and rebuilds DGS and CS from the DATA_GRID_SETTINGS and
 * CHART_SETTINGS children. SaveToXml writes the same three pieces under a newly added child of the
 * given parent.
 */
using System.Windows.Forms;
using System.Windows;
using TalsaTix.Xml;
using TalsaTix.Classes;
using TalsaTix.WPF.Controls;

namespace TalsaTix.DatabaseManager.Entities
{
    public class SettingsKimutatasTalsaTixWeatherStationMeres : EntityBase, Interfaces.IXmlStore
    {
        #region CONST
        #region XML

        public const string XML_NODE_NAME = @"KIMUTATAS_TALSATIX_WEATHER_STATION_MERES";

        #endregion
        #endregion

        private static SettingsKimutatasTalsaTixWeatherStationMeres _alap ;
        /// <summary>
        /// Every access constructs and returns its own default instance, so edits to one are not
        /// shared.
        /// </summary>
        public static SettingsKimutatasTalsaTixWeatherStationMeres Alap { get{ SettingsKimutatasTalsaTixWeatherStationMeres se = new SettingsKimutatasTalsaTixWeatherStationMeres() ; se.Init() ; return se ; } }
        /// <summary>
        /// Runs once per type, before its first use, and sets _alap to an instance built with
        /// default settings.
        /// </summary>
        static SettingsKimutatasTalsaTixWeatherStationMeres() {_alap = new SettingsKimutatasTalsaTixWeatherStationMeres() ; _alap.Init();}

        private string _name = "" ;
        #region Functions

        #region Constructor

        public SettingsKimutatasTalsaTixWeatherStationMeres()
        {
            Name = "";
            Init() ;
        }

        /// <summary>
        /// Loads after the this() defaults, so a null element yields an empty name with default
        /// grid and chart settings.
        /// </summary>
        public SettingsKimutatasTalsaTixWeatherStationMeres(XmlExtendedElement element) : this()
        {
            LoadFromXml(element) ;
        }

        #endregion
        #region Init

        /// <summary>
        /// Uses the property setters, so any binding to DGS or CS is told about the new objects.
        /// </summary>
        public void Init()
        {
            DGS = new DataGridSettings();
            CS = new ChartSettings(@"CHART") ;
        }

        /// <summary>
        /// Clears the held objects in place; their references, and any bindings to them, are kept.
        /// </summary>
        public void Clear()
        {
            DGS.Clear();
            CS.Clear();
        }

        #endregion
        #endregion
        #region Properties

        public string Name
        {
            get {
                return _name;
            }
            set {
                _name = value ;
            }
        }

        private DataGridSettings _dgs ;
        public DataGridSettings DGS
        {
            get {
                return _dgs;
            }
            set {
                // Notifies only when a different reference is assigned.
                if (_dgs != value)
                {
                    _dgs = value;
                    OnPropertyChanged("DGS");
                }
            }
        }
        private ChartSettings _cs ;
        public ChartSettings CS
        {
            get {
                return _cs;
            }
            set {
                if (_cs != value)
                {
                    _cs = value;
                    OnPropertyChanged("CS");
                }
            }
        }
        #endregion

        #region IXmlStore Members

        public void LoadFromXml(XmlExtendedElement element)
        {
            if (element == null) return;
            // Falls back to an empty name when the NAME attribute is missing.
            Name = XmlExtendedDocument.CheckAttribute(element, "NAME", "");
            DGS = new DataGridSettings(element.SelectSingleNode(@"DATA_GRID_SETTINGS") as XmlExtendedElement);
            // The as-cast gives null when the CHART_SETTINGS child is absent, and that null goes
            // to the ChartSettings constructor.
            CS = new ChartSettings(element.SelectSingleNode(@"CHART_SETTINGS") as XmlExtendedElement);
        }

        public void SaveToXml(XmlExtendedElement parent)
        {
            // Creates a new child named XML_NODE_NAME with the [new()] path suffix on each call,
            // then writes NAME, the grid settings and the chart settings beneath it.
            XmlExtendedElement el = (XmlExtendedElement)parent.AddNodeWithPath(string.Format("{0}[new()]", XML_NODE_NAME));
            el.AddNodeWithPath("@NAME", Name);
            DGS.SaveToXml(el);
            CS.SaveToXml(el);
        }

        #endregion
    }
}
