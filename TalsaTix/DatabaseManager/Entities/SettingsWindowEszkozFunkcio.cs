/*
 * Keeps a named entry with a server port that notifies listeners when it changes, and round-trips
 * through an XmlExtendedElement node named WINDOW_ESZKOZ_FUNKCIO.
 */
using TalsaTix.Classes;
using TalsaTix.DatabaseManager;
using TalsaTix.Xml;
using System.Xml.XPath;
using TalsaTix.Interfaces;

namespace TalsaTix.DatabaseManager.Entities
{
	/// <summary>SettingsWindowEszkozFunkcio (SettingsWindowEszkozFunkcio)</summary>
	public class SettingsWindowEszkozFunkcio : EntityBase, IXmlStore
	{
	    private static SettingsWindowEszkozFunkcio _alap;
	    public const string XML_NODE_NAME = "WINDOW_ESZKOZ_FUNKCIO";
	    /// <summary>
	    /// Returns a new instance on every read, so a caller may change it without touching the
	    /// shared _alap defaults.
	    /// </summary>
	    public static SettingsWindowEszkozFunkcio Alap { get { var sw = new SettingsWindowEszkozFunkcio(); sw.Init(); return sw; } }
	    static SettingsWindowEszkozFunkcio()
	    {
	        _alap = new SettingsWindowEszkozFunkcio();
			_alap.Init();
	    }

        #region konstruktorok
	    public SettingsWindowEszkozFunkcio()
        {
            Name = "";
			Init();
        }

        /// <summary>
        /// Runs the parameterless constructor first, so a null element leaves the defaults in
        /// place.
        /// </summary>
        public SettingsWindowEszkozFunkcio(XmlExtendedElement element)
            :this()
        {
            LoadFromXml(element);
        }
        #endregion

		public void Init()
        {
			SzerverPort = 0;
		}

        public void Clear()
        {
			SzerverPort = 0;
		}

        private string _name = "";
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }
		
		private int _szerverPort;
		public int SzerverPort
        {
			set
            {
				if (_szerverPort != value)
                {
					_szerverPort = value;
 					OnPropertyChanged("SzerverPort");
				}
			}
            get { return _szerverPort; }
        }


        /// <summary>Xml beolvasása</summary>
        /// <param name="element">Xml</param>
		public void LoadFromXml(XmlExtendedElement element)
        {
            if (element == null) return;

            Name = element.CheckAttribute("NAME", "");
            // A missing SZERVER_PORT attribute falls back to _alap's port, which Init sets to 0; a
            // present but non-numeric value such as "abc" makes int.Parse throw FormatException.
            SzerverPort = int.Parse(element.CheckAttribute("SZERVER_PORT", _alap.SzerverPort.ToString()));
		}

        public void SaveToXml(XmlExtendedElement parent)
        {
            XmlExtendedElement ele = (XmlExtendedElement)parent.AddNodeWithPath(string.Format("{0}[new()]", XML_NODE_NAME));

            // These attribute paths write the same names that LoadFromXml reads back.
            ele.AddNodeWithPath("@NAME", Name);
            ele.AddNodeWithPath("@SZERVER_PORT", SzerverPort);
		}
	}
}
