/*
 * Groups a name, a SettingsWindow and 18 SettingsKimutatas* settings objects, each exposed as a
 * property that raises OnPropertyChanged when replaced. The constructor and Init give every child
 * a fresh default object. LoadFromXml replaces the window and each child with one built from the
 * matching named child node. SaveToXml adds a new WINDOW_ESZKOZ_KIMUTATAS element under a parent
 * and lets the window and each child write themselves inside it. Adding a child means touching
 * Init, Clear, LoadFromXml, SaveToXml and a property, and keeping the child's XML node name in
 * step between the load and save sides.
 */
using TalsaTix.Classes;
using TalsaTix.DatabaseManager;
using TalsaTix.Xml;
using System.Xml.XPath;
using TalsaTix.Interfaces;

namespace TalsaTix.DatabaseManager.Entities
{
	/// <summary>SettingsWindowEszkozKimutatas (SettingsWindowEszkozKimutatas)</summary>
	public class SettingsWindowEszkozKimutatas : EntityBase, IXmlStore
	{
	    /// <summary>
	    /// Shared defaults instance, created once by the static constructor before the type is
	    /// first used; Alap below does not return it but builds a separate one.
	    /// </summary>
	    private static SettingsWindowEszkozKimutatas _alap;
	    public const string XML_NODE_NAME = "WINDOW_ESZKOZ_KIMUTATAS";
	    /// <summary>
	    /// Each read builds and returns a new default instance, so callers can edit the result
	    /// freely; Init runs twice here because the constructor already calls it, and the second
	    /// call again replaces all 18 children with new objects.
	    /// </summary>
	    public static SettingsWindowEszkozKimutatas Alap { get { var sw = new SettingsWindowEszkozKimutatas(); sw.Init(); return sw; } }
	    static SettingsWindowEszkozKimutatas()
	    {
	        _alap = new SettingsWindowEszkozKimutatas();
			_alap.Init();
	    }

        #region konstruktorok
	    /// <summary>
	    /// SettingsWindow is created here rather than in Init, so Init and Clear leave the window
	    /// and Name alone; Init then gives every child property a non-null default.
	    /// </summary>
	    public SettingsWindowEszkozKimutatas()
        {
            Name = "";
            SettingsWindow = new SettingsWindow();
			Init();
        }

        /// <summary>
        /// Chains to the parameterless constructor first, so every property already holds a
        /// default; if element is null, LoadFromXml returns at once and those defaults remain.
        /// </summary>
        public SettingsWindowEszkozKimutatas(XmlExtendedElement element)
            :this()
        {
            LoadFromXml(element);
        }
        #endregion

		/// <summary>
		/// Assigns a new instance to each of the 18 child properties through their setters. Each
		/// assignment raises OnPropertyChanged whenever the new object compares unequal to the old
		/// one, except for SettingsKimutatasMunkaidoTerminalNaplo, whose auto-property raises
		/// nothing. Calling it on a live object discards the previous children rather than
		/// resetting them in place.
		/// </summary>
		public void Init()
        {
			SettingsKimutatasKullancs3Naplo = new SettingsKimutatasKullancs3Naplo();
			SettingsKimutatasKullancs3NaploMeres = new SettingsKimutatasKullancs3NaploMeres();
			SettingsKimutatasRTKSentinelRemoteCanNaplo = new SettingsKimutatasRTKSentinelRemoteCanNaplo();
			SettingsKimutatasRFIDTerminalNaplo = new SettingsKimutatasRFIDTerminalNaplo();
			SettingsKimutatasPatrolNaplo = new SettingsKimutatasPatrolNaplo();
			SettingsKimutatasRFIDReader4Naplo = new SettingsKimutatasRFIDReader4Naplo();
			SettingsKimutatasRFIDReader4MifareNaplo = new SettingsKimutatasRFIDReader4MifareNaplo();
			SettingsKimutatasWeatherStationNaplo = new SettingsKimutatasWeatherStationNaplo();
			SettingsKimutatasWeatherStationMeres = new SettingsKimutatasWeatherStationMeres();
			SettingsKimutatasTalsaTixWeatherStationNaplo = new SettingsKimutatasTalsaTixWeatherStationNaplo();
			SettingsKimutatasTalsaTixWeatherStationMeres = new SettingsKimutatasTalsaTixWeatherStationMeres();
			SettingsKimutatasMeteorologiaSzarmaztatottAdatOrai = new SettingsKimutatasMeteorologiaSzarmaztatottAdatOrai();
			SettingsKimutatasMeteorologiaSzarmaztatottAdatNapi = new SettingsKimutatasMeteorologiaSzarmaztatottAdatNapi();
			SettingsKimutatasMeteorologiaSzarmaztatottAdatHavi = new SettingsKimutatasMeteorologiaSzarmaztatottAdatHavi();
			SettingsKimutatasMeteorologiaSzarmaztatottAdat10Perc = new SettingsKimutatasMeteorologiaSzarmaztatottAdat10Perc();
			SettingsKimutatasMunkaidoTerminalNaplo = new SettingsKimutatasMunkaidoTerminalNaplo();
			SettingsKimutatasTalsaTixWeatherStationBazisNaplo = new SettingsKimutatasTalsaTixWeatherStationBazisNaplo();
			SettingsKimutatasTalsaTixWeatherStationBazisMeres = new SettingsKimutatasTalsaTixWeatherStationBazisMeres();
		}

