/*
 * Holds a report's stored view settings, a name with data grid and chart settings, serialized
 * under XML_NODE_NAME. The parameterless constructor calls Init for defaults, and the element
 * constructor then loads over them. SaveToXml writes Name, grid and chart, in that order, into one
 * new child of the given parent.
 */
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.WPF.Controls;
using TalsaTix.Xml;

namespace TalsaTix.DatabaseManager.Entities
{
    public class SettingsKimutatasKullancs3Naplo : TalsaTix.Classes.EntityBase, TalsaTix.Interfaces.IXmlStore
    {
        private static SettingsKimutatasKullancs3Naplo _alap;
        public static SettingsKimutatasKullancs3Naplo Alap
        {
            // Returns a new initialized object on each read, never a shared one.
            get
            {
                SettingsKimutatasKullancs3Naplo a = new SettingsKimutatasKullancs3Naplo();
                a.Init();
                return a;
            }
        }

        public const string XML_NODE_NAME = "KIMUTATAS_K3_NAPLO";

        private string _name = "";
        private DataGridSettings _dgs;
        private ChartSettings _cs;

        static SettingsKimutatasKullancs3Naplo()
        {
            _alap = new SettingsKimutatasKullancs3Naplo();
            _alap.Init();
        }
        public SettingsKimutatasKullancs3Naplo()
        {

            Name = "";
            Init();
        }
        /// <summary>
        /// Defaults come first through this(); if element is null, they are what the object keeps.
        /// </summary>
        public SettingsKimutatasKullancs3Naplo(XmlExtendedElement element)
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
                // Raises the change notification only when != reports a new value, so assigning
                // the current object again stays silent.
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
            // A null element returns at once and keeps every current value.
            if (element == null) return;
            Name = XmlExtendedDocument.CheckAttribute(element, "NAME", "");
            DGS = new DataGridSettings(element.SelectSingleNode("DATA_GRID_SETTINGS") as XmlExtendedElement);
            // Reads the CHART_SETTINGS child, while Init builds the default from the string
            // "CHART" instead.
            CS = new ChartSettings(element.SelectSingleNode("CHART_SETTINGS") as XmlExtendedElement);
        }
        public void SaveToXml(XmlExtendedElement parent)
        {
            // The added node is cast explicitly, so a node of another type throws
            // InvalidCastException here.
            XmlExtendedElement newelem = (XmlExtendedElement)parent.AddNodeWithPath(XML_NODE_NAME + "[new()]");
            newelem.AddNodeWithPath("@NAME", Name);
            DGS.SaveToXml(newelem);
            CS.SaveToXml(newelem);
        }
    }
}
