/*
 * Holds several open/closed flags, a ProgramStatus value and two integer indexes, and stores them
 * as attributes of a single UI XML element. Every property except Name raises a change
 * notification only when its value actually changes. The static constructor builds _alap with
 * Init, so LoadFromXml can fall back to its ProgramStatus when the attribute is missing. Alap
 * hands out a new Init-ed instance on each read. Booleans are written as 1 or 0 and read back by
 * comparing with "1".
 */
using TalsaTix.Classes;
using TalsaTix.Interfaces;
using TalsaTix.Xml;
using System;

namespace TalsaTix.DatabaseManager.Entities
{
    public class SettingsUI : EntityBase, IXmlStore
    {
        public const string XML_NODE_NAME = "UI";

        static SettingsUI _alap;
        public static SettingsUI Alap
        {
            get
            {
                var settingsUI = new SettingsUI();
                settingsUI.Init();
                return settingsUI;
            }
        }

        string _name = "";
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        #region Statikus konstruktor
        static SettingsUI()
        {
            _alap = new SettingsUI();
            _alap.Init();
        }
        #endregion Statikus konstruktor

        #region Konstruktor
        /// <summary>
        /// Private, so outside code gets instances only through Alap or the XML constructor. Fields
        /// other than the name keep their type defaults until Init or LoadFromXml sets them.
        /// </summary>
        private SettingsUI() { }

        public SettingsUI(XmlExtendedElement element)
            : this()
        {
            LoadFromXml(element);
        }
        #endregion Konstruktor

        /// <summary>
        /// Sets the default state used by Alap and by _alap, which is the fallback source for
        /// ProgramStatus in LoadFromXml.
        /// </summary>
        public void Init()
        {
            IsGyorsMenuOpened = true;
            ProgramStatus = ProgramStatus.Kezdo;
            IsEszkozCsoportokMenuOpened = true;
            EszkozRendezesIndex = 0;
            EszkozSorrendIndex = 0;
            IsTerkepEszkozListaOpened = false;
        }

        bool _isGyorsMenuOpened;
        public bool IsGyorsMenuOpened
        {
            get { return _isGyorsMenuOpened; }
            set
            {
                if (_isGyorsMenuOpened != value)
                {
                    _isGyorsMenuOpened = value;
                    OnPropertyChanged("IsGyorsMenuOpened");
                }
            }
        }

        ProgramStatus _programStatus;
        public ProgramStatus ProgramStatus
        {
            get { return _programStatus; }
            set
            {
                if (_programStatus != value)
                {
                    _programStatus = value;
                    OnPropertyChanged("ProgramStatus");
                }
            }
        }

        bool _isEszkozCsoportokMenuOpened;
        public bool IsEszkozCsoportokMenuOpened
        {
            get { return _isEszkozCsoportokMenuOpened; }
            set
            {
                if (_isEszkozCsoportokMenuOpened != value)
                {
                    _isEszkozCsoportokMenuOpened = value;
                    OnPropertyChanged("IsEszkozCsoportokMenuOpened");
                }
            }
        }

        int _eszkozRendezesIndex;
        public int EszkozRendezesIndex
        {
            get { return _eszkozRendezesIndex; }
            set
            {
                if (_eszkozRendezesIndex != value)
                {
                    _eszkozRendezesIndex = value;
                    OnPropertyChanged("EszkozRendezesIndex");
                }
            }
        }

        int _eszkozSorrendIndex;
        public int EszkozSorrendIndex
        {
            get { return _eszkozSorrendIndex; }
            set
            {
                if (_eszkozSorrendIndex != value)
                {
                    _eszkozSorrendIndex = value;
                    OnPropertyChanged("EszkozSorrendIndex");
                }
            }
        }

        bool _isTerkepEszkozListaOpened;
        public bool IsTerkepEszkozListaOpened
        {
            get { return _isTerkepEszkozListaOpened; }
            set
            {
                if (_isTerkepEszkozListaOpened != value)
                {
                    _isTerkepEszkozListaOpened = value;
                    OnPropertyChanged("IsTerkepEszkozListaOpened");
                }
            }
        }

        public void LoadFromXml(XmlExtendedElement element)
        {
            this.Name = element.CheckAttribute("NAME", "");
            // Only the exact text "1" yields true; "0", "true" or any other value gives false. A
            // missing attribute defaults to "1" and so reads as true.
            IsGyorsMenuOpened = element.CheckAttribute("IS_GYORS_MENU_OPENED", "1") == "1";
            // When PROGRAM_STATUS is missing, the default string is _alap's status, Kezdo from
            // Init, so parsing it gives Kezdo. A name that is not in the enum makes Enum.Parse
            // throw.
            ProgramStatus = (ProgramStatus)Enum.Parse(typeof(ProgramStatus), element.CheckAttribute("PROGRAM_STATUS", _alap.ProgramStatus.ToString()));
            IsEszkozCsoportokMenuOpened = element.CheckAttribute("IS_ESZKOZ_CSOPORTOK_MENU_OPENED", "1") == "1";
            // int.Parse throws FormatException on non-numeric text, and a missing attribute gives
            // 0.
            EszkozRendezesIndex = int.Parse(element.CheckAttribute("ESZKOZ_RENDEZES_INDEX", "0"));
            EszkozSorrendIndex = int.Parse(element.CheckAttribute("ESZKOZ_SORREND_INDEX", "0"));
            IsTerkepEszkozListaOpened = element.CheckAttribute("IS_TERKEP_ESZKOZ_LISTA_OPENED", "1") == "1";
        }

        public void SaveToXml(XmlExtendedElement PARENT)
        {
            XmlExtendedElement node = (XmlExtendedElement)PARENT.AddNodeWithPath(string.Format("{0}[new()]", XML_NODE_NAME));
            node.AddNodeWithPath("@NAME", Name);
            // Written as 1 or 0 so that the "1" comparison in LoadFromXml restores it.
            node.AddNodeWithPath("@IS_GYORS_MENU_OPENED", IsGyorsMenuOpened ? 1 : 0);
            // The enum value is passed as is; on load, Enum.Parse accepts either the member name
            // or its numeric text.
            node.AddNodeWithPath("@PROGRAM_STATUS", ProgramStatus);
            node.AddNodeWithPath("@IS_ESZKOZ_CSOPORTOK_MENU_OPENED", IsEszkozCsoportokMenuOpened ? 1 : 0);
            node.AddNodeWithPath("@ESZKOZ_RENDEZES_INDEX", EszkozRendezesIndex);
            node.AddNodeWithPath("@ESZKOZ_SORREND_INDEX", EszkozSorrendIndex);
            node.AddNodeWithPath("@IS_TERKEP_ESZKOZ_LISTA_OPENED", IsTerkepEszkozListaOpened ? 1 : 0);
        }
    }
}