        /// <summary>
        /// Unlike Init, keeps the existing child objects and asks each of the 18 to clear itself,
        /// so bindings to those objects stay attached; Name and SettingsWindow are not touched.
        /// Every child must be non-null here.
        /// </summary>
        public void Clear()
        {
			SettingsKimutatasKullancs3Naplo.Clear();
			SettingsKimutatasKullancs3NaploMeres.Clear();
			SettingsKimutatasRTKSentinelRemoteCanNaplo.Clear();
			SettingsKimutatasRFIDTerminalNaplo.Clear();
			SettingsKimutatasPatrolNaplo.Clear();
			SettingsKimutatasRFIDReader4Naplo.Clear();
			SettingsKimutatasRFIDReader4MifareNaplo.Clear();
			SettingsKimutatasWeatherStationNaplo.Clear();
			SettingsKimutatasWeatherStationMeres.Clear();
			SettingsKimutatasTalsaTixWeatherStationNaplo.Clear();
			SettingsKimutatasTalsaTixWeatherStationMeres.Clear();
			SettingsKimutatasMeteorologiaSzarmaztatottAdatOrai.Clear();
			SettingsKimutatasMeteorologiaSzarmaztatottAdatNapi.Clear();
			SettingsKimutatasMeteorologiaSzarmaztatottAdatHavi.Clear();
			SettingsKimutatasMeteorologiaSzarmaztatottAdat10Perc.Clear();
			SettingsKimutatasMunkaidoTerminalNaplo.Clear();
			SettingsKimutatasTalsaTixWeatherStationBazisNaplo.Clear();
			SettingsKimutatasTalsaTixWeatherStationBazisMeres.Clear();
		}

        private string _name = "";
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }
		
        /// <summary>
        /// The setter compares with != before storing, so assigning an object equal to the current
        /// one raises no OnPropertyChanged; the string passed must match the property name for
        /// bindings to refresh.
        /// </summary>
        private SettingsWindow _settingsWindow;
        public SettingsWindow SettingsWindow
        {
            get { return _settingsWindow; }
            set
            {
                if(_settingsWindow != value)
                {
                    _settingsWindow = value;
                    OnPropertyChanged("SettingsWindow");
                }
            }
        }

		/// <summary>
		/// Same guarded setter pattern as SettingsWindow, repeated for every child below; when
		/// renaming a property, the literal passed to OnPropertyChanged has to be renamed with it,
		/// since the compiler does not check it. LoadFromXml fills this one from the
		/// KIMUTATAS_K3_NAPLO node.
		/// </summary>
		private SettingsKimutatasKullancs3Naplo _settingsKimutatasKullancs3Naplo;
		public SettingsKimutatasKullancs3Naplo SettingsKimutatasKullancs3Naplo
        {
			set
            {
				if (_settingsKimutatasKullancs3Naplo != value)
                {
					_settingsKimutatasKullancs3Naplo = value;
 					OnPropertyChanged("SettingsKimutatasKullancs3Naplo");
				}
			}
            get { return _settingsKimutatasKullancs3Naplo; }
        }

