/*
 * Holds a named chart's list of per-series settings and moves it to and from XML. SaveToXml writes
 * the name and a LIST_CHART_ELEMENT_SETTINGS wrapper with one child per series in list order.
 * LoadFromXml reads the same layout back into ChartElementSettings objects.
 */
using TalsaTix.Xml;
using System.Collections.Generic;

namespace TalsaTix.WPF.Controls
{
    public class ChartSettings
    {
        public const string XML_NODE_NAME = "CHART_SETTINGS";

        private string _name;

        public ChartSettings(string name="CHART")
        {
            this.Name = name;
            this.ListChartElementSettings = new List<ChartElementSettings>();
        }

        /// <summary>
        /// Runs the default constructor first, so the list exists before LoadFromXml appends to it.
        /// </summary>
        public ChartSettings(XmlExtendedElement xml)
            : this("CHART")
        {
            LoadFromXml(xml);
        }

        public string Name
        {   
            get { return _name; }
            set { _name = value; }
        }

        public List<ChartElementSettings> ListChartElementSettings { get; set; }

        public void Clear()
        {
            ListChartElementSettings.Clear();
        }

        /// <summary>
        /// Appends to the current list without clearing it, so loading twice into the same object
        /// duplicates the series. The name falls back to "" here, not "CHART".
        /// </summary>
        public void LoadFromXml(XmlExtendedElement xml)
        {
            if (xml == null)
                return;

            this.Name = XmlExtendedDocument.CheckAttribute(xml, "NAME", "");

            // If the wrapper element is missing, the list stays unchanged.
            var listChartElementsXml = xml.SelectSingleNode("LIST_CHART_ELEMENT_SETTINGS") as XmlExtendedElement;
            if (listChartElementsXml != null)
            {
                var itemXmlList = listChartElementsXml.SelectNodes(ChartElementSettings.XML_NODE_NAME);
                if (itemXmlList != null)
                {
                    foreach (XmlExtendedElement item in itemXmlList)
                    {
                        ChartElementSettings settings = new ChartElementSettings(item);
                        this.ListChartElementSettings.Add(settings);
                    }
                }
            }
        }

        public void SaveToXml(XmlExtendedElement parent)
        {
            var xml = (XmlExtendedElement)parent.AddNodeWithPath(string.Format("{0}[new()]", XML_NODE_NAME));
            xml.AddNodeWithPath("@NAME", this.Name);
            var listChartElementsXml = (XmlExtendedElement)xml.AddNodeWithPath(string.Format("LIST_CHART_ELEMENT_SETTINGS"));
            foreach (var element in this.ListChartElementSettings)
            {
                element.SaveToXml(listChartElementsXml);
            }
        }
    }
}
