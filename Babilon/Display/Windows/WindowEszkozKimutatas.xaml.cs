/*
 * Builds a per-device report window: a tree on one side lists the reports available for one
 * device, and each tree entry is linked to a hidden tab that holds the report control. The
 * constructor stores the device, the user's saved settings and which report to open first, and the
 * Loaded handler does the real work. It adds tree entries and tabs in pairs, first the developer
 * group, the connection and notification views, then views chosen by device type id, then views
 * chosen by capability checks. Finally it selects the requested entry. Selecting a tree item
 * selects its tab, clicking a group header keeps the highlight in step with the shown tab, and
 * Closing unhooks handlers and disposes tab contents. A few public forwarders let other code drive
 * the route, power, movement and switched-on views once Loaded has created them.
 */
using System;
using System.ComponentModel;
using System.Windows.Controls;
using Babilon.Display.Controls;
using Babilon.Display.Kimutatas;
using Elvelor.Display.Kimutatas;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.WPF.Controls;
using System.Threading;
using System.Windows;
using TalsaTix.Devices;
using TalsaTix.Devices.AtfolyasMero;
using TalsaTix.Devices.Patrol;
using TalsaTix.Devices.RFIDReader;
using TalsaTix.Devices.WeatherStation;
using TalsaTix.Devices.GsmAtjelzo;
using TalsaTix.Devices.ZonaVezerlo;
using TalsaTix.Devices.MunkaidoTerminal;
using TalsaTix.Devices.TalsaTixWeatherStationCommon;
using TalsaTix.Devices.TalsaTixWeatherStationBazis;
using TalsaTix.Devices.MultiRFIDReader;
using TalsaTix.Devices.Kullancs3;
using TalsaTix.Devices.TalsaTixWeatherStation;
using TalsaTix.Devices.Infopult;
using TalsaTix.Devices.RTKSentinelRemoteCan;
using TalsaTix.Devices.RFIDTerminal;
using TalsaTix.Devices.RFIDReader4;
using TalsaTix.Devices.RFIDReader4Pin;
using TalsaTix.Devices.Kullancs3NS;
using TalsaTix.Devices.TalsaTixBSSD;
using Elvelor.Display.Kimutatas;

namespace Babilon.Display.Windows
{
	/// <summary>
	/// Interaction logic for WindowEszkozKimutatas.xaml
	/// </summary>
	public partial class WindowEszkozKimutatas : MyMemoryWindow
	{
		#region Változók

		/// <summary>
		/// Captures the synchronization context current when the window is built, after
		/// InitializeComponent, and is exposed to derived classes.
		/// </summary>
		protected SynchronizationContext _context;
		/// <summary>
		/// The device every report control is built for. Loaded builds nothing when it is null,
		/// which leaves the tree empty.
		/// </summary>
		private DeviceInformation _deviceInformation;
		/// <summary>
		/// Which report Loaded selects once the tree is built. The public constructor defaults it
		/// to the connection view.
		/// </summary>
		private EszkozKimutatasTipus _kt;
		/// <summary>
		/// The user's settings object, read once in the constructor. The window layout and every
		/// view that calls LoadSettings take their part from this single instance.
		/// </summary>
		private SettingsWindowEszkozKimutatas _settings;

		#endregion

		#region Konstruktorok

		/// <summary>
		/// Chains to the private constructor first, so the XAML parts and the three lifetime
		/// handlers exist before the device, the settings and the start view are stored. Nothing is
		/// shown until Loaded runs.
		/// </summary>
		public WindowEszkozKimutatas(DeviceInformation di, EszkozKimutatasTipus kt = EszkozKimutatasTipus.Csatlakozas)
			: this()
		{
			_deviceInformation = di;
			_settings = DBFelhasznaloBeallitasok.SettingsWindowEszkozKimutatas;
			// Hands only the window-level part of the stored settings to LoadSettings. The
			// per-view parts are passed later, as each view is created.
			LoadSettings(_settings.SettingsWindow);
			_kt = kt;

			Title = "Eszköz kimutatás";
		}

		/// <summary>
		/// Private, so an instance can only be made through the public constructor and always gets
		/// a device and settings assigned right after this runs.
		/// </summary>
		private WindowEszkozKimutatas()
		{
			InitializeComponent();
			_context = SynchronizationContext.Current;

			// Each of these handlers detaches itself when it runs, so each fires at most once per
			// window.
			Loaded += WindowEszkozKimutatas_Loaded;
			Closing += WindowEszkozKimutatas_Closing;
			Closed += WindowEszkozKimutatas_Closed;
		}

		#endregion

		#region Metódusok

		/// <summary>
		/// Read-only access to the same settings instance the views load from. Several creators
		/// read through this property and others read the field; both give the same object.
		/// </summary>
		public SettingsWindowEszkozKimutatas Settings
		{
			get { return _settings; }
		}

		/// <summary>
		/// These items are kept in fields only so the start-view switch at the end of Loaded can
		/// select them. Each one stays null unless its creator ran for this device.
		/// </summary>
		private TreeViewItem _tvCsatlakozas;
		private TreeViewItem _tvTerkep;
		private TreeViewItem _tvNaplo;
		private TreeViewItem _tvGPSSebesseg;
		private TreeViewItem _tvAkku;
		private TreeViewItem _tvElektromosAkku;
		private TreeViewItem _tvTap;
		private TreeViewItem _tvGSMTerero;
		private TreeViewItem _tvHomerseklet;
		private TreeViewItem _tvSzintjel;
		private TreeViewItem _tvMozgas;
		private TreeViewItem _tvMerreJart;
		private TreeViewItem _tvBekapcsolva;
		private TreeViewItem _tvMeres;
		private TreeViewItem _tvMeteorologiaOrai;