		/// <summary>
		/// Filled in LoadFromXml from KIMUTATAS_K3_NAPLO_MERES, a different node from the one used
		/// by the property above.
		/// </summary>
		private SettingsKimutatasKullancs3NaploMeres _settingsKimutatasKullancs3NaploMeres;
		public SettingsKimutatasKullancs3NaploMeres SettingsKimutatasKullancs3NaploMeres
        {
			set
            {
				if (_settingsKimutatasKullancs3NaploMeres != value)
                {
					_settingsKimutatasKullancs3NaploMeres = value;
 					OnPropertyChanged("SettingsKimutatasKullancs3NaploMeres");
				}
			}
            get { return _settingsKimutatasKullancs3NaploMeres; }
        }

		/// <summary>
		/// Read from the KIMUTATAS_RTK_SENTINEL_REMOTE_CAN_NAPLO child node.
		/// </summary>
		private SettingsKimutatasRTKSentinelRemoteCanNaplo _settingsKimutatasRTKSentinelRemoteCanNaplo;
		public SettingsKimutatasRTKSentinelRemoteCanNaplo SettingsKimutatasRTKSentinelRemoteCanNaplo
        {
			set
            {
				if (_settingsKimutatasRTKSentinelRemoteCanNaplo != value)
                {
					_settingsKimutatasRTKSentinelRemoteCanNaplo = value;
 					OnPropertyChanged("SettingsKimutatasRTKSentinelRemoteCanNaplo");
				}
			}
            get { return _settingsKimutatasRTKSentinelRemoteCanNaplo; }
        }

		/// <summary>
		/// Read from KIMUTATAS_RFID_TERMINAL_NAPLO.
		/// </summary>
		private SettingsKimutatasRFIDTerminalNaplo _settingsKimutatasRFIDTerminalNaplo;
		public SettingsKimutatasRFIDTerminalNaplo SettingsKimutatasRFIDTerminalNaplo
        {
			set
            {
				if (_settingsKimutatasRFIDTerminalNaplo != value)
                {
					_settingsKimutatasRFIDTerminalNaplo = value;
 					OnPropertyChanged("SettingsKimutatasRFIDTerminalNaplo");
				}
			}
            get { return _settingsKimutatasRFIDTerminalNaplo; }
        }

		/// <summary>
		/// Read from KIMUTATAS_PATROL_NAPLO.
		/// </summary>
		private SettingsKimutatasPatrolNaplo _settingsKimutatasPatrolNaplo;
		public SettingsKimutatasPatrolNaplo SettingsKimutatasPatrolNaplo
        {
			set
            {
				if (_settingsKimutatasPatrolNaplo != value)
                {
					_settingsKimutatasPatrolNaplo = value;
 					OnPropertyChanged("SettingsKimutatasPatrolNaplo");
				}
			}
            get { return _settingsKimutatasPatrolNaplo; }
        }

		/// <summary>
		/// The plain and Mifare variants load from separate nodes, KIMUTATAS_RFID_READER4_NAPLO and
		/// KIMUTATAS_RFID_READER4MIFARE_NAPLO, so each keeps its own settings.
		/// </summary>
		private SettingsKimutatasRFIDReader4Naplo _settingsKimutatasRFIDReader4Naplo;
		public SettingsKimutatasRFIDReader4Naplo SettingsKimutatasRFIDReader4Naplo
        {
			set
            {
				if (_settingsKimutatasRFIDReader4Naplo != value)
                {
					_settingsKimutatasRFIDReader4Naplo = value;
 					OnPropertyChanged("SettingsKimutatasRFIDReader4Naplo");
				}
			}
            get { return _settingsKimutatasRFIDReader4Naplo; }
        }

