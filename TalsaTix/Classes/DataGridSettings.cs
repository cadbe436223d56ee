using System.Windows.Controls;
using System.Collections.Generic;

using System.Xml;

using TalsaTix.Xml;
using TalsaTix.Interfaces;

namespace TalsaTix.Classes {
    /// <summary>
    /// DataGrid adott oszlopához tartozó beállítások
    /// </summary>
    public class DataGridSettingsItem : EntityBase, IXmlStore {
        /// <summary>
        /// Item xml node neve
        /// </summary>
        public const string XML_NODE_NAME = "ITEM";

        string _columnName;
        int _displayIndex;
        double _columnWidth;
        bool _isShow;

        /// <summary>
        /// Constructor
        /// </summary>
        public DataGridSettingsItem() {
            // These defaults match the fallbacks used in LoadFromXml: empty name, order 0, width
            // 60 and visible.
            ColumnName = "";
            DisplayIndex = 0;
            ColumnWidth = 60.0;
            IsShow = true;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="columnName">oszlop neve</param>
        /// <param name="displayIndex">megjelenítési sorrend</param>
        /// <param name="columnWidth">oszlop szélessége</param>
        public DataGridSettingsItem(string columnName, int displayIndex, double columnWidth)
            : this() {
            // This runs after this() has set the defaults, so IsShow stays true for columns
            // created this way.
            ColumnName = columnName;
            DisplayIndex = displayIndex;
            ColumnWidth = columnWidth;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="item">XmlNode</param>
        public DataGridSettingsItem(XmlExtendedElement item)
            : this() {
            LoadFromXml(item);
        }

        /// <summary>
        /// Item neve
        /// </summary>
        public string Name {
            // This shares its backing field with ColumnName. Setting Name changes ColumnName
            // without raising a change notification.
            get { return _columnName; }
            set { _columnName = value; }
        }

        /// <summary>
        /// oszlop neve
        /// </summary>
        public string ColumnName {
            get { return _columnName; }
            set {
                if (_columnName != value) {
                    _columnName = value;
                    OnPropertyChanged("ColumnName");
                }
            }
        }

        /// <summary>
        /// megjelenítési sorrend
        /// </summary>
        public int DisplayIndex {
            get { return _displayIndex; }
            set {
                if (_displayIndex != value) {
                    _displayIndex = value;
                    // Negative orders are clamped to 0. The equality check above runs first, so
                    // setting -1 on an item already at 0 stores -1 briefly, clamps back to 0 and
                    // still raises the change notification.
                    if (_displayIndex < 0) _displayIndex = 0;
                    OnPropertyChanged("DisplayIndex");
                }
            }
        }

        /// <summary>
        /// oszlop szélessége
        /// </summary>
        public double ColumnWidth {
            get { return _columnWidth; }
            set {
                if (_columnWidth != value) {
                    _columnWidth = value;
                    // Widths below 20 are raised to 20, so a saved width of 5 comes back as 20.
                    // This also covers the width passed in by the constructors and by loading.
                    if (_columnWidth < 20.0) _columnWidth = 20.0;
                    OnPropertyChanged("ColumnWidth");
                }
            }
        }
        /// <summary>
        /// Mutassa legyen a grid
        /// </summary>
        public bool IsShow {
            get { return _isShow; }
            set {
                if (_isShow != value) {
                    _isShow = value;
                    OnPropertyChanged("IsShow");
                }
            }
        }

        /// <summary>
        /// ToString override
        /// </summary>
        /// <returns>saját string értéke</returns>
        public override string ToString() {
            return string.Format("ColumnName: {0}; DisplayIndex: {1} ColumnWidth: {2}", ColumnName, DisplayIndex, ColumnWidth);
        }

        /// <summary>
        /// Item betöltése XmlNode -ból
        /// </summary>
        /// <param name="item">XmlNode</param>
        public void LoadFromXml(XmlExtendedElement item) {
            if (item == null)
                return;

            ColumnName = XmlExtendedDocument.CheckAttribute(item, "N", "");
            // Missing attributes fall back to defaults, but a present value that is not a number
            // makes int.Parse or double.Parse throw, and the properties set before it keep their
            // new values.
            DisplayIndex = int.Parse(TalsaTix.Xml.XmlExtendedDocument.CheckAttribute(item, "I", "0"));
            ColumnWidth = double.Parse(XmlExtendedDocument.CheckAttribute(item, "W", (60.0).ToString()));
            // Any stored value above zero counts as shown, so "1", "2" and so on all load as
            // visible; zero or a negative value hides the column.
            IsShow = int.Parse(XmlExtendedDocument.CheckAttribute(item, "S", "1")) > 0 ? true : false;
        }

        /// <summary>
        /// Item mentése XmlNodeba
        /// </summary>
        /// <param name="item">XmlNode</param>
        public void SaveToXml(XmlExtendedElement item) {
            // "[new()]" always appends a new ITEM element rather than reusing one, so saving the
            // same item twice produces two entries.
            XmlExtendedElement child = item.AddNodeWithPath(XML_NODE_NAME + "[new()]") as XmlExtendedElement;
            child.AddNodeWithPath("@N", ColumnName);
            child.AddNodeWithPath("@I", DisplayIndex);
            child.AddNodeWithPath("@W", ColumnWidth);
            child.AddNodeWithPath("@S", IsShow ? "1" : "0");
        }

        /// <summary>
        /// Paraméterként kapott DataGridSettingsItem tartalomának átmásolásat végzi
        /// </summary>
        /// <param name="e">DataGridSettingsItem</param>
        public void Refresh(DataGridSettingsItem e) {
            // Name and ColumnName write the same field, so ColumnName ends up as e.ColumnName. The
            // second assignment is the one that raises the change notification.
            Name = e.Name;
            ColumnName = e.ColumnName;
            DisplayIndex = e.DisplayIndex;
            ColumnWidth = e.ColumnWidth;
            IsShow = e.IsShow;
        }


        /// <summary>
        /// Visszatérési értéke a saját másolata
        /// </summary>
        /// <returns>DataGridSettingsItem</returns>
        public DataGridSettingsItem Copy() {
            DataGridSettingsItem r = new DataGridSettingsItem();
            r.Refresh(this);
            return r;
        }
    }


    /// <summary>
    /// DataGrid beállítások
    /// </summary>
    public class DataGridSettings : IXmlStore {
        /// <summary>
        /// Xml node neve
        /// </summary>
        public const string XML_NODE_NAME = "DATA_GRID_SETTINGS";

        string _name;

        /// <summary>
        /// Constructor
        /// </summary>
        public DataGridSettings() {
            ListDataGridSettingsItem = new List<DataGridSettingsItem>();
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="xml">XmlExtendedElement elem</param>
        public DataGridSettings(XmlExtendedElement xml)
            : this() {
            LoadFromXml(xml);
        }

        /// <summary>
        /// DataGridSettings neve
        /// </summary>
        public string Name {
            get { return _name; }
            set { _name = value; }
        }

        /// <summary>
        /// Hány adat tárolásra kerül
        /// </summary>
        public int DataCount {
            get { return ListDataGridSettingsItem.Count; }
        }

        /// <summary>
        /// adatok listája
        /// </summary>
        public List<DataGridSettingsItem> ListDataGridSettingsItem { get; set; }

        /// <summary>
        /// Item betöltése XmlNode -ból
        /// </summary>
        /// <param name="xml">XmlExtendedElement</param>
        public void LoadFromXml(XmlExtendedElement xml) {
            if (xml == null)
                return;
            // This expects the DATA_GRID_SETTINGS element itself, the one SaveToXml creates under
            // its parent, and reads its ITEMS/ITEM children. A missing ITEMS node leaves the list
            // unchanged.
            XmlExtendedElement items = xml.SelectSingleNode("ITEMS") as XmlExtendedElement;
            if (items != null) {
                XmlNodeList nodeList = items.SelectNodes("ITEM");
                if (nodeList != null) {
                    // Loaded items are appended to the existing list, in document order.
                    foreach (XmlExtendedElement itemNode in nodeList) {
                        DataGridSettingsItem item = new DataGridSettingsItem(itemNode);
                        ListDataGridSettingsItem.Add(item);
                    }
                }
            }
        }

        /// <summary>
        /// Item mentése XmlNodeba
        /// </summary>
        /// <param name="parent">XmlNode</param>
        public void SaveToXml(XmlExtendedElement parent) {
            // This creates a DATA_GRID_SETTINGS child under the given parent. LoadFromXml must
            // then be given that child, not the parent.
            XmlExtendedElement node = parent.AddNodeWithPath(XML_NODE_NAME) as XmlExtendedElement;
            XmlExtendedElement child = node.AddNodeWithPath("ITEMS") as XmlExtendedElement;
            for (int i = 0; i < DataCount; i++) {
                ListDataGridSettingsItem[i].SaveToXml(child);
            }
        }

        /// <summary>
        /// Adott oszlop adatait módosítja, vagy ha nem létezett, akkor létrehozza.
        /// </summary>
        /// <param name="columnName">oszlop neve</param>
        /// <param name="displayIndex">megjelenítési sorrend</param>
        /// <param name="columnWidth">oszlop szélessége</param>
        public void RefreshItem(string columnName, int displayIndex, double columnWidth) {
            // The first item whose name matches exactly, case-sensitive, is updated. Its
            // visibility is left unchanged.
            foreach (DataGridSettingsItem item in ListDataGridSettingsItem) {
                if (item.ColumnName == columnName) {
                    item.DisplayIndex = displayIndex;
                    item.ColumnWidth = columnWidth;
                    return;
                }
            }
            // An unknown column is added at the end of the list and is visible by default.
            DataGridSettingsItem newItem = new DataGridSettingsItem(columnName, displayIndex, columnWidth);
            ListDataGridSettingsItem.Add(newItem);
        }

        /// <summary>
        /// Adatok törlése
        /// </summary>
        public void Clear() {
            ListDataGridSettingsItem.Clear();
        }

        /// <summary>
        /// Paraméterként kapott DataGridSettings tartalomának átmásolásat végzi
        /// </summary>
        /// <param name="d">DataGridSettings</param>
        public void Refresh(DataGridSettings d) {
            // The list is cleared before copying, so items already here do not survive. If d is
            // this same object, the list ends up empty. Name is not copied.
            ListDataGridSettingsItem.Clear();
            for (int i = 0; i < d.ListDataGridSettingsItem.Count; i++) {
                // Each item is copied, so later edits on either side do not affect the other.
                ListDataGridSettingsItem.Add(d.ListDataGridSettingsItem[i].Copy());
            }
        }

        /// <summary>
        /// Visszatérési értéke a saját! másolata
        /// </summary>
        /// <returns>DataGridSettings</returns>
        public DataGridSettings Copy() {
            DataGridSettings r = new DataGridSettings();
            r.Refresh(this);
            return r;
        }
    }
}