		/// <summary>
		/// Runs the whole build on first load. The order is the developer group, the connection
		/// view, the developer-only views, the notification view, the type-specific views, then the
		/// capability views, and finally the start selection. Tree entries and tabs are appended in
		/// call order, so this order is also the order the user sees.
		/// </summary>
		private void WindowEszkozKimutatas_Loaded(object sender, RoutedEventArgs e)
		{
			try
			{
				// Detached first, so the tree is not built a second time if WPF raises Loaded
				// again, for example after the window is re-parented.
				Loaded -= WindowEszkozKimutatas_Loaded;

				if (_deviceInformation != null)
				{
					TreeViewItem tviFejlesztoi = null;

					// The developer group exists only when the current user has the developer
					// program function. Otherwise tviFejlesztoi stays null, and every
					// developer-only view below is skipped by a null check.
					if (DataSources.Instance.CheckControl(DataSources.Instance.ProgramFunkcio.FejlesztoId))
						tviFejlesztoi = _createMainTreeViewItem("Fejlesztői");

					// Every device type except these two weather station ids gets a connection
					// view. For those two, _tvCsatlakozas stays null, and the Csatlakozas start
					// case falls back to the log view.
					if (_deviceInformation.DBDevice.EszkozTipus.Id != EszkozTipusAzonosito.SimpleWeatherControlStation_Id
						&& _deviceInformation.DBDevice.EszkozTipus.Id != EszkozTipusAzonosito.TalsaTix_WeatherStation2)
						_tvCsatlakozas = _createCsatlakozasKimutatas();

					if (tviFejlesztoi != null)
					{
						_createParancsokKimutatas(tviFejlesztoi);
						_createBeallitasValtozasKimutatas(tviFejlesztoi);

						int eszkozTipusId = _deviceInformation.DBDevice.EszkozTipus.Id;
						// Chooses between the two log-file controls. For example, type id 50 is at
						// least 46 and outside 88..93, so it gets UCKimutatasNaploFile3. Type id
						// 90 falls in 88..93 and gets UCKimutatasNaploFile. Type id 10 is below 46
						// and gets UCKimutatasNaploFile. GsmAtjelzo_Id enters the outer branch
						// whatever its value and then takes the same 88..93 test.
						if (eszkozTipusId >= 46 || eszkozTipusId == EszkozTipusAzonosito.GsmAtjelzo_Id)
						{
							if (eszkozTipusId >= 88 && eszkozTipusId <= 93)
								_createNaploFileKimutatas(tviFejlesztoi);
							else
								_createNaploFileKimutatas3(tviFejlesztoi);
						}
						else
							_createNaploFileKimutatas(tviFejlesztoi);
					}

					// Added for every device, before any type-specific view, so it always sits
					// above them in the tree.
					_createErtesitesKimutatas();

					// Adds the views specific to the device type and, in most cases, records the
					// main log view in _tvNaplo. Types with no case here, and RadioTimer_Id whose
					// case is empty, leave _tvNaplo null, so a Naplo start request for them shows
					// an error and closes the window.
					switch (_deviceInformation.DBDevice.EszkozTipus.Id)
					{
						#region EszkozTipusAzonosito

						// Patrol and the Kullancs devices get their file-based and developer logs
						// only inside the developer group. Their simplified route view and main
						// log are added for every user.
						case EszkozTipusAzonosito.Patrol_Id:
							if (tviFejlesztoi != null)
							{
								_createPatrolNaploFileKimutatas(tviFejlesztoi);
								_createPatrolFejlesztoNaploKimutatas(tviFejlesztoi);
							}
							_createMenetlevelKimutatas();
							_createBejartUtvonalKimutatas();
							_tvNaplo = _createPatrolNaploKimutatas();
							break;
						// The SMS gateway type gets three separate SMS lists plus a combined one,
						// and the combined list serves as its log.
						case EszkozTipusAzonosito.GSM_Atjelzo_Atado_Id:
							_createKuldottSMSFelhasznalonakKimutatas();
							_createKuldottSMSEszkoznekKimutatas();
							_createFogadottSMSKimutatas();
							_tvNaplo = _createKuldottFogadottSMSKimutatas();
							break;
						// These older device types share one log view that ParserDisplay picks
						// from the type id; see _createRegiEszkozNaploKimutatas.
						case EszkozTipusAzonosito.RadioTrax_Id:
						case EszkozTipusAzonosito.RMKDisplay_Id:
							_createMenetlevelKimutatas();
							_tvNaplo = _createRegiEszkozNaploKimutatas();
							break;
						case EszkozTipusAzonosito.RMKReader_Id:
							_createMenetlevelKimutatas();
							_tvNaplo = _createRegiEszkozNaploKimutatas();
							break;
						case EszkozTipusAzonosito.Kullancs3NS_Id:
							if (tviFejlesztoi != null)
							{
								_createKullancs3NSNaploFileKimutatas(tviFejlesztoi);
								_createKullancs3NSFejlesztoNaploKimutatas(tviFejlesztoi);
							}
							_createMenetlevelKimutatas();
							_tvNaplo = _createKullancs3NSNaploKimutatas();
							break;
						case EszkozTipusAzonosito.Kullancs3_Id:
							if (tviFejlesztoi != null)
							{
								_createKullancs3NaploFileKimutatas(tviFejlesztoi);
								_createKullancs3FejlesztoNaploKimutatas(tviFejlesztoi);
								_createKullancs3NaploMeresKimutatas(tviFejlesztoi);
							}
							_createMenetlevelKimutatas();
							_tvNaplo = _createKullancs3NaploKimutatas();
							break;
						case EszkozTipusAzonosito.ZonaVezerlo_Id:
							_tvNaplo = _createZonaVezerloNaploKimutatas();
							break;
						// Here the log is created before the refuelling view, so it appears above
						// it in the tree.
						case EszkozTipusAzonosito.AtfolyasMero_Id:
							_tvNaplo = _createAtfolyasMeroNaploKimutatas();
							_createAtfolyasMeroTankolasKimutatas();
							break;
						case EszkozTipusAzonosito.RFIDReader_Id:
							if (tviFejlesztoi != null)
							{
								_createRFIDReaderNaploFileKimutatas(tviFejlesztoi);
								_createRFIDReaderFejlesztoNaploKimutatas(tviFejlesztoi);
							}
							_tvNaplo = _createRFIDReaderNaploKimutatas();
							break;
						case EszkozTipusAzonosito.MultiRFIDReader_Id:
							if (tviFejlesztoi != null)
							{
								_createMultiRFIDReaderNaploFileKimutatas(tviFejlesztoi);
								_createMultiRFIDReaderFejlesztoNaploKimutatas(tviFejlesztoi);
							}
							_tvNaplo = _createMultiRFIDReaderNaploKimutatas();
							break;
						case EszkozTipusAzonosito.RadioTimer_Id:
							break;
						case EszkozTipusAzonosito.Infopult_Id:
							if (tviFejlesztoi != null)
							{
								_createInfopultNaploFileKimutatas(tviFejlesztoi);
								_createInfopultFejlesztoNaploKimutatas(tviFejlesztoi);
							}
							_tvNaplo = _createInfopultNaploKimutatas();
							break;
						case EszkozTipusAzonosito.RTKSentinelRemoteCan_Id:
							if (tviFejlesztoi != null)
							{
								_createRTKSentinelRemoteCanNaploFileKimutatas(tviFejlesztoi);
								_createRTKSentinelRemoteCanFejlesztoNaploKimutatas(tviFejlesztoi);
							}
							_tvNaplo = _createRTKSentinelRemoteCanNaploKimutatas();
							break;
						case EszkozTipusAzonosito.RFIDReaderWithTerminal_Id:
							if (tviFejlesztoi != null)
							{
								_createRFIDTerminalNaploFileKimutatas(tviFejlesztoi);
								_createRFIDTerminalFejlesztoNaploKimutatas(tviFejlesztoi);
							}
							_tvNaplo = _createRFIDTerminalNaploKimutatas();
							break;
						// All six RFIDReader4 ids share the same three views.
						case EszkozTipusAzonosito.RFIDReader4_Id:
						case EszkozTipusAzonosito.RFIDReader4_Id_2:
						case EszkozTipusAzonosito.RFIDReader4_Id_3:
						case EszkozTipusAzonosito.RFIDReader4_Id_4:
						case EszkozTipusAzonosito.RFIDReader4_Id_5:
						case EszkozTipusAzonosito.RFIDReader4_Id_6:
							if (tviFejlesztoi != null)
							{
								_createRFIDReader4NaploFileKimutatas(tviFejlesztoi);
								_createRFIDReader4FejlesztoNaploKimutatas(tviFejlesztoi);
							}
							_tvNaplo = _createRFIDReader4NaploKimutatas();
							break;
						// Weather station types also record a measurement view in _tvMeres for the
						// Meres start case.
						case EszkozTipusAzonosito.WeatherStation_Id:
							if (tviFejlesztoi != null)
							{
								_createWeatherStationNaploFileKimutatas(tviFejlesztoi);
								_createWeatherStationFejlesztoNaploKimutatas(tviFejlesztoi);
							}
							_tvNaplo = _createWeatherStationNaploKimutatas();
							_tvMeres = _createWeatherStationMeresKimutatas();
							break;
						case EszkozTipusAzonosito.TalsaTix_WeatherStation:
							_tvNaplo = _createTalsaTixWeatherStationNaploKimutatas();
							_tvMeres = _createTalsaTixWeatherStationMeresKimutatas();
							break;
						case EszkozTipusAzonosito.MunkaidoTerminal_Id:
							if (tviFejlesztoi != null)
							{
								_createMunkaidoTerminalNaploFileKimutatas(tviFejlesztoi);
								_createMunkaidoTerminalFejlesztoNaploKimutatas(tviFejlesztoi);
							}
							_tvNaplo = _createMunkaidoTerminalNaploKimutatas();
							break;
						// These three weather types share one log builder, and the type argument
						// picks the record type the log view shows. The common type uses the Bazis
						// record, and the simple and second-generation stations use
						// DBNaploRekordNode.
						case EszkozTipusAzonosito.TalsaTix_WeatherStation_Common:
							_tvNaplo = _createTalsaTixWeatherStationCommonNaploKimutatas<TalsaTixWeatherStationBazisDBNaploRekord>();
							_tvMeres = _createTalsaTixWeatherStationCommonMeresKimutatas();
							break;
						case EszkozTipusAzonosito.SimpleWeatherControlStation_Id:
							_tvNaplo = _createTalsaTixWeatherStationCommonNaploKimutatas<DBNaploRekordNode>();
							_tvMeres = _createTalsaTixWeatherStationCommonMeresKimutatas();
							break;
						case EszkozTipusAzonosito.TalsaTix_WeatherStation2:
							_tvNaplo = _createTalsaTixWeatherStationCommonNaploKimutatas<DBNaploRekordNode>();
							_tvMeres = _createTalsaTixWeatherStationCommonMeresKimutatas();
							break;
						// This type gets only the generic log, using the common DBNaploRekord
						// record type, and no measurement view, so _tvMeres stays null for it.
						case EszkozTipusAzonosito.FireControlStationCommon_Id:
							_tvNaplo = _createTalsaTixWeatherStationCommonNaploKimutatas<TalsaTix.Devices.TalsaTixWeatherStationCommon.DBNaploRekord>();
							break;
						case EszkozTipusAzonosito.GsmAtjelzo_Id:
							_tvNaplo = _createGsmAtjelzoNaploKimutatas();
							break;
						case EszkozTipusAzonosito.RFIDReader4Pin_Id:
						case EszkozTipusAzonosito.RFIDReader4Pin_Id_2:
						case EszkozTipusAzonosito.RFIDReader4Pin_Id_3:
						case EszkozTipusAzonosito.RFIDReader4Pin_Id_4:
						case EszkozTipusAzonosito.RFIDReader4Pin_Id_5:
						case EszkozTipusAzonosito.RFIDReader4Pin_Id_6:
							if (tviFejlesztoi != null)
							{
								_createRFIDReader4PinNaploFileKimutatas(tviFejlesztoi);
								_createRFIDReader4PinFejlesztoNaploKimutatas(tviFejlesztoi);
							}
							_tvNaplo = _createRFIDReader4PinNaploKimutatas();
							break;
						case EszkozTipusAzonosito.KombinaltMeteorologiaSimpleWeatherStation_Id:
							// The combined weather station gets only the hourly derived view,
							// created here. The meteorology block below deliberately skips it, so
							// it does not get a second hourly view.
							_tvMeteorologiaOrai = _createMeteorologiaOraiKimutatas();
							break;
						case EszkozTipusAzonosito.BouletteStatistikaSzellemutca_Id:
							_tvNaplo = _createTalsaTixBSSDNaploKimutatas();
							break;
							
						#endregion
					}

					#region IGG

					// The capability checks are independent of the switch above, so one device can
					// collect several of these views. Some checks need only the type id, while
					// others are given the whole DeviceInformation.
					if (DeviceInformation.IsIBekapcsolva(_deviceInformation.DBDevice.EszkozTipus.Id))
					{
						_tvBekapcsolva = _createBekapcsolvaKimutatas();
					}

					if (DeviceInformation.IsITap(_deviceInformation.DBDevice.EszkozTipus.Id))
					{
						_tvTap = _createTapKimutatas();
					}

					if (DeviceInformation.IsIAkku(_deviceInformation.DBDevice.EszkozTipus.Id))
					{
						_tvAkku = _createAkkuKimutatas();
					}

					if (DeviceInformation.IsIElektromosAkku(_deviceInformation.DBDevice.EszkozTipus.Id))
					{
						_tvElektromosAkku = _createElektromosAkkuKimutatas();
					}

					if (DeviceInformation.IsIGSM(_deviceInformation.DBDevice.EszkozTipus.Id))
					{
						_tvGSMTerero = _createGSMTereroKimutatas();
					}

					// A GPS-capable device gets three views: speed, current position and route
					// history. The route view also fills the field the MerreJart forwarders use.
					if (DeviceInformation.IsIGPS(_deviceInformation.DBDevice.EszkozTipus.Id))
					{
						_tvGPSSebesseg = _createGPSSebessegKimutatas();
						_tvTerkep = _createTerkepKimutatas();
						_tvMerreJart = _createMerreJartKimutatas();
					}

					if (DeviceInformation.IsIMozgas(_deviceInformation.DBDevice.EszkozTipus.Id))
					{
						_tvMozgas = _createMozgasKimutatas();
					}

					// These checks take the full device record rather than the type id, so the
					// result can differ between two devices of the same type.
					if (DeviceInformation.IsIHomerseklet(_deviceInformation))
					{
						_tvHomerseklet = _createHomersekletKimutatas();
					}

					if (DeviceInformation.IsISzintjel1(_deviceInformation))
					{
						_tvSzintjel = _createSzintjel1Kimutatas();
					}

					if (DeviceInformation.IsIKartyaErkezett(_deviceInformation))
					{
						_createKartyaKimutatas();
					}

					if (DeviceInformation.IsIIsmeretlenKartyaErkezett(_deviceInformation))
					{
						_createIsmeretlenKartyaKimutatas();
					}

					// Route checkpoints come as a pair: known checkpoints hit, and unknown ones.
					if (DeviceInformation.IsIUtvonalCsomopont(_deviceInformation))
					{
						_createUtvonalCsomopontKimutatas();
						_createIsmeretlenUtvonalCsomopontKimutatas();
					}

					if (DeviceInformation.IsIMeteorologia(_deviceInformation.DBDevice.EszkozTipus.Id))
					{
						// Reads as (Id == KombinaltMeteorologiaSimpleWeatherStation_Id) == false,
						// because == groups left to right. Every meteorology device except the
						// combined station gets the four derived views, and only the hourly one is
						// kept for the MeteorologiOrai start case.
						if (_deviceInformation.DBDevice.EszkozTipus.Id == EszkozTipusAzonosito.KombinaltMeteorologiaSimpleWeatherStation_Id == false)
						{
							_createMeteorologia10PercKimutatas();
							_tvMeteorologiaOrai = _createMeteorologiaOraiKimutatas();
							_createMeteorologiaNapiKimutatas();
							_createMeteorologiaHaviKimutatas();
						}
					}

					if (DeviceInformation.IsIBelepteto(_deviceInformation.DBDevice.EszkozTipus.Id))
					{
						_createTranzakcioEsemenyKimutatas();
					}

					#endregion

					// Expanded only after all its children are added, so the developer views are
					// visible at once.
					if (tviFejlesztoi != null)
						tviFejlesztoi.IsExpanded = true;

					// Selecting a tree item raises its Selected event, and item_Selected then
					// selects the linked hidden tab. Except for Csatlakozas and Naplo, each case
					// expects the matching view to have been created above. Any exception raised
					// here is handled by the catch at the end, which closes the window.
					switch (_kt)
					{
						#region EszkozKimutatasTipus

						// Falls back from the connection view to the log view. If neither exists,
						// nothing is selected.
						case EszkozKimutatasTipus.Csatlakozas:
							if (_tvCsatlakozas != null)
								_tvCsatlakozas.IsSelected = true;
							else if (_tvNaplo != null)
								_tvNaplo.IsSelected = true;
							break;
						case EszkozKimutatasTipus.Terkep:
							_tvTerkep.IsSelected = true;
							break;
						case EszkozKimutatasTipus.Naplo:
							// Shows a message and closes instead of opening a window with no log.
							// The return ends Loaded at once.
							if (_tvNaplo == null)
							{
								Program.ShowErrorMessageBox("Az eszköznek nincs naplója!");
								Close();
								return;
							}
							_tvNaplo.IsSelected = true;
							break;
						case EszkozKimutatasTipus.GPSSebesseg:
							_tvGPSSebesseg.IsSelected = true;
							break;
						case EszkozKimutatasTipus.Akku:
							_tvAkku.IsSelected = true;
							break;
						case EszkozKimutatasTipus.Tap:
							_tvTap.IsSelected = true;
							break;
						case EszkozKimutatasTipus.GSMTerero:
							_tvGSMTerero.IsSelected = true;
							break;
						case EszkozKimutatasTipus.Homerseklet:
							_tvHomerseklet.IsSelected = true;
							break;
						case EszkozKimutatasTipus.Szintjel1:
							_tvSzintjel.IsSelected = true;
							break;
						case EszkozKimutatasTipus.MerreJart:
							_tvMerreJart.IsSelected = true;
							break;
						case EszkozKimutatasTipus.Mozgas:
							_tvMozgas.IsSelected = true;
							break;
						case EszkozKimutatasTipus.Bekapcsolva:
							_tvBekapcsolva.IsSelected = true;
							break;
						case EszkozKimutatasTipus.Meres:
							_tvMeres.IsSelected = true;
							break;
						case EszkozKimutatasTipus.MeteorologiOrai:
							_tvMeteorologiaOrai.IsSelected = true;
							break;
						case EszkozKimutatasTipus.ElektromosAkku:
							_tvElektromosAkku.IsSelected = true;
							break;

						#endregion
					}
				}
			}
			catch (Exception ex)
			{
				// Any failure during the build is logged and reported, and the window is closed
				// rather than left partly built.
				Program.LogExceptionAndMessageBox(ex, "WindowEszkozKimutatas_Loaded", "Hiba a kimutatások ablak megnyitásakor!");
				Close();
			}
		}