		private SettingsKimutatasRFIDReader4MifareNaplo _settingsKimutatasRFIDReader4MifareNaplo;
		public SettingsKimutatasRFIDReader4MifareNaplo SettingsKimutatasRFIDReader4MifareNaplo
        {
			set
            {
				if (_settingsKimutatasRFIDReader4MifareNaplo != value)
                {
					_settingsKimutatasRFIDReader4MifareNaplo = value;
 					OnPropertyChanged("SettingsKimutatasRFIDReader4MifareNaplo");
				}
			}
            get { return _settingsKimutatasRFIDReader4MifareNaplo; }
        }

		/// <summary>
		/// The WeatherStation pair here and the TalsaTixWeatherStation and
		/// TalsaTixWeatherStationBazis pairs below are six distinct objects, each loaded from its
		/// own KIMUTATAS_..._NAPLO or _MERES node.
		/// </summary>
		private SettingsKimutatasWeatherStationNaplo _settingsKimutatasWeatherStationNaplo;
		public SettingsKimutatasWeatherStationNaplo SettingsKimutatasWeatherStationNaplo
        {
			set
            {
				if (_settingsKimutatasWeatherStationNaplo != value)
                {
					_settingsKimutatasWeatherStationNaplo = value;
 					OnPropertyChanged("SettingsKimutatasWeatherStationNaplo");
				}
			}
            get { return _settingsKimutatasWeatherStationNaplo; }
        }

		private SettingsKimutatasWeatherStationMeres _settingsKimutatasWeatherStationMeres;
		public SettingsKimutatasWeatherStationMeres SettingsKimutatasWeatherStationMeres
        {
			set
            {
				if (_settingsKimutatasWeatherStationMeres != value)
                {
					_settingsKimutatasWeatherStationMeres = value;
 					OnPropertyChanged("SettingsKimutatasWeatherStationMeres");
				}
			}
            get { return _settingsKimutatasWeatherStationMeres; }
        }

		private SettingsKimutatasTalsaTixWeatherStationNaplo _settingsKimutatasTalsaTixWeatherStationNaplo;
		public SettingsKimutatasTalsaTixWeatherStationNaplo SettingsKimutatasTalsaTixWeatherStationNaplo
        {
			set
            {
				if (_settingsKimutatasTalsaTixWeatherStationNaplo != value)
                {
					_settingsKimutatasTalsaTixWeatherStationNaplo = value;
 					OnPropertyChanged("SettingsKimutatasTalsaTixWeatherStationNaplo");
				}
			}
            get { return _settingsKimutatasTalsaTixWeatherStationNaplo; }
        }

		private SettingsKimutatasTalsaTixWeatherStationMeres _settingsKimutatasTalsaTixWeatherStationMeres;
		public SettingsKimutatasTalsaTixWeatherStationMeres SettingsKimutatasTalsaTixWeatherStationMeres
        {
			set
            {
				if (_settingsKimutatasTalsaTixWeatherStationMeres != value)
                {
					_settingsKimutatasTalsaTixWeatherStationMeres = value;
 					OnPropertyChanged("SettingsKimutatasTalsaTixWeatherStationMeres");
				}
			}
            get { return _settingsKimutatasTalsaTixWeatherStationMeres; }
        }

		/// <summary>
		/// Declared before the Meteorologia properties but loaded, saved, initialised and cleared
		/// after SettingsKimutatasMunkaidoTerminalNaplo; the order in which the SaveToXml calls run
		/// is the order the child nodes are written.
		/// </summary>
		private SettingsKimutatasTalsaTixWeatherStationBazisNaplo _settingsKimutatasTalsaTixWeatherStationBazisNaplo;
		public SettingsKimutatasTalsaTixWeatherStationBazisNaplo SettingsKimutatasTalsaTixWeatherStationBazisNaplo
        {
			set
            {
				if (_settingsKimutatasTalsaTixWeatherStationBazisNaplo != value)
                {
					_settingsKimutatasTalsaTixWeatherStationBazisNaplo = value;
 					OnPropertyChanged("SettingsKimutatasTalsaTixWeatherStationBazisNaplo");
				}
			}
            get { return _settingsKimutatasTalsaTixWeatherStationBazisNaplo; }
        }

