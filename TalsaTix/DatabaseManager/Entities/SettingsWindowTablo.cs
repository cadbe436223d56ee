/*
 * Holds TabloMegjelenites, TabloMeret, frame and automatic-scroll flags, AutomataScrollSebesseg,
 * TabloNezet, a nested SettingsWindow and a dictionary of DBTulajdonsag entries keyed by Id, and
 * stores them under a TABLO XML element. The static constructor first fills the size table and
 * then builds _alap. Those _alap values serve both as the Alap copy and as fallbacks for missing
 * attributes in LoadFromXml. Setting TabloMeret derives the item width and height from the table,
 * and setting AutomataScrollSebesseg derives the numeric scroll step, so these derived values
 * follow their enum settings.
 */
using System;
using System.Collections.Generic;
using TalsaTix.Classes;
using TalsaTix.Interfaces;
using TalsaTix.Xml;

namespace TalsaTix.DatabaseManager.Entities
{
    public class SettingsWindowTablo : EntityBase, IXmlStore
    {
        static SettingsWindowTablo _alap;
        /// <summary>
        /// Copies each setting from _alap into a new instance with its own new SettingsWindow.
        /// Going through the setters also sets the derived item size and scroll step.
        /// </summary>
        public static SettingsWindowTablo Alap
        {
            get
            {
                var settingsWindowTablo = new SettingsWindowTablo();

                settingsWindowTablo.TabloMegjelenites = _alap.TabloMegjelenites;
                settingsWindowTablo.TabloMeret = _alap.TabloMeret;
                settingsWindowTablo.IsAblakKeret = _alap.IsAblakKeret;
                settingsWindowTablo.IsAutomataScroll = _alap.IsAutomataScroll;
                settingsWindowTablo.AutomataScrollSebesseg = _alap.AutomataScrollSebesseg;
                settingsWindowTablo.TabloNezet = _alap.TabloNezet;
                settingsWindowTablo.SettingsWindow = new SettingsWindow();

                return settingsWindowTablo;
            }
        }

        public static string XML_NODE_NAME = "TABLO";

        /// <summary>
        /// Maps each TabloMeret to the number used for both TabloItemWidth and TabloItemHeight.
        /// </summary>
        private static Dictionary<TabloMeret, double> _dictTabloMeret;
        static SettingsWindowTablo()
        {
            // Must be filled before _alap is built below, because the TabloMeret setter looks the
            // size up here and a missing key would throw KeyNotFoundException.
            _dictTabloMeret = new Dictionary<TabloMeret, double>();
            _dictTabloMeret.Add(TabloMeret.ExtraKicsi, 75);
            _dictTabloMeret.Add(TabloMeret.Kicsi, 125);
            _dictTabloMeret.Add(TabloMeret.Kozepes, 175);
            _dictTabloMeret.Add(TabloMeret.Nagy, 225);
            _dictTabloMeret.Add(TabloMeret.ExtraNagy, 275);

            // Alap settings
            _alap = new SettingsWindowTablo();
            _alap.TabloMegjelenites = TabloMegjelenites.Osszes;
            _alap.TabloMeret = TabloMeret.Kozepes;
            _alap.IsAblakKeret = true;
            _alap.SettingsWindow = new SettingsWindow();
            _alap.IsAutomataScroll = true;
            _alap.AutomataScrollSebesseg = AutomataScrollSebesseg.Lassu;
            _alap.TabloNezet = TabloNezet.Egyszeru;
        }

        string _name = "";
        /// <summary>
        /// Only creates the empty dictionary. The enum and flag fields keep their type defaults,
        /// and TabloItemWidth, TabloItemHeight and the scroll step stay 0 until their setters run.
        /// </summary>
        private SettingsWindowTablo()
        {
            _dictTulajdonsag = new Dictionary<int, DBTulajdonsag>();
        }

        public SettingsWindowTablo(XmlExtendedElement element)
            : this()
        {
            LoadFromXml(element);
        }