		/// <summary>
		/// Gives focus back to the owner, detaches tree handlers and disposes the contents of every
		/// tab.
		/// </summary>
		private void WindowEszkozKimutatas_Closing(object sender, CancelEventArgs e)
		{
			try
			{
				// Returns focus to the window that opened this one, when there is one.
				if (Owner != null)
					Owner.Focus();

				// Detached at once so this cleanup runs only once.
				Closing -= WindowEszkozKimutatas_Closing;

				//Eltávolítjuk az itemekhez rendelt eseménykezelőket.
				foreach (TreeViewItem item in tv.Items)
				{
					// Walks only the top-level items. Group headers carry only the preview handler
					// and report entries only Selected. Removing a handler that was never attached
					// does nothing in .NET, so both removals are safe for either kind of item.
					item.PreviewMouseLeftButtonDown -= item_PreviewMouseLeftButtonDown;
					item.Selected -= item_Selected;
				}

				//Eltávolítjuk a szükségtelen adatokat a memóriából, mert nem szabadítja fel magától a C# a memóriát
				foreach (TabItem tabItem in tc.Items)
				{
					// The three known control types are tested before the general IDisposable
					// case. Because of else-if, each tab's content is disposed at most once, and
					// content that is not disposable is left alone.
					if (tabItem.Content is UCGridViewKimutatas)
					{
						(tabItem.Content as UCGridViewKimutatas).Dispose();
					}
					else if (tabItem.Content is UCGridViewKimutatas2)
					{
						(tabItem.Content as UCGridViewKimutatas2).Dispose();
					}
					else if (tabItem.Content is UCKimutatasEszkozNaplo)
					{
						(tabItem.Content as UCKimutatasEszkozNaplo).Dispose();
					}
					else if (tabItem.Content is IDisposable)
					{
						(tabItem.Content as IDisposable).Dispose();
					}
				}
			}
			catch (Exception ex)
			{
				// Failures are only logged: no message box appears, and closing goes ahead because
				// e.Cancel is never set.
				Program.LogException(ex, "WindowEszkozKimutatas_Closing", "Hiba a kimutatások ablak bezárásakor!");
			}
		}

