/*
 * Holds the saved display settings of a derived-meteorology report: a name, a data grid settings
 * object and a chart settings object, which are read from and written back to an extended XML
 * element. The abstract base does all of the loading and saving. Its four subclasses differ only
 * in the element name that GetNodeName returns, and SaveToXml uses that name for the child it
 * creates. Every constructor path runs Init first, so DGS and CS are non-null even when a null
 * element means nothing is loaded. Loading replaces both objects with fresh ones built from the
 * DATA_GRID_SETTINGS and CHART_SETTINGS children.
 */
using System.Windows.Forms;
using System.Windows;
using TalsaTix.Xml;
using TalsaTix.Classes;
using TalsaTix.WPF.Controls;

namespace TalsaTix.DatabaseManager.Entities
{
    public abstract class SettingsKimutatasMeteorologiaSzarmaztatottAdat : EntityBase, Interfaces.IXmlStore
    {
        /// <summary>
        /// Supplies the element name that SaveToXml writes; for example,
        /// SettingsKimutatasMeteorologiaSzarmaztatottAdatNapi returns
        /// KIMUTATAS_METEOROLOGIA_SZARMAZTATOTT_ADAT_NAPI. LoadFromXml never checks this name, so
        /// the caller must pass the matching element.
        /// </summary>
        public abstract string GetNodeName();

        private string _name = "" ;
        #region Functions

        #region Constructor

        /// <summary>
        /// Sets Name to empty and builds default grid and chart settings, so the properties can be
        /// used before any XML is loaded.
        /// </summary>
        public SettingsKimutatasMeteorologiaSzarmaztatottAdat()
        {
            Name = "";
            Init() ;
        }

        /// <summary>
        /// Chains to the default constructor so the defaults exist first; when element is null,
        /// LoadFromXml returns at once and those defaults remain.
        /// </summary>
        public SettingsKimutatasMeteorologiaSzarmaztatottAdat(XmlExtendedElement element) : this()
        {
            LoadFromXml(element) ;
        }

        #endregion
        #region Init

        /// <summary>
        /// Replaces both settings objects with new default instances; because the new references
        /// differ from the old ones, the setters raise PropertyChanged for DGS and CS. The chart
        /// settings get the identifier CHART.
        /// </summary>
        public void Init()
        {
            DGS = new DataGridSettings();
            CS = new ChartSettings(@"CHART") ;
        }

        /// <summary>
        /// Empties the existing objects in place instead of replacing them, so no property change
        /// is raised for DGS or CS here.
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
                // Compares references, so assigning the same instance again raises no
                // notification.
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
            // Passes "" as the fallback value for the NAME attribute.
            Name = XmlExtendedDocument.CheckAttribute(element, "NAME", "");
            // If the child is missing or is not an XmlExtendedElement, the as-cast hands null to
            // the constructor.
            DGS = new DataGridSettings(element.SelectSingleNode(@"DATA_GRID_SETTINGS") as XmlExtendedElement);
            CS = new ChartSettings(element.SelectSingleNode(@"CHART_SETTINGS") as XmlExtendedElement);
        }

        public void SaveToXml(XmlExtendedElement parent)
        {
            // The path is the node name followed by [new()], for example
            // KIMUTATAS_METEOROLOGIA_SZARMAZTATOTT_ADAT_HAVI[new()]. The returned node is cast and
            // becomes the parent of NAME and both settings blocks.
            XmlExtendedElement el = (XmlExtendedElement)parent.AddNodeWithPath(string.Format("{0}[new()]", GetNodeName()));
            el.AddNodeWithPath("@NAME", Name);
            // Each settings object writes itself under the new element, and LoadFromXml reads them
            // back from the DATA_GRID_SETTINGS and CHART_SETTINGS children.
            DGS.SaveToXml(el);
            CS.SaveToXml(el);
        }

        #endregion
    }

    /// <summary>
    /// Only sets the element name used when saving; all state and loading come from the base.
    /// </summary>
    public class SettingsKimutatasMeteorologiaSzarmaztatottAdatOrai : SettingsKimutatasMeteorologiaSzarmaztatottAdat
    {
        #region CONST
        #region XML

        public const string XML_NODE_NAME = @"KIMUTATAS_METEOROLOGIA_SZARMAZTATOTT_ADAT_ORAI";

        #endregion
        #endregion

        public SettingsKimutatasMeteorologiaSzarmaztatottAdatOrai() : base() { }
        public SettingsKimutatasMeteorologiaSzarmaztatottAdatOrai(XmlExtendedElement element) : base(element) { }

        public override string GetNodeName() {return XML_NODE_NAME;}
    }

    public class SettingsKimutatasMeteorologiaSzarmaztatottAdatNapi : SettingsKimutatasMeteorologiaSzarmaztatottAdat
    {
        #region CONST
        #region XML

        public const string XML_NODE_NAME = @"KIMUTATAS_METEOROLOGIA_SZARMAZTATOTT_ADAT_NAPI";

        #endregion
        #endregion

        public SettingsKimutatasMeteorologiaSzarmaztatottAdatNapi() : base() { }
        public SettingsKimutatasMeteorologiaSzarmaztatottAdatNapi(XmlExtendedElement element) : base(element) { }

        public override string GetNodeName() {return XML_NODE_NAME;}
    }

    public class SettingsKimutatasMeteorologiaSzarmaztatottAdatHavi : SettingsKimutatasMeteorologiaSzarmaztatottAdat
    {
        #region CONST
        #region XML

        public const string XML_NODE_NAME = @"KIMUTATAS_METEOROLOGIA_SZARMAZTATOTT_ADAT_HAVI";

        #endregion
        #endregion

        public SettingsKimutatasMeteorologiaSzarmaztatottAdatHavi() : base() { }
        public SettingsKimutatasMeteorologiaSzarmaztatottAdatHavi(XmlExtendedElement element) : base(element) { }

        public override string GetNodeName() {return XML_NODE_NAME;}
    }

    /// <summary>
    /// Like its siblings, it passes the element straight to the base constructor, which loads it
    /// after Init.
    /// </summary>
    public class SettingsKimutatasMeteorologiaSzarmaztatottAdat10Perc : SettingsKimutatasMeteorologiaSzarmaztatottAdat
    {
        #region CONST
        #region XML

        public const string XML_NODE_NAME = @"KIMUTATAS_METEOROLOGIA_SZARMAZTATOTT_ADAT_10_PERC";

        #endregion
        #endregion

        public SettingsKimutatasMeteorologiaSzarmaztatottAdat10Perc() : base() { }
        public SettingsKimutatasMeteorologiaSzarmaztatottAdat10Perc(XmlExtendedElement element) : base(element) { }

        public override string GetNodeName() {return XML_NODE_NAME;}
    }
}
