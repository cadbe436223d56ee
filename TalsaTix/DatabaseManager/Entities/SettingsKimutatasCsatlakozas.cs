/*
 * Pairs a name with a DataGridSettings object and serializes the pair as the KIMUTATAS_CSATLAKOZAS
 * XML element. The parameterless constructor gives an empty name and an empty DGS. The element
 * constructor runs it first and then loads, so a null element just keeps those values. Reading
 * takes NAME as an attribute and DGS from the DATA_GRID_SETTINGS child, and SaveToXml writes them
 * back in the same places.
 */
using TalsaTix.Classes;
using TalsaTix.Interfaces;
using TalsaTix.Xml;

namespace TalsaTix.DatabaseManager.Entities
{
    public class SettingsKimutatasCsatlakozas : EntityBase, IXmlStore
    {
        public const string XML_NODE_NAME = "KIMUTATAS_CSATLAKOZAS"; // DataGrid-ek;

        static SettingsKimutatasCsatlakozas _alap;
        public static SettingsKimutatasCsatlakozas Alap
        {
            get
            {
                var settings = new SettingsKimutatasCsatlakozas();
                settings.Init();
                return settings;
            }
        }

        #region Statikus konstruktor
        static SettingsKimutatasCsatlakozas()
        {
            _alap = new SettingsKimutatasCsatlakozas();
            _alap.Init();
        }
        #endregion Statikus konstruktor
        string _name = "";
        #region Konstruktor
        public SettingsKimutatasCsatlakozas()
        {
            Name = "";
            DGS = new DataGridSettings();
        }

        public SettingsKimutatasCsatlakozas(XmlExtendedElement element)
            : this()
        {
            LoadFromXml(element);
        }

        #endregion Konstruktor

        public void Init()
        {
            DGS = new DataGridSettings();
        }

        /// <summary>
        /// Calls Clear on the current DGS without replacing it, so the DGS property itself does not
        /// change here; Init is the call that swaps in a new object.
        /// </summary>
        public void Clear()
        {
            DGS.Clear();
        }

        public string Name
        {
            get { return _name; }
            set
            {
                _name = value;
            }
        }

        DataGridSettings _dgs;
        public DataGridSettings DGS
        {
            get { return _dgs; }
            set
            {
                // Notifies listeners only when a different object is assigned; assigning the same
                // reference again raises no notification.
                if (_dgs != value)
                {
                    _dgs = value;
                    OnPropertyChanged("DGS");
                }
            }
        }

        public void LoadFromXml(XmlExtendedElement element)
        {
            if (element == null) return;
            Name = element.CheckAttribute("NAME", "");
            DGS = new DataGridSettings(element.SelectSingleNode("DATA_GRID_SETTINGS") as XmlExtendedElement);
        }

        public void SaveToXml(XmlExtendedElement parent)
        {
            XmlExtendedElement node = (XmlExtendedElement)parent.AddNodeWithPath(string.Format("{0}[new()]", XML_NODE_NAME));
            node.AddNodeWithPath("@NAME", Name);
            DGS.SaveToXml(node);
        }
    }
}