        public void LoadFromXml(XmlExtendedElement element)
        {
            this.Name = element.CheckAttribute("NAME", "");
            // Each missing enum attribute falls back to the matching _alap value, for example
            // Kozepes for TabloMeret. A name that is not an enum member makes Enum.Parse throw
            // ArgumentException.
            TabloMegjelenites = (TabloMegjelenites)Enum.Parse(typeof(TabloMegjelenites), element.CheckAttribute("TABLO_MEGJELENITES", _alap.TabloMegjelenites.ToString()));
            TabloMeret = (TabloMeret)Enum.Parse(typeof(TabloMeret), element.CheckAttribute("TABLO_MERET", _alap.TabloMeret.ToString()));
            AutomataScrollSebesseg = (AutomataScrollSebesseg)Enum.Parse(typeof(AutomataScrollSebesseg), element.CheckAttribute("AUTOMATA_SCROLL_SEBESSEG", _alap.AutomataScrollSebesseg.ToString()));
            // Only the text "1" counts as true, and a missing attribute defaults to "1".
            IsAblakKeret = element.CheckAttribute("ABLAK_KERET", "1") == "1";
            IsAutomataScroll = element.CheckAttribute("AUTOMATA_SCROLL", "1") == "1";
            TabloNezet = (TabloNezet)Enum.Parse(typeof(TabloNezet), element.CheckAttribute("TABLO_NEZET", _alap.TabloNezet.ToString()));

            // With no WINDOW child, a fresh default SettingsWindow is assigned, as Alap does.
            if (element.SelectSingleNode("WINDOW") != null)
                SettingsWindow = new SettingsWindow((XmlExtendedElement)element.SelectSingleNode("WINDOW"));
            else
                SettingsWindow = new SettingsWindow();
            var node = element.SelectSingleNode("TULAJDONSAGOK");

            // The dictionary is cleared only when a TULAJDONSAGOK child exists; without one, the
            // entries already present stay.
            if (node != null)
            {
                DictTulajdonsag.Clear();
                var nodes = node.SelectNodes("TULAJDONSAG");
                if (nodes != null)
                    foreach (XmlExtendedElement item in nodes)
                    {
                        DBTulajdonsag tulajdonsag = new DBTulajdonsag(item);
                        // Add throws ArgumentException if two TULAJDONSAG children have the same
                        // Id.
                        DictTulajdonsag.Add(tulajdonsag.Id, tulajdonsag);
                    }
            }
        }

        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        SettingsWindow _settingsWindow;
        public SettingsWindow SettingsWindow
        {
            get { return _settingsWindow; }
            set
            {
                _settingsWindow = value;
            }
        }

        double _tabloItemWidth;
        public double TabloItemWidth
        {
            get { return _tabloItemWidth; }
            set
            {
                if (_tabloItemWidth != value)
                {
                    _tabloItemWidth = value;
                    OnPropertyChanged("TabloItemWidth");
                }
            }
        }

        double _tabloItemHeight;
        public double TabloItemHeight
        {
            get { return _tabloItemHeight; }
            set
            {
                if (_tabloItemHeight != value)
                {
                    _tabloItemHeight = value;
                    OnPropertyChanged("TabloItemHeight");
                }
            }
        }

        TabloMeret _tabloMeret;
        public TabloMeret TabloMeret
        {
            get { return _tabloMeret; }
            set
            {
                // Every assignment, even of the same size, looks up the table and sets both item
                // dimensions; for example, Kicsi gives 125 for both width and height. Change
                // notifications come from those two properties, not from TabloMeret.
                _tabloMeret = value;
                TabloItemWidth = _dictTabloMeret[_tabloMeret];
                TabloItemHeight = _dictTabloMeret[_tabloMeret];
            }
        }
        TabloMegjelenites _tabloMegjelenites;
        public TabloMegjelenites TabloMegjelenites
        {
            get { return _tabloMegjelenites; }
            set
            {
                // Stores the value without raising a change notification.
                _tabloMegjelenites = value;
            }

        }