		private void WindowEszkozKimutatas_Closed(object sender, EventArgs e)
		{
			// Detaches the last of the three lifetime handlers.
			Closed -= WindowEszkozKimutatas_Closed;
		}

		//Merre járt UserControl miatt
		public void MerreJartMa()
		{
			// Forwards to the route control kept in a field by _createMerreJartKimutatas. That
			// field is set only after Loaded has run for a GPS-capable device, and otherwise it is
			// null.
			UCKimutatasMerreJart.MerreJartMa();
		}
		//Merre járt UserControl miatt
		public void MerreJartTegnap()
		{
			// Same precondition as MerreJartMa: the route control must exist.
			UCKimutatasMerreJart.MerreJartTegnap();
		}
		//Merre járt UserControl miatt
		public void MerreJartAHeten()
		{
			// Same precondition: the route control exists only for GPS-capable devices.
			UCKimutatasMerreJart.MerreJartAHeten();
		}
		//Merre járt UserControl miatt
		public void MerreJartMultHeten()
		{
			// Same precondition as the other MerreJart forwarders.
			UCKimutatasMerreJart.MerreJartMultHeten();
		}
		//Tap UserControl miatt
		public void TapMa()
		{
			// The power control behind these four forwarders is created only when IsITap holds for
			// the device type.
			UCKimutatasTap.TapMa();
		}
		//Tap UserControl miatt
		public void TapTegnap()
		{
			// Same precondition: the power control must have been created in Loaded.
			UCKimutatasTap.TapTegnap();
		}
		//Tap UserControl miatt
		public void TapAHeten()
		{
			// Same precondition as TapMa.
			UCKimutatasTap.TapAHeten();
		}
		//Tap UserControl miatt
		public void TapMultHeten()
		{
			// Same precondition as TapMa.
			UCKimutatasTap.TapMultHeten();
		}
		//Mozgás UserControl miatt
		public void MozgasMa()
		{
			// The movement control behind these four forwarders exists only when IsIMozgas holds
			// for the device type.
			UCKimutatasMozgas.MozgasMa();
		}
		//Mozgás UserControl miatt
		public void MozgasTegnap()
		{
			// Same precondition as MozgasMa.
			UCKimutatasMozgas.MozgasTegnap();
		}
		//Mozgás UserControl miatt
		public void MozgasAHeten()
		{
			// Same precondition as MozgasMa.
			UCKimutatasMozgas.MozgasAHeten();
		}
		//Mozgás UserControl miatt
		public void MozgasMultHeten()
		{
			// Same precondition as MozgasMa.
			UCKimutatasMozgas.MozgasMultHeten();
		}
		//Bekapcsolva UserControl miatt
		public void BekapcsolvaMa()
		{
			// The switched-on control behind these four forwarders exists only when IsIBekapcsolva
			// holds for the device type.
			UCKimutatasBekapcsolva.BekapcsolvaMa();
		}
		//Bekapcsolva UserControl miatt
		public void BekapcsolvaTegnap()
		{
			// Same precondition as BekapcsolvaMa.
			UCKimutatasBekapcsolva.BekapcsolvaTegnap();
		}
		//Bekapcsolva UserControl miatt
		public void BekapcsolvaAHeten()
		{
			// Same precondition as BekapcsolvaMa.
			UCKimutatasBekapcsolva.BekapcsolvaAHeten();
		}
		//Bekapcsolva UserControl miatt
		public void BekapcsolvaMultHeten()
		{
			// Same precondition as BekapcsolvaMa.
			UCKimutatasBekapcsolva.BekapcsolvaMultHeten();
		}

		//MeteorologiaOrai UserControl miatt
		public void MeteorologiaOrai()
		{

		}

		/// <summary>
		/// These four controls are the only views kept by reference, because the public forwarders
		/// above call into them. Each is assigned by its creator method during Loaded.
		/// </summary>
		private UCKimutatasMerreJart UCKimutatasMerreJart;
		private UCKimutatasTap UCKimutatasTap;
		private UCKimutatasMozgas UCKimutatasMozgas;
		private UCKimutatasBekapcsolva UCKimutatasBekapcsolva;

		/// <summary>
		/// Létrehozza a csatlakozás(ok) kimutatást.
		/// </summary>
		private TreeViewItem _createCsatlakozasKimutatas()
		{
			// Like every creator below, it builds the control for the device, wraps it in a hidden
			// tab, and adds a tree entry that points to that tab. With no parent the entry goes to
			// the top level of the tree.
			UCKimutatasCsatlakozas uc = new UCKimutatasCsatlakozas(_deviceInformation);
			TabItem ti = _createTabItem("Csatlakozások", uc);
			return _createTreeViewItem(ti);
		}

		/// <summary>
		/// Létrehozza a parancsok kimutatást.
		/// </summary>
		private TreeViewItem _createParancsokKimutatas(TreeViewItem parent)
		{
			// The parent is the developer group, so this entry is nested under it instead of
			// sitting at the top level.
			TabItem ti = _createTabItem("Parancsok", new UCKimutatasParancs(_deviceInformation));
			return _createTreeViewItem(ti, parent);
		}

		/// <summary>
		/// Létrehozza a beállítás változás kimutatást.
		/// </summary>
		private TreeViewItem _createBeallitasValtozasKimutatas(TreeViewItem parent)
		{
			// Nested under the developer group like the commands view.
			TabItem ti = _createTabItem("Beállítás változás", new UCKimutatasBeallitasValtozas(_deviceInformation));
			return _createTreeViewItem(ti, parent);
		}

		/// <summary>
		/// Létrehozza a naplófile kimutatást.
		/// </summary>
		private TreeViewItem _createNaploFileKimutatas(TreeViewItem parent)
		{
			// One of the two log-file variants. Loaded chooses it from the type id ranges.
			TabItem ti = _createTabItem("Napló file", new UCKimutatasNaploFile(_deviceInformation));
			return _createTreeViewItem(ti, parent);
		}

		/// <summary>
		/// Létrehozza a naplófile kimutatást.
		/// </summary>
		private TreeViewItem _createNaploFileKimutatas3(TreeViewItem parent)
		{
			// The other log-file variant, used for type ids 46 and above outside 88..93, and for
			// the GSM gateway type outside that range.
			TabItem ti = _createTabItem("Napló file", new UCKimutatasNaploFile3(_deviceInformation));
			return _createTreeViewItem(ti, parent);
		}

		/// <summary>
		/// Létrehozza a Patrol naplófile kimutatást.
		/// </summary>
		private TreeViewItem _createPatrolNaploFileKimutatas(TreeViewItem parent)
		{
			// Developer-only view, shown under the group passed in as parent.
			TabItem ti = _createTabItem("Napló (file alapján)", new UCKimutatasPatrolFile(_deviceInformation));
			return _createTreeViewItem(ti, parent);
		}

		/// <summary>
		/// Létrehozza a Patrol Fejlesztői Napló kimutatást.
		/// </summary>
		private TreeViewItem _createPatrolFejlesztoNaploKimutatas(TreeViewItem parent)
		{
			// Developer-only view, shown under the group passed in as parent.
			TabItem ti = _createTabItem("Fejlesztői Napló", new UCKimutatasPatrolFejlesztoNaplo(_deviceInformation));
			return _createTreeViewItem(ti, parent);
		}

		private TreeViewItem _createPatrolNaploKimutatas()
		{
			UCKimutatasPatrolNaplo uc = new UCKimutatasPatrolNaplo(_deviceInformation);
			// The control is given its saved settings before it is placed in a tab.
			uc.LoadSettings(Settings.SettingsKimutatasPatrolNaplo);

			TabItem ti = _createTabItem("Napló", uc);
			return _createTreeViewItem(ti);
		}

		/// <summary>
		/// Létrehozza a MultiRFIDReader naplófile kimutatást.
		/// </summary>
		private TreeViewItem _createMultiRFIDReaderNaploFileKimutatas(TreeViewItem parent)
		{
			// Developer-only views for MultiRFIDReader, nested under the parent group.
			TabItem ti = _createTabItem("Napló (file alapján)", new UCKimutatasMultiRFIDReaderFile(_deviceInformation));
			return _createTreeViewItem(ti, parent);
		}

