/*
 * Holds how one named chart series is drawn: view type, brush, an optional fixed Y range and
 * visibility. Instances are built in code or from an XML element, copied field by field with
 * Refresh, and written back with SaveToXml. SaveToXml uses the attribute names that LoadFromXml
 * reads, so the two methods must keep the same names and formats. Booleans are stored as "1" or
 * "0", and the brush is stored as its colour string.
 */
using TalsaTix.Xml;
using System.Windows.Media;

namespace TalsaTix.WPF.Controls
{
    public class ChartElementSettings
    {
        public const string XML_NODE_NAME = "CHART_ELEMENT_SETTINGS";

        private string _name;
        private int _chartViewType;
        private SolidColorBrush _chartViewColor;
        private bool _isChartViewYMinMaxValue;
        private long _chartViewMinYValue;
        private long _chartViewMaxYValue;
        private bool _isShowOnChart;

        /// <summary>
        /// Starts with a black brush, type 0, a Y range of 0 to 0 that is not in use, and
        /// IsShowOnChart false, whereas LoadFromXml passes "1" as the fallback for
        /// IS_SHOW_ON_CHART.
        /// </summary>
        public ChartElementSettings(string name = "")
        {
            this.Name = name;
            this.ChartViewColor = Brushes.Black;
        }

        /// <summary>
        /// Runs the default constructor first, so a null element leaves those defaults in place.
        /// </summary>
        public ChartElementSettings(XmlExtendedElement xml)
            : this("")
        {
            LoadFromXml(xml);
        }

        public string Name
        {   
            get { return _name; }
            set { _name = value; }
        }

        public int ChartViewType
        {
            get { return _chartViewType; }
            set { _chartViewType = value; }
        }

        public SolidColorBrush ChartViewColor
        {
            get { return _chartViewColor; }
            set { _chartViewColor = value; }
        }

        public bool IsChartViewYMinMaxValue
        {
            get { return _isChartViewYMinMaxValue; }
            set { _isChartViewYMinMaxValue = value; }
        }

        public long ChartViewMinYValue
        {
            get { return _chartViewMinYValue; }
            set { _chartViewMinYValue = value; }
        }

        public long ChartViewMaxYValue
        {
            get { return _chartViewMaxYValue; }
            set { _chartViewMaxYValue = value; }
        }

        public bool IsShowOnChart
        {
            get { return _isShowOnChart; }
            set { _isShowOnChart = value; }
        }

        /// <summary>
        /// Copies all seven settings from e. The brush is shared by reference, not cloned.
        /// </summary>
        public void Refresh(ChartElementSettings e)
        {
            this.Name = e.Name;
            this.ChartViewType = e.ChartViewType;
            this.ChartViewColor = e.ChartViewColor;
            this.IsChartViewYMinMaxValue = e.IsChartViewYMinMaxValue;
            this.ChartViewMinYValue = e.ChartViewMinYValue;
            this.ChartViewMaxYValue = e.ChartViewMaxYValue;
            this.IsShowOnChart = e.IsShowOnChart;
        }

        public void LoadFromXml(XmlExtendedElement item)
        {
            if (item == null)
                return;

            this.Name = XmlExtendedDocument.CheckAttribute(item, "NAME", "");
            // int.Parse and long.Parse throw FormatException on non-numeric attribute text, and
            // any properties set before the failing one stay changed.
            this.ChartViewType = int.Parse(XmlExtendedDocument.CheckAttribute(item, "CHART_VIEW_TYPE", "0"));
            // The as cast leaves ChartViewColor null when the converted brush is not a
            // SolidColorBrush.
            this.ChartViewColor = new BrushConverter().ConvertFromString(XmlExtendedDocument.CheckAttribute(item, "CHART_VIEW_COLOR", "#000000")) as SolidColorBrush;
            // Any positive integer reads as true, so the "1" written by SaveToXml reads back as
            // true.
            this.IsChartViewYMinMaxValue = int.Parse(XmlExtendedDocument.CheckAttribute(item, "CHART_VIEW_IS_Y_MIN_MAX_VALUE", "0")) > 0;
            this.ChartViewMinYValue = long.Parse(XmlExtendedDocument.CheckAttribute(item, "CHART_VIEW_MIN_Y_VALUE", "0"));
            this.ChartViewMaxYValue = long.Parse(XmlExtendedDocument.CheckAttribute(item, "CHART_VIEW_MAX_Y_VALUE", "100"));
            this.IsShowOnChart = int.Parse(XmlExtendedDocument.CheckAttribute(item, "IS_SHOW_ON_CHART", "1")) > 0;
        }

        public void SaveToXml(XmlExtendedElement parent)
        {
            var xml = (XmlExtendedElement)parent.AddNodeWithPath(string.Format("{0}[new()]", XML_NODE_NAME));
            xml.AddNodeWithPath("@NAME", this.Name);
            xml.AddNodeWithPath("@CHART_VIEW_TYPE", this.ChartViewType);
            // Color.ToString gives a #AARRGGBB string, which BrushConverter in LoadFromXml parses
            // back into the same colour.
            xml.AddNodeWithPath("@CHART_VIEW_COLOR", this.ChartViewColor.Color.ToString());
            xml.AddNodeWithPath("@CHART_VIEW_IS_Y_MIN_MAX_VALUE", this.IsChartViewYMinMaxValue?"1":"0");
            xml.AddNodeWithPath("@CHART_VIEW_MIN_Y_VALUE", this.ChartViewMinYValue);
            xml.AddNodeWithPath("@CHART_VIEW_MAX_Y_VALUE", this.ChartViewMaxYValue);
            xml.AddNodeWithPath("@IS_SHOW_ON_CHART", this.IsShowOnChart?"1":"0");
        }
    }
}