        bool _isAblakKeret;
        public bool IsAblakKeret
        {
            get { return _isAblakKeret; }
            set
            {
                if (_isAblakKeret != value)
                {
                    _isAblakKeret = value;
                    OnPropertyChanged("IsAblakKeret");
                }
            }
        }

        bool _isAutomataScroll;
        public bool IsAutomataScroll
        {
            get { return _isAutomataScroll; }
            set
            {
                if (_isAutomataScroll != value)
                {
                    _isAutomataScroll = value;
                    OnPropertyChanged("IsAutomataScroll");
                }
            }
        }

        AutomataScrollSebesseg _automataScrollSebesseg;
        public AutomataScrollSebesseg AutomataScrollSebesseg
        {
            get { return _automataScrollSebesseg; }
            set
            {
                // The comparison is captured before storing, so the step below is recomputed on
                // every assignment but the notification fires only on a real change.
                bool changed = _automataScrollSebesseg != value;
                _automataScrollSebesseg = value;
                // Lassu maps to 4, Kozepes to 8 and Gyors to 12; any other value keeps the
                // previous step.
                switch (_automataScrollSebesseg)
                {
                    case AutomataScrollSebesseg.Lassu:
                        _automataScrollSebessegErtek = 4;
                        break;
                    case AutomataScrollSebesseg.Kozepes:
                        _automataScrollSebessegErtek = 8;
                        break;
                    case AutomataScrollSebesseg.Gyors:
                        _automataScrollSebessegErtek = 12;
                        break;

                }

                if (changed)
                {
                    OnPropertyChanged("AutomataScrollSebesseg");
                }
            }
        }


        double _automataScrollSebessegErtek;
        /// <summary>
        /// Read-only, so it changes only through the AutomataScrollSebesseg setter; with _alap's
        /// Lassu it is 4.
        /// </summary>
        public double AutomataScrollSebessegErtek
        {
            get { return _automataScrollSebessegErtek; }
        }

        TabloNezet _tabloNezet;
        public TabloNezet TabloNezet
        {
            get { return _tabloNezet; }
            set
            {
                if (_tabloNezet != value)
                {
                    _tabloNezet = value;
                    OnPropertyChanged("TabloNezet");
                }
            }
        }

        Dictionary<int, DBTulajdonsag> _dictTulajdonsag;
        public Dictionary<int, DBTulajdonsag> DictTulajdonsag
        {
            get { return _dictTulajdonsag; }
            set
            {
                if (_dictTulajdonsag != value)
                {
                    _dictTulajdonsag = value;
                    OnPropertyChanged("DictTulajdonsag");
                }
            }
        }
        public void SaveToXml(XmlExtendedElement parent)
        {
            XmlExtendedElement node = (XmlExtendedElement)parent.AddNodeWithPath(XML_NODE_NAME);
            // Writes NAME, then the SettingsWindow output, then the other attributes under the
            // names LoadFromXml reads, with the flags written as 1 or 0.
            node.AddNodeWithPath("@NAME", Name);
            SettingsWindow.SaveToXml(node);
            node.AddNodeWithPath("@TABLO_MEGJELENITES", TabloMegjelenites);
            node.AddNodeWithPath("@TABLO_MERET", TabloMeret);
            node.AddNodeWithPath("@ABLAK_KERET", IsAblakKeret ? 1 : 0);
            node.AddNodeWithPath("@AUTOMATA_SCROLL", IsAutomataScroll ? 1 : 0);
            node.AddNodeWithPath("@AUTOMATA_SCROLL_SEBESSEG", AutomataScrollSebesseg);
            node.AddNodeWithPath("@TABLO_NEZET", TabloNezet);

            // Written even when the dictionary is empty, so loading this element into an existing
            // object empties its dictionary.
            XmlExtendedElement ndTulajdonsagok = (XmlExtendedElement)node.AddNodeWithPath("TULAJDONSAGOK");
            foreach (var item in _dictTulajdonsag.Values)
            {
                item.SaveToXml(ndTulajdonsagok);
            }

        }
    }
}
