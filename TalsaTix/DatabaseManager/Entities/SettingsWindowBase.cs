/*
 * Groups three window parts, a SettingsWindow, a FilterDateTime and a SettingsWindowView, under
 * one named WINDOW_KIMUTATAS XML element. LoadFromXml reads NAME and looks for the WINDOW,
 * FILTER_DATE_TIME and WINDOW_VIEW children. It builds each part from its child, or from a default
 * when the child is missing, so none of the three is null after loading. SaveToXml then writes
 * NAME and has each part write itself under the new node.
 */
using TalsaTix.Classes;
using TalsaTix.Interfaces;
using TalsaTix.Xml;

namespace TalsaTix.DatabaseManager.Entities
{
    public class SettingsWindowBase : EntityBase, IXmlStore
    {
        public const string XML_NODE_NAME = "WINDOW_KIMUTATAS";

        static SettingsWindowBase _alap;
        /// <summary>
        /// Creates a separate instance on each read, with its own SettingsWindow and the Alap
        /// defaults of the other two parts.
        /// </summary>
        public static SettingsWindowBase Alap
        {
            get
            {
                var settingsWindowKimutatas = new SettingsWindowBase();

                settingsWindowKimutatas.SettingsWindow = new SettingsWindow();
                settingsWindowKimutatas.FilterDateTime = FilterDateTime.Alap;
                settingsWindowKimutatas.SettingsWindowView = SettingsWindowView.Alap;

                return settingsWindowKimutatas;
            }
        }

        string _name = "";
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        static SettingsWindowBase()
        {
            _alap = new SettingsWindowBase();
            _alap.SettingsWindow = new SettingsWindow();
            _alap.FilterDateTime = new FilterDateTime();
            _alap.SettingsWindowView = SettingsWindowView.Alap;
        }

        /// <summary>
        /// Leaves all three parts null. Callers outside the class reach it only through Alap or the
        /// XML constructor, and both of these fill the parts.
        /// </summary>
        private SettingsWindowBase()
        {
        }

        public SettingsWindowBase(XmlExtendedElement element)
            : this()
        {
            LoadFromXml(element);
        }

        public void LoadFromXml(XmlExtendedElement element)
        {
            // A missing NAME attribute reads as an empty string.
            this.Name = element.CheckAttribute("NAME", "");

            // The as cast turns a missing child, or one that is not an XmlExtendedElement, into
            // null, and null selects the default branch.
            var windowNode = element.SelectSingleNode("WINDOW") as XmlExtendedElement;
            if (windowNode != null)
                SettingsWindow = new SettingsWindow(windowNode);
            else
                SettingsWindow = new SettingsWindow();

            var filterDateNode = element.SelectSingleNode("FILTER_DATE_TIME") as XmlExtendedElement;
            if (filterDateNode != null)
                FilterDateTime = new FilterDateTime(filterDateNode);
            else
                FilterDateTime = FilterDateTime.Alap;

            var windowViewNode = element.SelectSingleNode("WINDOW_VIEW") as XmlExtendedElement;
            if (windowViewNode != null)
                SettingsWindowView = new SettingsWindowView(windowViewNode);
            else
                SettingsWindowView = SettingsWindowView.Alap;

        }

        SettingsWindow _settingsWindow;
        public SettingsWindow SettingsWindow
        {
            get { return _settingsWindow; }
            set { _settingsWindow = value; }
        }

        FilterDateTime _filterDateTime;
        public FilterDateTime FilterDateTime
        {
            get { return _filterDateTime; }
            set { _filterDateTime = value; }
        }

        SettingsWindowView _settingsWindowView;
        public SettingsWindowView SettingsWindowView
        {
            get { return _settingsWindowView; }
            set
            {
                _settingsWindowView = value;
            }
        }

        public void SaveToXml(XmlExtendedElement parent)
        {
            XmlExtendedElement node = (XmlExtendedElement)parent.AddNodeWithPath(string.Format("{0}[new()]", XML_NODE_NAME));
            node.AddNodeWithPath("@NAME", Name);

            // Needs all three parts to be non-null, which holds after Alap or LoadFromXml.
            SettingsWindow.SaveToXml(node);
            FilterDateTime.SaveToXml(node);
            SettingsWindowView.SaveToXml(node);

        }
    }
}