		private SettingsKimutatasTalsaTixWeatherStationBazisMeres _settingsKimutatasTalsaTixWeatherStationBazisMeres;
		public SettingsKimutatasTalsaTixWeatherStationBazisMeres SettingsKimutatasTalsaTixWeatherStationBazisMeres
        {
			set
            {
				if (_settingsKimutatasTalsaTixWeatherStationBazisMeres != value)
                {
					_settingsKimutatasTalsaTixWeatherStationBazisMeres = value;
 					OnPropertyChanged("SettingsKimutatasTalsaTixWeatherStationBazisMeres");
				}
			}
            get { return _settingsKimutatasTalsaTixWeatherStationBazisMeres; }
        }

		/// <summary>
		/// The four Meteorologia properties map to nodes
		/// KIMUTATAS_METEOROLOGIA_SZARMAZTATOTT_ADAT_ORAI, _NAPI, _HAVI and _10_PERC respectively.
		/// </summary>
		private SettingsKimutatasMeteorologiaSzarmaztatottAdatOrai _settingsKimutatasMeteorologiaSzarmaztatottAdatOrai;
		public SettingsKimutatasMeteorologiaSzarmaztatottAdatOrai SettingsKimutatasMeteorologiaSzarmaztatottAdatOrai
        {
			set
            {
				if (_settingsKimutatasMeteorologiaSzarmaztatottAdatOrai != value)
                {
					_settingsKimutatasMeteorologiaSzarmaztatottAdatOrai = value;
 					OnPropertyChanged("SettingsKimutatasMeteorologiaSzarmaztatottAdatOrai");
				}
			}
            get { return _settingsKimutatasMeteorologiaSzarmaztatottAdatOrai; }
        }

		private SettingsKimutatasMeteorologiaSzarmaztatottAdatNapi _settingsKimutatasMeteorologiaSzarmaztatottAdatNapi;
		public SettingsKimutatasMeteorologiaSzarmaztatottAdatNapi SettingsKimutatasMeteorologiaSzarmaztatottAdatNapi
        {
			set
            {
				if (_settingsKimutatasMeteorologiaSzarmaztatottAdatNapi != value)
                {
					_settingsKimutatasMeteorologiaSzarmaztatottAdatNapi = value;
 					OnPropertyChanged("SettingsKimutatasMeteorologiaSzarmaztatottAdatNapi");
				}
			}
            get { return _settingsKimutatasMeteorologiaSzarmaztatottAdatNapi; }
        }

		private SettingsKimutatasMeteorologiaSzarmaztatottAdatHavi _settingsKimutatasMeteorologiaSzarmaztatottAdatHavi;
		public SettingsKimutatasMeteorologiaSzarmaztatottAdatHavi SettingsKimutatasMeteorologiaSzarmaztatottAdatHavi
        {
			set
            {
				if (_settingsKimutatasMeteorologiaSzarmaztatottAdatHavi != value)
                {
					_settingsKimutatasMeteorologiaSzarmaztatottAdatHavi = value;
 					OnPropertyChanged("SettingsKimutatasMeteorologiaSzarmaztatottAdatHavi");
				}
			}
            get { return _settingsKimutatasMeteorologiaSzarmaztatottAdatHavi; }
        }

		private SettingsKimutatasMeteorologiaSzarmaztatottAdat10Perc _settingsKimutatasMeteorologiaSzarmaztatottAdat10Perc;
		public SettingsKimutatasMeteorologiaSzarmaztatottAdat10Perc SettingsKimutatasMeteorologiaSzarmaztatottAdat10Perc
        {
			set
            {
				if (_settingsKimutatasMeteorologiaSzarmaztatottAdat10Perc != value)
                {
					_settingsKimutatasMeteorologiaSzarmaztatottAdat10Perc = value;
 					OnPropertyChanged("SettingsKimutatasMeteorologiaSzarmaztatottAdat10Perc");
				}
			}
            get { return _settingsKimutatasMeteorologiaSzarmaztatottAdat10Perc; }
        }

		
		/// <summary>
		/// Unlike the other children, this is an auto-property: assigning it in Init or LoadFromXml
		/// raises no OnPropertyChanged, so a binding to it is not told when the object is replaced.
		/// </summary>
		public SettingsKimutatasMunkaidoTerminalNaplo SettingsKimutatasMunkaidoTerminalNaplo
        {
            get;
            set;
        }
		

