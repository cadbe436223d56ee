/*
 * Stores the view settings of one report, its name, grid settings and chart settings, as one XML
 * element named by XML_NODE_NAME. Init supplies the default grid and chart objects and runs from
 * the parameterless constructor. LoadFromXml replaces all three values from an element, and
 * SaveToXml appends a new element holding them.
 */
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.WPF.Controls;
using TalsaTix.Xml;

namespace TalsaTix.DatabaseManager.Entities
{
    public class SettingsKimutatasKullancs3NaploMeres : TalsaTix.Classes.EntityBase, TalsaTix.Interfaces.IXmlStore
    {
        private static SettingsKimutatasKullancs3NaploMeres _alap;
        /// <summary>
        /// A fresh, initialized instance is built per access, so changes to one result do not reach
        /// another.
        /// </summary>
        public static SettingsKimutatasKullancs3NaploMeres Alap
        {
            get
            {
                SettingsKimutatasKullancs3NaploMeres a = new SettingsKimutatasKullancs3NaploMeres();
                a.Init();
                return a;
            }
        }

        public const string XML_NODE_NAME = "KIMUTATAS_K3_NAPLO_MERES";

        private string _name = "";
        private DataGridSettings _dgs;
        private ChartSettings _cs;

        static SettingsKimutatasKullancs3NaploMeres()
        {
            _alap = new SettingsKimutatasKullancs3NaploMeres();
            _alap.Init();
        }
        public SettingsKimutatasKullancs3NaploMeres()
        {

            Name = "";
            Init();
        }
        public SettingsKimutatasKullancs3NaploMeres(XmlExtendedElement element)
            : this()
        {

            LoadFromXml(element);
        }
        /// <summary>
        /// Replaces both objects rather than emptying them. Clear, by contrast, works on the
        /// existing DGS and CS and leaves Name untouched.
        /// </summary>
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
        /// <summary>
        /// Same guard as DGS: no notification when != finds the value unchanged.
        /// </summary>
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
            Name = XmlExtendedDocument.CheckAttribute(element, "NAME", "");
            DGS = new DataGridSettings(element.SelectSingleNode("DATA_GRID_SETTINGS") as XmlExtendedElement);
            // As with the grid line, a missing child reaches the ChartSettings constructor as
            // null.
            CS = new ChartSettings(element.SelectSingleNode("CHART_SETTINGS") as XmlExtendedElement);
        }
        /// <summary>
        /// Takes the parent element, whereas LoadFromXml takes the KIMUTATAS_K3_NAPLO_MERES element
        /// that this method creates.
        /// </summary>
        public void SaveToXml(XmlExtendedElement parent)
        {
            XmlExtendedElement newelem = (XmlExtendedElement)parent.AddNodeWithPath(XML_NODE_NAME + "[new()]");
            newelem.AddNodeWithPath("@NAME", Name);
            DGS.SaveToXml(newelem);
            CS.SaveToXml(newelem);
        }
    }
}
