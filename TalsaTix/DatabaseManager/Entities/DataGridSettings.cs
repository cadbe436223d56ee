/*
 * Records a data grid's column layout as a list of name, display index and width entries, and
 * persists it as XML. DataGridSettings owns the list. RefreshItem updates or appends an entry by
 * column name, SaveToXml writes DATA_GRID_SETTINGS/ITEMS with one ITEM per entry, and LoadFromXml
 * reads the ITEM children of ITEMS back, appending to whatever the list already holds. Each
 * DataGridSettingsItem keeps its display index at 0 or above and its width at 20 or above.
 */
using TalsaTix.Classes;
using TalsaTix.Interfaces;
using TalsaTix.Xml;
using System.Collections.Generic;
using System.Xml;

namespace TalsaTix.DatabaseManager.Entities
{
    public class DataGridSettingsItem: EntityBase, IXmlStore
    {
        public const string XML_NODE_NAME = "ITEM";
        public DataGridSettingsItem()
        {
            ColumnName = "";
            DisplayIndex = 0;
            ColumnWidth = 60;
        }

        /// <summary>
        /// Does not chain to the parameterless constructor but assigns all three values through
        /// their setters, so the same clamping applies: ("Col", -2, 10) stores index 0 and width
        /// 20.
        /// </summary>
        public DataGridSettingsItem(string columnName, int displayIndex, double columnWidth)
        {
            ColumnName = columnName;
            DisplayIndex = displayIndex;
            ColumnWidth = columnWidth;
        }

        public DataGridSettingsItem(XmlExtendedElement item): this()
        {
            LoadFromXml(item);
        }

        /// <summary>
        /// Reads and writes the same backing field as ColumnName, but skips its change check and
        /// raises no PropertyChanged.
        /// </summary>
        public string Name
        {
            get { return _columnName; }
            set { _columnName = value; }
        }

        private string _columnName;

        public string ColumnName
        {
            get { return _columnName; }
            set
            {
                if (_columnName != value)
                {
                    _columnName = value;
                    OnPropertyChanged("ColumnName");
                }
            }
        }

        private int _displayIndex;

        public int DisplayIndex
        {
            get { return _displayIndex; }
            set
            {
                // The change check runs on the raw value and clamping happens afterwards, so
                // negative input always ends as 0. Starting from 0, setting -5 stores 0 and still
                // raises PropertyChanged.
                if (_displayIndex != value)
                {
                    _displayIndex = value;
                    if (_displayIndex < 0) _displayIndex = 0;
                    OnPropertyChanged("DisplayIndex");
                }
            }
        }

        private double _columnWidth;

        public double ColumnWidth
        {
            get { return _columnWidth; }
            set
            {
                // Widths below 20 are raised to 20 after the change check. Setting 12 stores 20,
                // while 60.5 is kept as is.
                if (_columnWidth != value)
                {
                    _columnWidth = value;
                    if (_columnWidth < 20) _columnWidth = 20;
                    OnPropertyChanged("ColumnWidth");
                }
            }
        }


        public override string ToString()
        {
            return string.Format("ColumnName: {0}; DisplayIndex: {1} ColumnWidth: {2}",
                ColumnName,
                DisplayIndex,
                ColumnWidth);
        }

        #region IXMlStore Members

        public void LoadFromXml(XmlExtendedElement item)
        {
            if (item == null) return;

            ColumnName = XmlExtendedDocument.CheckAttribute(item, "N", "");
            DisplayIndex = int.Parse(XmlExtendedDocument.CheckAttribute(item, "I", "0"));
            ColumnWidth = double.Parse(XmlExtendedDocument.CheckAttribute(item, "W", (60.0).ToString()));
        }

        /// <summary>
        /// Appends an ITEM child with the three attributes to item, which is the ITEMS element that
        /// DataGridSettings.SaveToXml passes in.
        /// </summary>
        public void SaveToXml(XmlExtendedElement item)
        {
            XmlExtendedElement ee = item.AddNodeWithPath(string.Format("{0}[new()]", XML_NODE_NAME)) as XmlExtendedElement;
            ee.AddNodeWithPath("@N", ColumnName);
            ee.AddNodeWithPath("@I", DisplayIndex);
            ee.AddNodeWithPath("@W", ColumnWidth);
        }


        #endregion
    }

    public class DataGridSettings
    {
        public const string XML_NODE_NAME = "DATA_GRID_SETTINGS";
        public DataGridSettings()
        {
            ListDataGridSettingsItem = new List<DataGridSettingsItem>();
        }

        public DataGridSettings(XmlExtendedElement xml): this()
        {
            LoadFromXml(xml);
        }

        private string _name;
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        /// <summary>
        /// Number of stored entries; SaveToXml loops up to it.
        /// </summary>
        public int DataCount
        {
            get
            {
                return ListDataGridSettingsItem.Count;
            }
               
        }

        public List<DataGridSettingsItem> ListDataGridSettingsItem { get; set; }

        #region IXMlStore Members

        /// <summary>
        /// Expects xml to be the DATA_GRID_SETTINGS element itself, whereas SaveToXml takes its
        /// parent. The list is not cleared first, so loading into a non-empty instance adds to it,
        /// and duplicate column names from the file are all kept. Name is neither read here nor
        /// written by SaveToXml.
        /// </summary>
        public void LoadFromXml(XmlExtendedElement xml)
        {
            if (xml == null) return;
            XmlExtendedElement el = xml.SelectSingleNode("ITEMS") as XmlExtendedElement;
            if (el != null)
            {
                XmlNodeList nl = el.SelectNodes(DataGridSettingsItem.XML_NODE_NAME);
                if (nl != null)
                {
                    foreach (XmlExtendedElement item in nl)
                    {
                        DataGridSettingsItem dgsi = new DataGridSettingsItem(item);
                        ListDataGridSettingsItem.Add(dgsi);
                    }
                }
            }
        }

        public void SaveToXml(XmlExtendedElement parent)
        {
            XmlExtendedElement ee = parent.AddNodeWithPath(XML_NODE_NAME) as XmlExtendedElement;
            XmlExtendedElement tags = ee.AddNodeWithPath("ITEMS") as XmlExtendedElement;
            for (int i = 0; i < DataCount; i++)
            {
                ListDataGridSettingsItem[i].SaveToXml(tags);
            }
        }

        #endregion

        /// <summary>
        /// Updates the first entry whose ColumnName is equal by ordinary string comparison, then
        /// stops; if none matches, it appends a new entry. Calling it twice for "A" therefore
        /// leaves one entry holding the second call's values.
        /// </summary>
        public void RefreshItem(string columnName, int displayIndex, double columnWidth)
        {
            foreach (DataGridSettingsItem dti in ListDataGridSettingsItem)
            {
                if(dti.ColumnName == columnName)
                {
                    dti.DisplayIndex = displayIndex;
                    dti.ColumnWidth = columnWidth;
                    return;
                }
            }
            DataGridSettingsItem dgsi = new DataGridSettingsItem(columnName, displayIndex, columnWidth);
            ListDataGridSettingsItem.Add(dgsi);
        }

        public void Clear()
        {
            ListDataGridSettingsItem.Clear();
        }

    }
}
