/*
 * Describes one column of a data view: its internal and header names, database name, binding path,
 * a value type that decides which filter control is created, filter value sources, grid layout
 * (width, index, visibility) and chart settings (view type, colour, min/max range). Property
 * setters call OnPropertyChanged, and most do so only when the value actually changes. The typed
 * constructors chain through the parameterless one, so defaults are set first and then overridden.
 * Layout and chart state persists as attributes of a COLUMN_HEADER_ITEM element: SaveToXml writes
 * ten attributes and LoadFromXml reads the same ten back with fallback strings. Refresh, Copy and
 * RefreshFromXml move different subsets of properties between instances.
 */
using TalsaTix.Classes;
using TalsaTix.Interfaces;
using TalsaTix.WPF.Controls;
using TalsaTix.Xml;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace TalsaTix.DatabaseManager.Entities
{
    public class ColumnHeaderItem:EntityBase
    {
        /// <summary>
        /// Element name used by SaveToXml for the node it appends under its parent; LoadFromXml
        /// receives the element itself and does not check its name.
        /// </summary>
        public const string XML_NODE_NAME = "COLUMN_HEADER_ITEM"; 
        /// <summary>
        /// Gives every property a starting value, and the other typed constructors chain here
        /// first. Width and Index start at -1, the same value LoadFromXml falls back to for a
        /// missing INDEX attribute. Chart colour starts black here, while the XML fallback is blue.
        /// </summary>
        public ColumnHeaderItem()
        {
            Nev = "";
            HeaderNev = "";
            LabelContent = "";
            AdatbazisNev = "";
            PropertyPath = "";
            IsEnabled = true;
            ColumnHeaderItemType = ColumnHeaderItemType.String;
            ColumnHeaderItemVisualType = ColumnHeaderItemVisualType.Text;
            FilterDateTime = new FilterDateTime();
            IsFilterable = false;
            FilterEnumValues = new Dictionary<string, int>();
            FilterIRekordValues = new ObservableDictionary<int, IRekord>();
            IsOnGrid = true;
            Width = -1;
            Index = -1;
            ChartViewType = ChartViewType.Vonal;
            IsShowOnChart = true;
            ChartColor = Brushes.Black;
            IsChartable = true;
            IsChartMinMax = false;
            StringFormat = "";
        }

        /// <summary>
        /// nev seeds both Nev and HeaderNev, and the HeaderNev setter also writes LabelContent, so
        /// all three start equal: nev "Speed" gives Nev, HeaderNev and LabelContent all "Speed".
        /// </summary>
        public ColumnHeaderItem(string nev, string adatbazisNev, string propertyPath) : this()
        {
            Nev = nev;
            HeaderNev = nev;
            AdatbazisNev = adatbazisNev;
            PropertyPath = propertyPath;
        }

        /// <summary>
        /// Marks the column filterable and creates the filter control that matches the type. The
        /// control fields stay null for types that have no case below, such as String.
        /// </summary>
        public ColumnHeaderItem(string nev, string adatbazisNev, string propertyPath, ColumnHeaderItemType type):this(nev, adatbazisNev,propertyPath)
        {
            ColumnHeaderItemType = type;
            IsFilterable = true;

            // Enum, IRekord and Bool share a single-selection UCMultiSelectComboBox, Number gets a
            // plain TextBox, and MaxDropDownCombobox gets its own combo box. The CheckBox field is
            // not set here.
            switch (ColumnHeaderItemType)
            {
                case ColumnHeaderItemType.Enum:
                case ColumnHeaderItemType.IRekord:
                    MultiSelectComboBox = new UCMultiSelectComboBox();
                    MultiSelectComboBox.SelectionMode = System.Windows.Controls.SelectionMode.Single;
                    break;
                case ColumnHeaderItemType.Bool:
                    MultiSelectComboBox = new UCMultiSelectComboBox();
                    MultiSelectComboBox.SelectionMode = System.Windows.Controls.SelectionMode.Single;
                    break;
                case ColumnHeaderItemType.Number:
                    TextBox = new System.Windows.Controls.TextBox();
                    break;
                case ColumnHeaderItemType.MaxDropDownCombobox:
                    MaxDropDownComboBox = new UCMaxDropDownMultiSelectComboBox();
                    break;
            }
        }

        /// <summary>
        /// Chains the typed constructor, which creates the filter control, before replacing the
        /// empty enum map with the caller's dictionary. The dictionary is stored by reference, so
        /// later changes the caller makes to it show up in this item.
        /// </summary>
        public ColumnHeaderItem(string nev, string adatbazisNev, string propertyPath, ColumnHeaderItemType type, Dictionary<string, int> enumValues): this(nev, adatbazisNev, propertyPath, type)
        {
            FilterEnumValues = enumValues;
        }

        /// <summary>
        /// Does not chain to the parameterless constructor, so only the ten properties LoadFromXml
        /// reads get values. Names, paths, filter collections and StringFormat keep their type
        /// defaults (null for references), and a null item leaves every property at those defaults.
        /// </summary>
        public ColumnHeaderItem(XmlExtendedElement item)
        {
            LoadFromXml(item);
        }

        private string _nev;
        private string _headerNev;
        private string _adatbazisNev;
        private string _labelContent;
        private string _propertyPath;
        private bool _isEnabled;
        private ColumnHeaderItemType _columnHeaderItemType;
        private ColumnHeaderItemVisualType _columnHeaderItemVisualType;
        private bool _isFilterable;
        private bool _isChartable;
        private bool _isChartMinMax;
        private int _chartMin;
        private int _chartMax;
        private FilterDateTime _filterDateTime;
        private Dictionary<string, int> _filterEnumValues;
        private ObservableDictionary<int, IRekord> _filterIRekordValues;
        private bool _isOnGrid;
        private bool _isOnChart;
        private bool _isShowOnChart;
        private double _width;
        private int _index;
        private ChartViewType _chartViewType;
        private SolidColorBrush _chartColor;
        private string _stringFormat;

        /// <summary>
        /// Plain public field rather than a notifying property, so changing it raises no
        /// PropertyChanged.
        /// </summary>
        public HorizontalAlignment HorizontalAlignment = HorizontalAlignment.Left;

        public string Nev
        {
            get { return _nev; }
            set
            {
                if (_nev != value)
                {
                    _nev = value;
                    OnPropertyChanged("Nev");
                }
            }
        }

        /// <summary>
        /// LabelContent is assigned on every set, before the change check, so the label follows the
        /// header name even when HeaderNev itself is unchanged. Setting LabelContent directly
        /// afterwards can make the two differ.
        /// </summary>
        public string HeaderNev
        {
            get { return _headerNev; }
            set
            {
                LabelContent = value;

                if (_headerNev != value)
                {
                    _headerNev = value;
                    OnPropertyChanged("HeaderNev");
                }

                
            }
        }

        public string AdatbazisNev
        {
            get { return _adatbazisNev; }
            set
            {
                if (_adatbazisNev != value)
                {
                    _adatbazisNev = value;
                    OnPropertyChanged("AdatbazisNev");
                }
            }
        }

        public string LabelContent
        {
            get { return _labelContent; }
            set
            {
                if (_labelContent != value)
                {
                    _labelContent = value;
                    OnPropertyChanged("LabelContent");
                }
            }
        }

        public string PropertyPath
        {
            get { return _propertyPath; }
            set
            {
                if (_propertyPath != value)
                {
                    _propertyPath = value;
                    OnPropertyChanged("PropertyPath");
                }
            }
        }

        public bool IsEnabled
        {
            get { return _isEnabled; }
            set
            {
                if (_isEnabled != value)
                {
                    _isEnabled = value;
                    OnPropertyChanged("IsEnabled");
                }
            }
        }

        public ColumnHeaderItemType ColumnHeaderItemType
        {
            get { return _columnHeaderItemType; }
            set
            {
                if (_columnHeaderItemType != value)
                {
                    _columnHeaderItemType = value;
                    OnPropertyChanged("ColumnHeaderItemType");
                }
            }
        }

        public ColumnHeaderItemVisualType ColumnHeaderItemVisualType
        {
            get { return _columnHeaderItemVisualType; }
            set
            {
                if (_columnHeaderItemVisualType != value)
                {
                    _columnHeaderItemVisualType = value;
                    OnPropertyChanged("ColumnHeaderItemVisualType");
                }
            }
        }

        public bool IsFilterable
        {
            get { return _isFilterable; }
            set
            {
                if (_isFilterable != value)
                {
                    _isFilterable = value;
                    OnPropertyChanged("IsFilterable");
                }
            }
        }

        public bool IsChartable
        {
            get { return _isChartable; }
            set
            {
                if (_isChartable != value)
                {
                    _isChartable = value;
                    OnPropertyChanged("IsChartable");
                }
            }
        }

        public bool IsChartMinMax
        {
            get { return _isChartMinMax; }
            set
            {
                if (_isChartMinMax != value)
                {
                    _isChartMinMax = value;
                    OnPropertyChanged("IsChartMinMax");
                }
            }
        }


        public int ChartMin
        {
            get { return _chartMin; }
            set
            {
                if (_chartMin != value)
                {
                    _chartMin = value;
                    OnPropertyChanged("ChartMin");
                }
            }
        }

        public int ChartMax
        {
            get { return _chartMax; }
            set
            {
                if (_chartMax != value)
                {
                    _chartMax = value;
                    OnPropertyChanged("ChartMax");
                }
            }
        }

        public FilterDateTime FilterDateTime
        {
            get { return _filterDateTime; }
            set
            {
                if (_filterDateTime != value)
                {
                    _filterDateTime = value;
                    OnPropertyChanged("FilterDateTime");
                }
            }
        }

        /// <summary>
        /// Dictionary does not overload !=, so this check compares references. Adding or removing
        /// entries in the current map raises no notification; only assigning a different dictionary
        /// does.
        /// </summary>
        public Dictionary<string, int> FilterEnumValues
        {
            get { return _filterEnumValues; }
            set
            {
                if (_filterEnumValues != value)
                {
                    _filterEnumValues = value;
                    OnPropertyChanged("FilterEnumValues");
                }
            }
        }

        public ObservableDictionary<int, IRekord> FilterIRekordValues
        {
            get { return _filterIRekordValues; }
            set
            {
                if (_filterIRekordValues != value)
                {
                    _filterIRekordValues = value;
                    OnPropertyChanged("FilterIRekordValues");
                }
            }
        }

        /// <summary>
        /// Filter controls created by the typed constructor. Which of them is non-null depends on
        /// ColumnHeaderItemType, and as plain fields they raise no change notification.
        /// </summary>
        public UCMultiSelectComboBox MultiSelectComboBox;
        public UCMaxDropDownMultiSelectComboBox MaxDropDownComboBox;
        public System.Windows.Controls.TextBox TextBox;
        public System.Windows.Controls.CheckBox CheckBox;
        public object Tag;

        public bool IsOnGrid
        {
            get { return _isOnGrid; }
            set
            {
                if (_isOnGrid != value)
                {
                    _isOnGrid = value;
                    OnPropertyChanged("IsOnGrid");
                }
            }
        }

        public bool IsOnChart
        {
            get { return _isOnChart; }
            set
            {
                if (_isOnChart != value)
                {
                    _isOnChart = value;
                    OnPropertyChanged("IsOnChart");
                }
            }
        }

        public bool IsShowOnChart
        {
            get { return _isShowOnChart; }
            set
            {
                if (_isShowOnChart != value)
                {
                    _isShowOnChart = value;
                    OnPropertyChanged("IsShowOnChart");
                }
            }
        }

        public double Width
        {
            get { return _width; }
            set
            {
                if (_width != value)
                {
                    _width = value;
                    OnPropertyChanged("Width");
                }
            }
        }
        
        public int Index
        {
            get { return _index; }
            set
            {
                if (_index != value)
                {
                    _index = value;
                    OnPropertyChanged("Index");
                }
            }
        }

        public ChartViewType ChartViewType
        {
            get { return _chartViewType; }
            set
            {
                if (_chartViewType != value)
                {
                    _chartViewType = value;
                    OnPropertyChanged("ChartViewType");
                }
            }
        }

        /// <summary>
        /// Unlike the other setters this one has no change check, so every assignment, including
        /// the same brush or null, raises PropertyChanged.
        /// </summary>
        public SolidColorBrush ChartColor
        {
            get { return _chartColor; }
            set
            {
                _chartColor = value as SolidColorBrush;
                OnPropertyChanged("ChartColor");
            }
        }

        public string StringFormat
        {
            get { return _stringFormat; }
            set
            {
                if (_stringFormat != value)
                {
                    _stringFormat = value;
                    OnPropertyChanged("StringFormat");
                }
            }
        }



        /// <summary>
        /// Returns the internal name, not HeaderNev or LabelContent.
        /// </summary>
        public override string ToString()
        {
            return Nev;
        }

        public string ToStringAll()
        {
            return string.Format("Nev: {0}; ", Nev);
        }

        /// <summary>
        /// Copies only the header name, grid and chart visibility, chartability and the min/max
        /// range from et into this instance. Width, index, colour, view type, names and paths are
        /// left as they are. Each value goes through its setter, so only differing values raise
        /// PropertyChanged, and the HeaderNev setter also overwrites LabelContent.
        /// </summary>
        public void Refresh(ColumnHeaderItem et)
        {
            HeaderNev = et.HeaderNev;
            IsOnGrid = et.IsOnGrid;
            IsOnChart = et.IsOnChart;
            IsChartable = et.IsChartable;
            IsChartMinMax = et.IsChartMinMax;
            ChartMin = et.ChartMin;
            ChartMax = et.ChartMax;
        }

        /// <summary>
        /// Builds a default item and applies Refresh, so the copy carries just those seven
        /// properties from this one. Everything else, including Nev, PropertyPath, the type and any
        /// filter control, comes from the parameterless constructor.
        /// </summary>
        public ColumnHeaderItem Copy()
        {
            ColumnHeaderItem result = new ColumnHeaderItem();
            result.Refresh(this);

            return result;
        }

        /// <summary>
        /// Copies exactly the ten properties that LoadFromXml and SaveToXml persist. Pairing it
        /// with the XML constructor therefore moves saved layout onto an existing item without
        /// touching its names, type, filter values or controls. The brush is shared by reference,
        /// not cloned.
        /// </summary>
        public void RefreshFromXml(ColumnHeaderItem chi)
        {
            IsOnGrid = chi.IsOnGrid;
            IsOnChart = chi.IsOnChart;
            Width = chi.Width;
            Index = chi.Index;
            ChartViewType = chi.ChartViewType;
            IsShowOnChart = chi.IsShowOnChart;
            ChartColor = chi.ChartColor;

            IsChartMinMax = chi.IsChartMinMax;
            ChartMin = chi.ChartMin;
            ChartMax = chi.ChartMax;
        }

        /// <summary>
        /// Each attribute is read through CheckAttribute with a fallback string. Flags are true
        /// only for the exact string "1", so IS_ONGRID="1" yields true while "true" or "0" yields
        /// false. Numbers go through Parse with no guard, so a non-numeric WIDTH, INDEX,
        /// CHART_VIEW_TYPE, CHART_MIN or CHART_MAX throws FormatException.
        /// </summary>
        public void LoadFromXml(XmlExtendedElement item)
        {
            if (item == null) return;

            IsOnGrid = XmlExtendedDocument.CheckAttribute(item, "IS_ONGRID", "0") == "1" ? true : false;
            IsOnChart = XmlExtendedDocument.CheckAttribute(item, "IS_ONCHART", "0") == "1" ? true : false;
            Width = double.Parse(XmlExtendedDocument.CheckAttribute(item, "WIDTH", "-1,0"));
            Index = int.Parse(XmlExtendedDocument.CheckAttribute(item, "INDEX", "-1"));
            // The stored integer is cast to ChartViewType without a range check, so an unknown
            // number becomes an enum value with no named member.
            ChartViewType = (ChartViewType)int.Parse(XmlExtendedDocument.CheckAttribute(item, "CHART_VIEW_TYPE", "0"));
            IsShowOnChart = XmlExtendedDocument.CheckAttribute(item, "IS_SHOWONCHART", "1") == "1" ? true : false; ;
            // WPF's BrushConverter converts the colour string. SaveToXml writes Color.ToString(),
            // a #AARRGGBB hex form that the converter reads back, and the fallback is the named
            // colour BLUE.
            ChartColor = new BrushConverter().ConvertFromString(XmlExtendedDocument.CheckAttribute(item, "CHART_COLOR", "BLUE")) as SolidColorBrush;
            IsChartMinMax = XmlExtendedDocument.CheckAttribute(item, "IS_CHARTMINMAX", "0") == "1" ? true : false;
            ChartMin = int.Parse(XmlExtendedDocument.CheckAttribute(item, "CHART_MIN", "0"));
            ChartMax = int.Parse(XmlExtendedDocument.CheckAttribute(item, "CHART_MAX", "1000"));
        }

        /// <summary>
        /// Writes the ten layout and chart attributes that LoadFromXml reads, on a child of parent
        /// created from the [new()] path. Booleans become "1" or "0" to match LoadFromXml's exact
        /// "1" test, and the view type is stored as its integer value.
        /// </summary>
        public void SaveToXml(XmlExtendedElement parent)
        {
            XmlExtendedElement item = (XmlExtendedElement)parent.AddNodeWithPath(string.Format("{0}[new()]", XML_NODE_NAME));
            item.AddNodeWithPath("@IS_ONGRID", IsOnGrid ? "1" : "0");
            item.AddNodeWithPath("@IS_ONCHART", IsOnChart ? "1" : "0");
            item.AddNodeWithPath("@WIDTH", Width);
            item.AddNodeWithPath("@INDEX", Index);
            item.AddNodeWithPath("@CHART_VIEW_TYPE", (int)ChartViewType);
            item.AddNodeWithPath("@IS_SHOWONCHART", IsShowOnChart ? "1" : "0");
            // Requires a non-null ChartColor.
            item.AddNodeWithPath("@CHART_COLOR", ChartColor.Color.ToString());
            item.AddNodeWithPath("@IS_CHARTMINMAX", IsChartMinMax ? "1" : "0");
            item.AddNodeWithPath("@CHART_MIN", ChartMin);
            item.AddNodeWithPath("@CHART_MAX", ChartMax);
        }


    }
}