		/// <summary>
		/// Létrehozza a MultiRFIDReader Fejlesztői Napló kimutatást.
		/// </summary>
		private TreeViewItem _createMultiRFIDReaderFejlesztoNaploKimutatas(TreeViewItem parent)
		{
			// Nested under the developer group like the file-based view above.
			TabItem ti = _createTabItem("Fejlesztői Napló", new UCKimutatasMultiRFIDReaderFejlesztoNaplo(_deviceInformation));
			return _createTreeViewItem(ti, parent);
		}

		private TreeViewItem _createMultiRFIDReaderNaploKimutatas()
		{
			// Main log for MultiRFIDReader. It takes no saved settings, unlike the RFIDReader4 and
			// RFIDTerminal logs.
			UCKimutatasMultiRFIDReaderNaplo uc = new UCKimutatasMultiRFIDReaderNaplo(_deviceInformation);
			TabItem ti = _createTabItem("Napló", uc);
			return _createTreeViewItem(ti);
		}

		/// <summary>
		/// Létrehozza a RFIDReader naplófile kimutatást.
		/// </summary>
		private TreeViewItem _createRFIDReaderNaploFileKimutatas(TreeViewItem parent)
		{
			// Developer-only views for the single RFID reader, nested under the parent group.
			TabItem ti = _createTabItem("Napló (file alapján)", new UCKimutatasRFIDReaderFile(_deviceInformation));
			return _createTreeViewItem(ti, parent);
		}

		/// <summary>
		/// Létrehozza a RFIDReader Fejlesztői Napló kimutatást.
		/// </summary>
		private TreeViewItem _createRFIDReaderFejlesztoNaploKimutatas(TreeViewItem parent)
		{
			// Nested under the developer group like the file-based view above.
			TabItem ti = _createTabItem("Fejlesztői Napló", new UCKimutatasRFIDReaderFejlesztoNaplo(_deviceInformation));
			return _createTreeViewItem(ti, parent);
		}

		private TreeViewItem _createRFIDReaderNaploKimutatas()
		{
			// Main log for the single RFID reader, placed at the top level.
			UCKimutatasRFIDReaderNaplo uc = new UCKimutatasRFIDReaderNaplo(_deviceInformation);
			TabItem ti = _createTabItem("Napló", uc);
			return _createTreeViewItem(ti);
		}

		private TreeViewItem _createAtfolyasMeroNaploKimutatas()
		{
			// Main log for the flow meter. Loaded creates it before the refuelling view.
			UCKimutatasAtfolyasMeroNaplo uc = new UCKimutatasAtfolyasMeroNaplo(_deviceInformation);
			TabItem ti = _createTabItem("Napló", uc);
			return _createTreeViewItem(ti);
		}

		#region Kullancs3NS

		/// <summary>
		/// Létrehozza a Kullancs3NS naplófile kimutatást.
		/// </summary>
		private TreeViewItem _createKullancs3NSNaploFileKimutatas(TreeViewItem parent)
		{
			// Developer-only views for Kullancs3NS, nested under the parent group.
			TabItem ti = _createTabItem("Napló (file alapján)", new UCKimutatasKullancs3NSFile(_deviceInformation));
			return _createTreeViewItem(ti, parent);
		}

		/// <summary>
		/// Létrehozza a Kullancs3NS Fejlesztői Napló kimutatást.
		/// </summary>
		private TreeViewItem _createKullancs3NSFejlesztoNaploKimutatas(TreeViewItem parent)
		{
			// Nested under the developer group like the file-based view above.
			TabItem ti = _createTabItem("Fejlesztői Napló", new UCKimutatasKullancs3NSFejlesztoNaplo(_deviceInformation));
			return _createTreeViewItem(ti, parent);
		}

		private TreeViewItem _createKullancs3NSNaploKimutatas()
		{
			// Main log for Kullancs3NS, added at the top level with no saved settings.
			TabItem ti = _createTabItem("Napló", new UCKimutatasKullancs3NSNaplo(_deviceInformation));
			return _createTreeViewItem(ti);
		}

		#endregion	

		#region Kullancs3

		/// <summary>
		/// Létrehozza a Kullancs3 naplófile kimutatást.
		/// </summary>
		private TreeViewItem _createKullancs3NaploFileKimutatas(TreeViewItem parent)
		{
			// Developer-only views for Kullancs3, nested under the parent group.
			TabItem ti = _createTabItem("Napló (file alapján)", new UCKimutatasKullancs3File(_deviceInformation));
			return _createTreeViewItem(ti, parent);
		}

		/// <summary>
		/// Létrehozza a Kullancs3 Fejlesztői Napló kimutatást.
		/// </summary>
		private TreeViewItem _createKullancs3FejlesztoNaploKimutatas(TreeViewItem parent)
		{
			// Nested under the developer group like the file-based view above.
			TabItem ti = _createTabItem("Fejlesztői Napló", new UCKimutatasKullancs3FejlesztoNaplo(_deviceInformation));
			return _createTreeViewItem(ti, parent);
		}

		private TreeViewItem _createKullancs3NaploKimutatas()
		{
			UCKimutatasKullancs3Naplo uc = new UCKimutatasKullancs3Naplo(_deviceInformation);
			// Reads the settings from the field instead of the Settings property. Both refer to
			// the same object.
			uc.LoadSettings(_settings.SettingsKimutatasKullancs3Naplo);

			TabItem ti = _createTabItem("Napló", uc);
			return _createTreeViewItem(ti);
		}

		private TreeViewItem _createKullancs3NaploMeresKimutatas(TreeViewItem parent)
		{
			// The only Kullancs3 developer view that loads saved settings, and it is nested under
			// the developer group.
			UCKimutatasKullancs3NaploMeres uc = new UCKimutatasKullancs3NaploMeres(_deviceInformation);
			uc.LoadSettings(_settings.SettingsKimutatasKullancs3NaploMeres);

			TabItem ti = _createTabItem("Napló mérés", uc);
			return _createTreeViewItem(ti, parent);
		}

		#endregion

		#region Infopult

		/// <summary>
		/// Létrehozza az Infopult naplófile kimutatást.
		/// </summary>
		private TreeViewItem _createInfopultNaploFileKimutatas(TreeViewItem parent)
		{
			// Developer-only views for Infopult, nested under the parent group.
			TabItem ti = _createTabItem("Napló (file alapján)", new UCKimutatasInfopultFile(_deviceInformation));
			return _createTreeViewItem(ti, parent);
		}

		/// <summary>
		/// Létrehozza a Infopult Fejlesztői Napló kimutatást.
		/// </summary>
		private TreeViewItem _createInfopultFejlesztoNaploKimutatas(TreeViewItem parent)
		{
			// Nested under the developer group like the file-based view above.
			TabItem ti = _createTabItem("Fejlesztői Napló", new UCKimutatasInfopultFejlesztoNaplo(_deviceInformation));
			return _createTreeViewItem(ti, parent);
		}

		private TreeViewItem _createInfopultNaploKimutatas()
		{
			// Main log for Infopult, added at the top level.
			TabItem ti = _createTabItem("Napló", new UCKimutatasInfopultNaplo(_deviceInformation));
			return _createTreeViewItem(ti);
		}

		#endregion

		#region RTKSentinelRemoteCan

		/// <summary>
		/// Létrehozza a RTKSentinelRemoteCan naplófile kimutatást.
		/// </summary>
		private TreeViewItem _createRTKSentinelRemoteCanNaploFileKimutatas(TreeViewItem parent)
		{
			// Developer-only views for RTKSentinelRemoteCan, nested under the parent group.
			TabItem ti = _createTabItem("Napló (file alapján)", new UCKimutatasRTKSentinelRemoteCanFile(_deviceInformation));
			return _createTreeViewItem(ti, parent);
		}

		/// <summary>
		/// Létrehozza a RTKSentinelRemoteCan Fejlesztői Napló kimutatást.
		/// </summary>
		private TreeViewItem _createRTKSentinelRemoteCanFejlesztoNaploKimutatas(TreeViewItem parent)
		{
			// Nested under the developer group like the file-based view above.
			TabItem ti = _createTabItem("Fejlesztői Napló", new UCKimutatasRTKSentinelRemoteCanFejlesztoNaplo(_deviceInformation));
			return _createTreeViewItem(ti, parent);
		}

		private TreeViewItem _createRTKSentinelRemoteCanNaploKimutatas()
		{
			// Main log for RTKSentinelRemoteCan, added at the top level.
			TabItem ti = _createTabItem("Napló", new UCKimutatasRTKSentinelRemoteCanNaplo(_deviceInformation));
			return _createTreeViewItem(ti);
		}

		#endregion

		#region RFIDTerminal

		/// <summary>
		/// Létrehozza a RFIDTerminal naplófile kimutatást.
		/// </summary>
		private TreeViewItem _createRFIDTerminalNaploFileKimutatas(TreeViewItem parent)
		{
			// Developer-only views for the RFID terminal, nested under the parent group.
			TabItem ti = _createTabItem("Napló (file alapján)", new UCKimutatasRFIDTerminalFile(_deviceInformation));
			return _createTreeViewItem(ti, parent);
		}