        /// <summary>Xml beolvasása</summary>
        /// <param name="element">Xml</param>
		public void LoadFromXml(XmlExtendedElement element)
        {
            // A null element returns before anything is assigned, keeping whatever the object
            // already holds.
            if (element == null) return;

            // A missing NAME attribute yields an empty name.
            Name = element.CheckAttribute("NAME", "");
            // SelectSingleNode returns null when the named child is absent, and the as cast also
            // gives null for a node that is not an XmlExtendedElement, so each constructor here
            // may receive null. Every property is replaced by a new object rather than updated in
            // place, so listeners holding the old child objects no longer see the live ones.
            SettingsWindow = new SettingsWindow(element.SelectSingleNode("WINDOW") as XmlExtendedElement);
			// Nodes are looked up by name, so the order of child nodes in the XML does not affect
			// loading; each name must match what that child writes in its own SaveToXml.
			SettingsKimutatasKullancs3Naplo = new SettingsKimutatasKullancs3Naplo(element.SelectSingleNode("KIMUTATAS_K3_NAPLO") as XmlExtendedElement);
			SettingsKimutatasKullancs3NaploMeres = new SettingsKimutatasKullancs3NaploMeres(element.SelectSingleNode("KIMUTATAS_K3_NAPLO_MERES") as XmlExtendedElement);
			SettingsKimutatasRTKSentinelRemoteCanNaplo = new SettingsKimutatasRTKSentinelRemoteCanNaplo(element.SelectSingleNode("KIMUTATAS_RTK_SENTINEL_REMOTE_CAN_NAPLO") as XmlExtendedElement);
			SettingsKimutatasRFIDTerminalNaplo = new SettingsKimutatasRFIDTerminalNaplo(element.SelectSingleNode("KIMUTATAS_RFID_TERMINAL_NAPLO") as XmlExtendedElement);
			SettingsKimutatasPatrolNaplo = new SettingsKimutatasPatrolNaplo(element.SelectSingleNode("KIMUTATAS_PATROL_NAPLO") as XmlExtendedElement);
			SettingsKimutatasRFIDReader4Naplo = new SettingsKimutatasRFIDReader4Naplo(element.SelectSingleNode("KIMUTATAS_RFID_READER4_NAPLO") as XmlExtendedElement);
			SettingsKimutatasRFIDReader4MifareNaplo = new SettingsKimutatasRFIDReader4MifareNaplo(element.SelectSingleNode("KIMUTATAS_RFID_READER4MIFARE_NAPLO") as XmlExtendedElement);
			SettingsKimutatasWeatherStationNaplo = new SettingsKimutatasWeatherStationNaplo(element.SelectSingleNode("KIMUTATAS_WEATHER_STATION_NAPLO") as XmlExtendedElement);
			SettingsKimutatasWeatherStationMeres = new SettingsKimutatasWeatherStationMeres(element.SelectSingleNode("KIMUTATAS_WEATHER_STATION_MERES") as XmlExtendedElement);
			SettingsKimutatasTalsaTixWeatherStationNaplo = new SettingsKimutatasTalsaTixWeatherStationNaplo(element.SelectSingleNode("KIMUTATAS_TALSATIX_WEATHER_STATION_NAPLO") as XmlExtendedElement);
			SettingsKimutatasTalsaTixWeatherStationMeres = new SettingsKimutatasTalsaTixWeatherStationMeres(element.SelectSingleNode("KIMUTATAS_TALSATIX_WEATHER_STATION_MERES") as XmlExtendedElement);
			SettingsKimutatasMeteorologiaSzarmaztatottAdatOrai = new SettingsKimutatasMeteorologiaSzarmaztatottAdatOrai(element.SelectSingleNode("KIMUTATAS_METEOROLOGIA_SZARMAZTATOTT_ADAT_ORAI") as XmlExtendedElement);
			SettingsKimutatasMeteorologiaSzarmaztatottAdatNapi = new SettingsKimutatasMeteorologiaSzarmaztatottAdatNapi(element.SelectSingleNode("KIMUTATAS_METEOROLOGIA_SZARMAZTATOTT_ADAT_NAPI") as XmlExtendedElement);
			SettingsKimutatasMeteorologiaSzarmaztatottAdatHavi = new SettingsKimutatasMeteorologiaSzarmaztatottAdatHavi(element.SelectSingleNode("KIMUTATAS_METEOROLOGIA_SZARMAZTATOTT_ADAT_HAVI") as XmlExtendedElement);
			SettingsKimutatasMeteorologiaSzarmaztatottAdat10Perc = new SettingsKimutatasMeteorologiaSzarmaztatottAdat10Perc(element.SelectSingleNode("KIMUTATAS_METEOROLOGIA_SZARMAZTATOTT_ADAT_10_PERC") as XmlExtendedElement);
			// This assignment replaces the object without a change notification, as its
			// auto-property raises none.
			SettingsKimutatasMunkaidoTerminalNaplo = new SettingsKimutatasMunkaidoTerminalNaplo(element.SelectSingleNode("KIMUTATAS_MUNKAIDO_TERMINAL_NAPLO") as XmlExtendedElement);
			SettingsKimutatasTalsaTixWeatherStationBazisNaplo = new SettingsKimutatasTalsaTixWeatherStationBazisNaplo(element.SelectSingleNode("KIMUTATAS_TALSATIX_WEATHER_STATION_BAZIS_NAPLO") as XmlExtendedElement);
			SettingsKimutatasTalsaTixWeatherStationBazisMeres = new SettingsKimutatasTalsaTixWeatherStationBazisMeres(element.SelectSingleNode("KIMUTATAS_TALSATIX_WEATHER_STATION_BAZIS_MERES") as XmlExtendedElement);
		}

