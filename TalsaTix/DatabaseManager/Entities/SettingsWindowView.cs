/*
 * Holds a named SettingsWindow and View pair and stores them as a WINDOW_VIEW XML element. The
 * private constructor always creates both parts. The public constructor, whose element is
 * optional, then calls LoadFromXml, which returns at once for null, so the defaults stay. Loading
 * reads NAME, rebuilds SettingsWindow from a WINDOW child or a default, and lets View load from
 * the same element.
 */
using TalsaTix.Classes;
using TalsaTix.Interfaces;
using TalsaTix.Xml;

namespace TalsaTix.DatabaseManager.Entities
{
    public class SettingsWindowView : EntityBase, IXmlStore
    {
        public const string XML_NODE_NAME = "WINDOW_VIEW";

        static SettingsWindowView _alap;
        public static SettingsWindowView Alap
        {
            get
            {
                var settingsWindowKimutatas = new SettingsWindowView();

                settingsWindowKimutatas.SettingsWindow = new SettingsWindow();
                settingsWindowKimutatas.View = new View();

                return settingsWindowKimutatas;
            }
        }

        string _name = "";
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        static SettingsWindowView()
        {
            _alap = new SettingsWindowView();
            _alap.SettingsWindow = new SettingsWindow();
            _alap.View = new View();
        }

        private SettingsWindowView()
        {
            SettingsWindow = new SettingsWindow();
            this.View = new View();
        }

        /// <summary>
        /// The private constructor is not accessible outside this class, so new
        /// SettingsWindowView() resolves here with a null element and keeps the defaults.
        /// </summary>
        public SettingsWindowView(XmlExtendedElement element = null)
            : this()
        {
            LoadFromXml(element);
        }

        public void LoadFromXml(XmlExtendedElement element)
        {
            if (element == null) return;
            this.Name = element.CheckAttribute("NAME", "");

            var windowNode = element.SelectSingleNode("WINDOW") as XmlExtendedElement;
            if (windowNode != null)
                SettingsWindow = new SettingsWindow(windowNode);
            else
                SettingsWindow = new SettingsWindow();


            // View reads from the WINDOW_VIEW element itself, not from a child, and updates the
            // existing View object rather than replacing it.
            this.View.LoadFromXml(element);

        }

        SettingsWindow _settingsWindow;
        public SettingsWindow SettingsWindow
        {
            get { return _settingsWindow; }
            set { _settingsWindow = value; }
        }

        View _view;
        public View View
        {
            get { return _view; }
            set { _view = value; }
        }

        public void SaveToXml(XmlExtendedElement parent)
        {
            XmlExtendedElement node = (XmlExtendedElement)parent.AddNodeWithPath(string.Format("{0}[new()]", XML_NODE_NAME));
            // NAME is left out when empty, and LoadFromXml reads its absence back as an empty
            // string.
            if (!string.IsNullOrEmpty(Name))
                node.AddNodeWithPath("@NAME", Name);

            SettingsWindow.SaveToXml(node);
            View.SaveToXml(node);
        }
    }
}