		/// <summary>
		/// Létrehozza a RFIDTerminal Fejlesztői Napló kimutatást.
		/// </summary>
		private TreeViewItem _createRFIDTerminalFejlesztoNaploKimutatas(TreeViewItem parent)
		{
			// Nested under the developer group like the file-based view above.
			TabItem ti = _createTabItem("Fejlesztői Napló", new UCKimutatasRFIDTerminalFejlesztoNaplo(_deviceInformation));
			return _createTreeViewItem(ti, parent);
		}

		private TreeViewItem _createRFIDTerminalNaploKimutatas()
		{
			UCKimutatasRFIDTerminalNaplo uc = new UCKimutatasRFIDTerminalNaplo(_deviceInformation);
			// The control is given its saved settings before it is placed in a tab.
			uc.LoadSettings(Settings.SettingsKimutatasRFIDTerminalNaplo);

			TabItem ti = _createTabItem("Napló", uc);
			return _createTreeViewItem(ti);
		}

		#endregion

		#region RFIDReader4

		/// <summary>
		/// Létrehozza a RFIDReader4 naplófile kimutatást.
		/// </summary>
		private TreeViewItem _createRFIDReader4NaploFileKimutatas(TreeViewItem parent)
		{
			// Developer-only views used by all six RFIDReader4 ids.
			TabItem ti = _createTabItem("Napló (file alapján)", new UCKimutatasRFIDReader4File(_deviceInformation));
			return _createTreeViewItem(ti, parent);
		}

		/// <summary>
		/// Létrehozza a RFIDReader4 Fejlesztői Napló kimutatást.
		/// </summary>
		private TreeViewItem _createRFIDReader4FejlesztoNaploKimutatas(TreeViewItem parent)
		{
			// Nested under the developer group like the file-based view above.
			TabItem ti = _createTabItem("Fejlesztői Napló", new UCKimutatasRFIDReader4FejlesztoNaplo(_deviceInformation));
			return _createTreeViewItem(ti, parent);
		}

		private TreeViewItem _createRFIDReader4NaploKimutatas()
		{
			UCKimutatasRFIDReader4Naplo uc = new UCKimutatasRFIDReader4Naplo(_deviceInformation);
			// One settings entry serves all six RFIDReader4 type ids.
			uc.LoadSettings(Settings.SettingsKimutatasRFIDReader4Naplo);

			TabItem ti = _createTabItem("Napló", uc);
			return _createTreeViewItem(ti);
		}

		#endregion

		#region RFIDReader4Pin
		/// <summary>
		/// Létrehozza a RFIDReader4Pin naplófile kimutatást.
		/// </summary>
		private TreeViewItem _createRFIDReader4PinNaploFileKimutatas(TreeViewItem parent)
		{
			// Developer-only views used by all six RFIDReader4Pin ids.
			TabItem ti = _createTabItem("Napló (file alapján)", new UCKimutatasRFIDReader4PinFile(_deviceInformation));
			return _createTreeViewItem(ti, parent);
		}

		/// <summary>
		/// Létrehozza a RFIDReader4Pin Fejlesztői Napló kimutatást.
		/// </summary>
		private TreeViewItem _createRFIDReader4PinFejlesztoNaploKimutatas(TreeViewItem parent)
		{
			// Nested under the developer group like the file-based view above.
			TabItem ti = _createTabItem("Fejlesztői Napló", new UCKimutatasRFIDReader4PinFejlesztoNaplo(_deviceInformation));
			return _createTreeViewItem(ti, parent);
		}

		private TreeViewItem _createRFIDReader4PinNaploKimutatas()
		{
			UCKimutatasRFIDReader4PinNaplo uc = new UCKimutatasRFIDReader4PinNaplo(_deviceInformation);
			// Loads the same settings object as the RFIDReader4 log view, so both controls start
			// from the same stored state.
			uc.LoadSettings(Settings.SettingsKimutatasRFIDReader4Naplo);

			TabItem ti = _createTabItem("Napló", uc);
			return _createTreeViewItem(ti);
		}
		#endregion

		#region WeatherStation

		/// <summary>
		/// Létrehozza a WeatherStation naplófile kimutatást.
		/// </summary>
		private TreeViewItem _createWeatherStationNaploFileKimutatas(TreeViewItem parent)
		{
			// Developer-only views for WeatherStation, nested under the parent group.
			TabItem ti = _createTabItem("Napló (file alapján)", new UCKimutatasWeatherStationFile(_deviceInformation));
			return _createTreeViewItem(ti, parent);
		}

		/// <summary>
		/// Létrehozza a WeatherStation Fejlesztői Napló kimutatást.
		/// </summary>
		private TreeViewItem _createWeatherStationFejlesztoNaploKimutatas(TreeViewItem parent)
		{
			// Nested under the developer group like the file-based view above.
			TabItem ti = _createTabItem("Fejlesztői Napló", new UCKimutatasWeatherStationFejlesztoNaplo(_deviceInformation));
			return _createTreeViewItem(ti, parent);
		}

		private TreeViewItem _createWeatherStationNaploKimutatas()
		{
			UCKimutatasWeatherStationNaplo uc = new UCKimutatasWeatherStationNaplo(_deviceInformation);
			// Loads its saved settings before being placed in a tab.
			uc.LoadSettings(Settings.SettingsKimutatasWeatherStationNaplo);

			TabItem ti = _createTabItem("Napló", uc);
			return _createTreeViewItem(ti);
		}

		private TreeViewItem _createWeatherStationMeresKimutatas()
		{
			// Measurement view, stored by Loaded in _tvMeres so the Meres start case can select
			// it.
			UCKimutatasWeatherStationMeres uc = new UCKimutatasWeatherStationMeres(_deviceInformation);
			uc.LoadSettings(Settings.SettingsKimutatasWeatherStationMeres);

			TabItem ti = _createTabItem("Mérés", uc);
			return _createTreeViewItem(ti);
		}
		#endregion

		#region TalsaTixWeatherStation
		private TreeViewItem _createTalsaTixWeatherStationNaploKimutatas()
		{
			// Used only for the TalsaTix_WeatherStation type, together with the measurement view
			// below.
			UCKimutatasTalsaTixWeatherStationNaplo uc = new UCKimutatasTalsaTixWeatherStationNaplo(_deviceInformation);
			uc.LoadSettings(Settings.SettingsKimutatasTalsaTixWeatherStationNaplo);

			TabItem ti = _createTabItem("Napló", uc);
			return _createTreeViewItem(ti);
		}

		private TreeViewItem _createTalsaTixWeatherStationMeresKimutatas()
		{
			// Stored by Loaded in _tvMeres for the Meres start case.
			UCKimutatasTalsaTixWeatherStationMeres uc = new UCKimutatasTalsaTixWeatherStationMeres(_deviceInformation);
			uc.LoadSettings(Settings.SettingsKimutatasTalsaTixWeatherStationMeres);

			TabItem ti = _createTabItem("Mérés", uc);
			return _createTreeViewItem(ti);
		}
		#endregion

		#region WeatherStationCommon
		/// <summary>
		/// The type argument must be DBNaploRekord or a type derived from it. It selects which
		/// record type the generic log control handles, and the control is held through its
		/// non-generic base type.
		/// </summary>
		private TreeViewItem _createTalsaTixWeatherStationCommonNaploKimutatas<T>() where T : TalsaTix.Devices.TalsaTixWeatherStationCommon.DBNaploRekord
		{
			UCKimutatasNaplo uc = new UCKimutatasNaplo<T>(_deviceInformation);
			// All three weather types that use this builder share one stored settings entry,
			// whatever the record type.
			uc.LoadSettings(Settings.SettingsKimutatasTalsaTixWeatherStationBazisNaplo);

			TabItem ti = _createTabItem("Napló", uc);
			return _createTreeViewItem(ti);
		}

		private TreeViewItem _createTalsaTixWeatherStationCommonMeresKimutatas()
		{
			// Shared by the common, simple and second-generation weather types, all with one
			// settings entry.
			UCKimutatasMeres uc = new UCKimutatasMeres(_deviceInformation);
			uc.LoadSettings(Settings.SettingsKimutatasTalsaTixWeatherStationBazisMeres);

			TabItem ti = _createTabItem("Mérés", uc);
			return _createTreeViewItem(ti);
		}
		#endregion

		/// <summary>
		/// Létrehozza a gsm átjelző naplof kimutatást.
		/// </summary>
		private TreeViewItem _createGsmAtjelzoNaploKimutatas()
		{
			// Log for the GSM gateway type. It is separate from the log-file view the developer
			// group may also hold.
			UCKimutatasGSMAtjelzoNaplo uc = new UCKimutatasGSMAtjelzoNaplo(_deviceInformation);

			TabItem ti = _createTabItem("Napló", uc);
			return _createTreeViewItem(ti);
		}