        /// <summary>
        /// Adds one new WINDOW_ESZKOZ_KIMUTATAS element under parent and writes NAME as an
        /// attribute, then hands that element to the window and each child so their nodes nest
        /// inside it, mirroring what LoadFromXml selects.
        /// </summary>
        public void SaveToXml(XmlExtendedElement parent)
        {
            XmlExtendedElement ele = (XmlExtendedElement)parent.AddNodeWithPath(string.Format("{0}[new()]", XML_NODE_NAME));

            ele.AddNodeWithPath("@NAME", Name);
            // Requires the window and every child to be non-null, which holds after construction
            // and after LoadFromXml; a null assigned through a setter makes the matching call here
            // throw NullReferenceException.
            SettingsWindow.SaveToXml(ele);
			SettingsKimutatasKullancs3Naplo.SaveToXml(ele);
			SettingsKimutatasKullancs3NaploMeres.SaveToXml(ele);
			SettingsKimutatasRTKSentinelRemoteCanNaplo.SaveToXml(ele);
			SettingsKimutatasRFIDTerminalNaplo.SaveToXml(ele);
			SettingsKimutatasPatrolNaplo.SaveToXml(ele);
			SettingsKimutatasRFIDReader4Naplo.SaveToXml(ele);
			SettingsKimutatasRFIDReader4MifareNaplo.SaveToXml(ele);
			SettingsKimutatasWeatherStationNaplo.SaveToXml(ele);
			SettingsKimutatasWeatherStationMeres.SaveToXml(ele);
			SettingsKimutatasTalsaTixWeatherStationNaplo.SaveToXml(ele);
			SettingsKimutatasTalsaTixWeatherStationMeres.SaveToXml(ele);
			SettingsKimutatasMeteorologiaSzarmaztatottAdatOrai.SaveToXml(ele);
			SettingsKimutatasMeteorologiaSzarmaztatottAdatNapi.SaveToXml(ele);
			SettingsKimutatasMeteorologiaSzarmaztatottAdatHavi.SaveToXml(ele);
			SettingsKimutatasMeteorologiaSzarmaztatottAdat10Perc.SaveToXml(ele);
			// Written before the two Bazis nodes, matching the order used in LoadFromXml.
			SettingsKimutatasMunkaidoTerminalNaplo.SaveToXml(ele);
			SettingsKimutatasTalsaTixWeatherStationBazisNaplo.SaveToXml(ele);
			SettingsKimutatasTalsaTixWeatherStationBazisMeres.SaveToXml(ele);
		}
	}
}
