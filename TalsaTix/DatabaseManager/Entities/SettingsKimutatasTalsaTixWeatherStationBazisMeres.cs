/*
 * Stores a report's display settings (a name, grid settings and chart settings) and moves them to
 * and from an XML element named KIMUTATAS_TALSATIX_WEATHER_STATION_BAZIS_MERES. Both constructors
 * run Init, so DGS and CS hold defaults until LoadFromXml replaces them with instances built from
 * the DATA_GRID_SETTINGS and CHART_SETTINGS children. A null element keeps the defaults. SaveToXml
 * appends a new child to the parent and writes the name attribute and both settings objects under
 * it.
 */
using System.Windows.Forms;
using System.Windows;
using TalsaTix.Xml;
using TalsaTix.Classes;
using TalsaTix.WPF.Controls;

namespace TalsaTix.DatabaseManager.Entities
{
    public class SettingsKimutatasTalsaTixWeatherStationBazisMeres : EntityBase, Interfaces.IXmlStore
    {
        #region CONST
        #region XML

        public const string XML_NODE_NAME = @"KIMUTATAS_TALSATIX_WEATHER_STATION_BAZIS_MERES";

        #endregion
        #endregion

        private static SettingsKimutatasTalsaTixWeatherStationBazisMeres _alap ;
        /// <summary>
        /// Each read builds a new default instance, so changes made through one returned object are
        /// never seen through another.
        /// </summary>
        public static SettingsKimutatasTalsaTixWeatherStationBazisMeres Alap { get{ SettingsKimutatasTalsaTixWeatherStationBazisMeres se = new SettingsKimutatasTalsaTixWeatherStationBazisMeres() ; se.Init() ; return se ; } }
        /// <summary>
        /// Runs once, before the type is first used, and fills the static _alap field with a
        /// default instance.
        /// </summary>
        static SettingsKimutatasTalsaTixWeatherStationBazisMeres() {_alap = new SettingsKimutatasTalsaTixWeatherStationBazisMeres() ; _alap.Init();}

        private string _name = "" ;
        #region Functions

        #region Constructor

        public SettingsKimutatasTalsaTixWeatherStationBazisMeres()
        {
            Name = "";
            Init() ;
        }

        /// <summary>
        /// Defaults are set up by this() before loading, so a null element leaves an empty name
        /// with default grid and chart settings.
        /// </summary>
        public SettingsKimutatasTalsaTixWeatherStationBazisMeres(XmlExtendedElement element) : this()
        {
            LoadFromXml(element) ;
        }

        #endregion
        #region Init

        /// <summary>
        /// Assigning through the properties raises DGS and CS change notifications whenever the new
        /// instance differs from the old one.
        /// </summary>
        public void Init()
        {
            DGS = new DataGridSettings();
            CS = new ChartSettings(@"CHART") ;
        }

        /// <summary>
        /// Resets the current objects in place, so anyone holding references to them sees the
        /// cleared state.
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
                // Compares references: only a different instance triggers OnPropertyChanged.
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
            // An absent NAME attribute gives the empty string passed as the fallback.
            Name = XmlExtendedDocument.CheckAttribute(element, "NAME", "");
            // Builds a new object even when the child is absent; in that case the as-cast passes
            // null.
            DGS = new DataGridSettings(element.SelectSingleNode(@"DATA_GRID_SETTINGS") as XmlExtendedElement);
            CS = new ChartSettings(element.SelectSingleNode(@"CHART_SETTINGS") as XmlExtendedElement);
        }

        public void SaveToXml(XmlExtendedElement parent)
        {
            // Adds a fresh child under parent on every call, using the fixed XML_NODE_NAME, then
            // writes NAME, the grid settings and the chart settings into it in that order.
            XmlExtendedElement el = (XmlExtendedElement)parent.AddNodeWithPath(string.Format("{0}[new()]", XML_NODE_NAME));
            el.AddNodeWithPath("@NAME", Name);
            DGS.SaveToXml(el);
            CS.SaveToXml(el);
        }

        #endregion
    }
}