		/// <summary>
		/// Létrehozza a zónavezérlő naplof kimutatást.
		/// </summary>
		private TreeViewItem _createZonaVezerloNaploKimutatas()
		{
			// The zone controller's log, and the only view its switch case adds.
			UCKimutatasZonaVezerloNaplo uc = new UCKimutatasZonaVezerloNaplo(_deviceInformation);

			TabItem ti = _createTabItem("Napló", uc);
			return _createTreeViewItem(ti);
		}

		/// <summary>
		/// Létrehozza a GSM térerő kimutatást.
		/// </summary>
		private TreeViewItem _createGSMTereroKimutatas()
		{
			// Created when IsIGSM holds for the device type.
			TabItem ti = _createTabItem("GSM térerő", new UCKimutatasGSMTerero(_deviceInformation));
			return _createTreeViewItem(ti);
		}

		/// <summary>
		/// Létrehozza a GPS sebesség kimutatást.
		/// </summary>
		private TreeViewItem _createGPSSebessegKimutatas()
		{
			// One of the three views added together for GPS-capable devices.
			TabItem ti = _createTabItem("GPS sebesség", new UCKimutatasGPSSebesseg(_deviceInformation));
			return _createTreeViewItem(ti);
		}

		private TreeViewItem _createHomersekletKimutatas()
		{
			// Added when IsIHomerseklet holds for the full device record.
			TabItem ti = _createTabItem("Hőmérséklet", new UCKimutatasHomerseklet(_deviceInformation));
			return _createTreeViewItem(ti);
		}

		private TreeViewItem _createSzintjel1Kimutatas()
		{
			// Added when IsISzintjel1 holds for the full device record.
			TabItem ti = _createTabItem("Szintjel", new UCKimutatasSzintjel1(_deviceInformation));
			return _createTreeViewItem(ti);
		}

		private TreeViewItem _createMerreJartKimutatas()
		{
			// Kept in a field so the MerreJart forwarders can reach this control after Loaded.
			UCKimutatasMerreJart = new UCKimutatasMerreJart(_deviceInformation);
			TabItem ti = _createTabItem("Merre járt?", UCKimutatasMerreJart);
			return _createTreeViewItem(ti);
		}

		private TreeViewItem _createTerkepKimutatas()
		{
			// The current-position view, kept by Loaded as _tvTerkep for the Terkep start case.
			TabItem ti = _createTabItem("Aktuális pozíció", new UCKimutatasAktualisPozicio(_deviceInformation));
			return _createTreeViewItem(ti);
		}

		private TreeViewItem _createAkkuKimutatas()
		{
			// Added when IsIAkku holds for the device type.
			UCKimutatasAkku uc = new UCKimutatasAkku(_deviceInformation);
			TabItem ti = _createTabItem("Akku", uc);
			return _createTreeViewItem(ti);
		}

		private TreeViewItem _createElektromosAkkuKimutatas()
		{
			// Added when IsIElektromosAkku holds for the device type.
			UCKimutatasElektromosAkku uc = new UCKimutatasElektromosAkku(_deviceInformation);
			TabItem ti = _createTabItem("Elektromos akku", uc);
			return _createTreeViewItem(ti);
		}

		private TreeViewItem _createRegiEszkozNaploKimutatas()
		{
			// The older device types get a log control from ParserDisplay, chosen by type id,
			// instead of one built from the DeviceInformation. It therefore receives the database
			// device and its type-specific window settings through two separate calls. Closing
			// disposes this control type explicitly.
			UCKimutatasEszkozNaplo uc = ParserDisplay.GetUCKimutatasEszkozNaplo(_deviceInformation.DBDevice.EszkozTipus.Id);
			uc.SetSelectedDevice(_deviceInformation.DBDevice);
			uc._init(ParserDisplay.GetNaploWindowSettings(_deviceInformation.DBDevice.EszkozTipus.Id));
			TabItem ti = _createTabItem("Napló", uc);
			return _createTreeViewItem(ti);
		}

		private TreeViewItem _createTapKimutatas()
		{
			// Kept in a field so the Tap forwarders can reach it.
			UCKimutatasTap = new UCKimutatasTap(_deviceInformation);
			TabItem ti = _createTabItem("Táp", UCKimutatasTap);
			return _createTreeViewItem(ti);
		}

		private TreeViewItem _createMozgasKimutatas()
		{
			// Kept in a field so the Mozgas forwarders can reach it.
			UCKimutatasMozgas = new UCKimutatasMozgas(_deviceInformation);
			TabItem ti = _createTabItem("Mozgás", UCKimutatasMozgas);
			return _createTreeViewItem(ti);
		}

		private TreeViewItem _createBekapcsolvaKimutatas()
		{
			// Kept in a field so the Bekapcsolva forwarders can reach it.
			UCKimutatasBekapcsolva = new UCKimutatasBekapcsolva(_deviceInformation);
			TabItem ti = _createTabItem("Bekapcsolva", UCKimutatasBekapcsolva);
			return _createTreeViewItem(ti);
		}

		/// <summary>
		/// Létrehozza a kártyaérkezett kimutatást.
		/// </summary>
		private TreeViewItem _createKartyaKimutatas()
		{
			// Added when IsIKartyaErkezett holds for the full device record.
			TabItem ti = _createTabItem("Kártya", new UCKimutatasKartyaErkezett(_deviceInformation));
			return _createTreeViewItem(ti);
		}

		/// <summary>
		/// Létrehozza az ismeretlen kártyaérkezett kimutatást.
		/// </summary>
		private TreeViewItem _createIsmeretlenKartyaKimutatas()
		{
			// Added when IsIIsmeretlenKartyaErkezett holds for the full device record.
			TabItem ti = _createTabItem("Ismeretlen kártya", new UCKimutatasIsmeretlenKartyaErkezett(_deviceInformation));
			return _createTreeViewItem(ti);
		}

		private TreeViewItem _createUtvonalCsomopontKimutatas()
		{
			// Always created together with the unknown-checkpoint view below.
			TabItem ti = _createTabItem("Érintett ellenörzőpontok", new UCKimutatasUtvonalCsomopont(_deviceInformation));
			return _createTreeViewItem(ti);
		}

		private TreeViewItem _createIsmeretlenUtvonalCsomopontKimutatas()
		{
			// Second view of the checkpoint pair.
			TabItem ti = _createTabItem("Ismeretlen útvonal ellenörzőpont", new UCKimutatasIsmeretlenUtvonalCsomopont(_deviceInformation));
			return _createTreeViewItem(ti);
		}

		/// <summary>
		/// Létrehozza a bejárt útvonalak kimutatást.
		/// </summary>
		private TreeViewItem _createBejartUtvonalKimutatas()
		{
			// Added only for Patrol devices.
			TabItem ti = _createTabItem("Bejárt útvonalak", new UCKimutatasBejartUtvonal(_deviceInformation));
			return _createTreeViewItem(ti);
		}

		/// <summary>
		/// Létrehozza a értesítés kimutatást.
		/// </summary>
		private TreeViewItem _createErtesitesKimutatas()
		{
			// Created for every device, right after the developer views.
			UCKimutatasErtesites uc = new UCKimutatasErtesites(_deviceInformation);
			TabItem ti = _createTabItem("Értesítés", uc);
			return _createTreeViewItem(ti);
		}

		private TreeViewItem _createKuldottSMSFelhasznalonakKimutatas()
		{
			// The line break sits in the header string, and the tree entry copies the tab header,
			// so both show the title on two lines.
			TabItem ti = _createTabItem("Küldött SMS-ek" + Environment.NewLine + "felhasználónak", new UCKimutatasKuldottSMSFelhasznalonak(_deviceInformation));
			return _createTreeViewItem(ti);
		}

		private TreeViewItem _createKuldottSMSEszkoznekKimutatas()
		{
			// Two-line header, as above.
			TabItem ti = _createTabItem("Küldött SMS-ek" + Environment.NewLine + "eszköznek", new UCKimutatasKuldottSMSEszkoznek(_deviceInformation));
			return _createTreeViewItem(ti);
		}

		private TreeViewItem _createFogadottSMSKimutatas()
		{
			// Added only for the SMS gateway type.
			TabItem ti = _createTabItem("Fogadott SMS-ek", new UCKimutatasFogadottSMS(_deviceInformation));
			return _createTreeViewItem(ti);
		}

		private TreeViewItem _createKuldottFogadottSMSKimutatas()
		{
			// Loaded keeps this entry as the SMS gateway's log.
			TabItem ti = _createTabItem("Küldött/Fogadott SMS-ek", new UCKimutatasKuldottFogadottSMS(_deviceInformation));
			return _createTreeViewItem(ti);
		}

		/// <summary>
		/// Létrehozza az át folyás mérő kimutatást
		/// </summary>
		private TreeViewItem _createAtfolyasMeroTankolasKimutatas()
		{
			// Added only for the flow meter, after its log.
			TabItem ti = _createTabItem("Tankolás", new UCKimutatasAtfolyasMeroTankolas(_deviceInformation));
			return _createTreeViewItem(ti);
		}

		private TreeViewItem _createMenetlevelKimutatas()
		{
			// The simplified route view, added for Patrol, the older device types and both
			// Kullancs types.
			TabItem ti = _createTabItem("Egyszerűsített útvonal", new UCKimutatasEgyszerusitettUtvonal(_deviceInformation));
			return _createTreeViewItem(ti);
		}
		#region Meteorologia
		private TreeViewItem _createMeteorologia10PercKimutatas()
		{
			UCKimutatasMeteorologia10Perc uc = new UCKimutatasMeteorologia10Perc(_deviceInformation);
			// The four derived meteorology views each load their own settings entry, one per time
			// resolution.
			uc.LoadSettings(_settings.SettingsKimutatasMeteorologiaSzarmaztatottAdat10Perc);

			TabItem ti = _createTabItem("10 perces származtatott adatok ", uc);
			return _createTreeViewItem(ti);
		}

		private TreeViewItem _createMeteorologiaOraiKimutatas()
		{
			UCKimutatasMeteorologiaOrai uc = new UCKimutatasMeteorologiaOrai(_deviceInformation);
			// Also the only derived view for the combined weather station, and the one kept for
			// the MeteorologiOrai start case.
			uc.LoadSettings(_settings.SettingsKimutatasMeteorologiaSzarmaztatottAdatOrai);

			TabItem ti = _createTabItem("Óránkénti származtatott adatok ", uc);
			return _createTreeViewItem(ti);
		}

		private TreeViewItem _createMeteorologiaNapiKimutatas()
		{
			// Created only in the meteorology block of Loaded, never for the combined station.
			UCKimutatasMeteorologiaNapi uc = new UCKimutatasMeteorologiaNapi(_deviceInformation);
			uc.LoadSettings(_settings.SettingsKimutatasMeteorologiaSzarmaztatottAdatNapi);

			TabItem ti = _createTabItem("Napi származtatott adatok ", uc);
			return _createTreeViewItem(ti);
		}

		private TreeViewItem _createMeteorologiaHaviKimutatas()
		{
			// Created only in the meteorology block of Loaded, never for the combined station.
			UCKimutatasMeteorologiaHavi uc = new UCKimutatasMeteorologiaHavi(_deviceInformation);
			uc.LoadSettings(_settings.SettingsKimutatasMeteorologiaSzarmaztatottAdatHavi);

			TabItem ti = _createTabItem("Havi származtatott adatok ", uc);
			return _createTreeViewItem(ti);
		}
		#endregion

		#region MunkaidoTerminal

		/// <summary>
		/// Létrehozza a MunkaidoTerminal naplófile kimutatást.
		/// </summary>
		private TreeViewItem _createMunkaidoTerminalNaploFileKimutatas(TreeViewItem parent)
		{
			// Developer-only views for the time clock terminal, nested under the parent group.
			TabItem ti = _createTabItem("Napló (file alapján)", new UCKimutatasMunkaidoTerminalFile(_deviceInformation));
			return _createTreeViewItem(ti, parent);
		}

		/// <summary>
		/// Létrehozza a MunkaidoTerminal Fejlesztői Napló kimutatást.
		/// </summary>
		private TreeViewItem _createMunkaidoTerminalFejlesztoNaploKimutatas(TreeViewItem parent)
		{
			// Nested under the developer group like the file-based view above.
			TabItem ti = _createTabItem("Fejlesztői Napló", new UCKimutatasMunkaidoTerminalFejlesztoNaplo(_deviceInformation));
			return _createTreeViewItem(ti, parent);
		}

		private TreeViewItem _createMunkaidoTerminalNaploKimutatas()
		{
			// Main log for the time clock terminal. It loads its saved settings before being
			// placed in a tab.
			UCKimutatasMunkaidoTerminalNaplo uc = new UCKimutatasMunkaidoTerminalNaplo(_deviceInformation);
			uc.LoadSettings(Settings.SettingsKimutatasMunkaidoTerminalNaplo);

			TabItem ti = _createTabItem("Napló", uc);
			return _createTreeViewItem(ti);
		}

		#endregion

		private TreeViewItem _createTranzakcioEsemenyKimutatas()
		{
			// Added when IsIBelepteto holds for the device type.
			TabItem ti = _createTabItem("Tranzakció esemény", new UCKimutatasEszkozTranzakcioEsemeny(_deviceInformation));
			return _createTreeViewItem(ti);
		}

		#region BSSD

		/// <summary>
		/// Létrehozza a BSSD napló kimutatást.
		/// </summary>
		private TreeViewItem _createTalsaTixBSSDNaploKimutatas()
		{
			// The only view for this type. The fully qualified type name picks the BSSD device
			// namespace.
			UCKimutatasTalsaTixBSSDNaplo uc = new TalsaTix.Devices.TalsaTixBSSD.UCKimutatasTalsaTixBSSDNaplo(this._deviceInformation);
			TabItem ti = this._createTabItem("Napló", uc);
			return this._createTreeViewItem(ti);
		}
		#endregion

		#region TabItem TreeViewItem
		/// <summary>
		/// Tabs are appended to tc in creation order and collapsed, so their headers never show.
		/// The tree is the only way to move between them, through TabItem.IsSelected in
		/// item_Selected.
		/// </summary>
		private TabItem _createTabItem(string header, object content)
		{
			TabItem ti = new TabItem { Header = header };
			ti.Visibility = Visibility.Collapsed;
			ti.Content = content;
			tc.Items.Add(ti);
			return ti;
		}

		/// <summary>
		/// A group header with no Tag and no Selected handler, so it has no tab of its own. Instead
		/// it keeps its children's highlight in step when clicked.
		/// </summary>
		private TreeViewItem _createMainTreeViewItem(string header)
		{
			TreeViewItem tvi = new TreeViewItem();
			tvi.Header = header;
			// The cast yields null if the resource is not a Style, which leaves the default style
			// in place. FindResource itself throws if the key is not found.
			tvi.Style = FindResource("TreeViewItemStyleKimutatasMain") as Style;
			tvi.PreviewMouseLeftButtonDown += item_PreviewMouseLeftButtonDown;
			tv.Items.Add(tvi);
			return tvi;
		}

		/// <summary>
		/// Runs before the header click is handled. When a tab is showing, it marks selected the
		/// child whose Tag is that tab and clears the others, so the tree highlight keeps matching
		/// the displayed report. With no tab selected it does nothing.
		/// </summary>
		private void item_PreviewMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
		{
			TreeViewItem currentItem = sender as TreeViewItem;
			TabItem currentTab = tc.SelectedItem as TabItem;
			if (currentTab != null)
			{
				// Every child of a group comes from _createTreeViewItem, so each one is a
				// TreeViewItem whose Tag is its tab.
				foreach (TreeViewItem item in currentItem.Items)
				{
					if (item.Tag == currentTab)
					{
						item.IsSelected = true;
					}
					else
					{
						item.IsSelected = false;
					}
				}
			}
		}

		/// <summary>
		/// Copies the tab header and stores the tab in Tag, which item_Selected and the group
		/// handlers use to link the two. With no parent the entry goes to the top level.
		/// </summary>
		private TreeViewItem _createTreeViewItem(TabItem ti, TreeViewItem parent = null)
		{
			TreeViewItem tvi = new TreeViewItem();
			tvi.Header = ti.Header;
			tvi.Style = FindResource("TreeViewItemStyleKimutatas") as Style;
			tvi.Selected += item_Selected;
			tvi.Tag = ti;
			if (parent != null)
				parent.Items.Add(tvi);
			else
				tv.Items.Add(tvi);
			return tvi;
		}

		/// <summary>
		/// Sender is the item the handler was attached to, so its Tag is always the tab created
		/// with it. Selecting that tab shows its report while all tabs stay collapsed.
		/// </summary>
		private void item_Selected(object sender, RoutedEventArgs e)
		{
			TreeViewItem currentItem = sender as TreeViewItem;
			TabItem currentTabItem = currentItem.Tag as TabItem;
			currentTabItem.IsSelected = true;
		}

		/// <summary>
		/// The same matching as the preview handler, written for a Selected event. It marks the
		/// child whose Tag is the shown tab as selected and clears the rest.
		/// </summary>
		private void mainItem_Selected(object sender, RoutedEventArgs e)
		{
			TreeViewItem currentItem = sender as TreeViewItem;
			TabItem currentTab = tc.SelectedItem as TabItem;
			if (currentTab != null)
			{
				foreach (TreeViewItem item in currentItem.Items)
				{
					if (item.Tag == currentTab)
					{
						item.IsSelected = true;
					}
					else
					{
						item.IsSelected = false;
					}
				}
			}
		}

		#endregion

		#endregion
	}
}
