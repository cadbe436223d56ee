/*
 * Builds the server-side parameter set of one device, as named parameter objects held in the
 * inherited DictParameters and keyed by DBName. The EszkozTipus constructor picks one _init method
 * per device type. That method calls _create helpers, and each helper constructs a
 * ParameterNumber, ParameterString or ParameterErtesites, registers it, and sometimes returns it
 * so the caller can hide it or change its label, cap or starting value. The typed properties read
 * values back through the enum indexer, which turns the enum into its member name. A property
 * therefore throws KeyNotFoundException on any device type whose _init method never created that
 * name. The copy constructor and Copy() rebuild the dictionary from per-parameter copies and point
 * ListAzonosErtekuParameterek at those copies.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.Devices.Kullancs3;

namespace TalsaTix.Devices
{
    /// <summary>
    /// Holds one device's parameters. Which keys exist depends on the constructor that ran: the
    /// parameterless one leaves DictParameters empty, the EszkozTipus one fills it through exactly
    /// one _init method, and the two copy paths reproduce another instance's keys.
    /// </summary>
    public class ParametersPC : AParametersPC
    {
        /// <summary>
        /// Static table shared by all instances, mapping each ParameterNamePC to the text passed as
        /// the first constructor argument of every parameter created below. Each value spells the
        /// enum member's own name, so ParameterNamePC.ZONA_ID maps to "ZONA_ID". The indexer keys
        /// DictParameters by dpn.ToString(), so an enum lookup finds a parameter only when its
        /// stored DBName matches that same spelling. If a name were missing here, its _create
        /// method would throw KeyNotFoundException before adding anything.
        /// </summary>
        public static Dictionary<ParameterNamePC, string> DictParametersPC = new Dictionary<ParameterNamePC, string>()
        {
            { ParameterNamePC.IS_RIASZTAS_HA_OFFLINE, "IS_RIASZTAS_HA_OFFLINE" },
            { ParameterNamePC.RIASZTAS_HA_OFFLINE_HATARIDO, "RIASZTAS_HA_OFFLINE_HATARIDO" },
            { ParameterNamePC.UZEMEN_KIVUL, "UZEMEN_KIVUL" },
            { ParameterNamePC.PF_UZEMEN_KIVUL, "PF_UZEMEN_KIVUL" },
            { ParameterNamePC.STATUSZ_KERDEZES_LOGIKA_PERIODUSIDO, "STATUSZ_KERDEZES_LOGIKA_PERIODUSIDO" },
            { ParameterNamePC.HOMERSEKLETOSZTO, "HOMERSEKLETOSZTO" },
            { ParameterNamePC.NAPLO_IDO_FORRAS, "NAPLO_IDO_FORRAS" },
            { ParameterNamePC.IS_TERULETFIGYELES, "IS_TERULETFIGYELES" },
            { ParameterNamePC.TERULETFIGYELES_KOORDINATA_1_SZELESSEG, "TERULETFIGYELES_KOORDINATA_1_SZELESSEG" },
            { ParameterNamePC.TERULETFIGYELES_KOORDINATA_1_HOSSZUSAG, "TERULETFIGYELES_KOORDINATA_1_HOSSZUSAG" },
            { ParameterNamePC.TERULETFIGYELES_KOORDINATA_2_SZELESSEG, "TERULETFIGYELES_KOORDINATA_2_SZELESSEG" },
            { ParameterNamePC.TERULETFIGYELES_KOORDINATA_2_HOSSZUSAG, "TERULETFIGYELES_KOORDINATA_2_HOSSZUSAG" },
            { ParameterNamePC.KULDOTT_SMS_DARAB, "KULDOTT_SMS_DARAB" },
            { ParameterNamePC.KULDOTT_SMS_HATAR, "KULDOTT_SMS_HATAR" },
            { ParameterNamePC.K3_TEMPLATE, "K3_TEMPLATE" },
            { ParameterNamePC.IS_MOZGAS_RIASZTAS, "IS_MOZGAS_RIASZTAS" },
            { ParameterNamePC.IS_TAPFESZULTSEG_RIASZTAS, "IS_TAPFESZULTSEG_RIASZTAS" },
            { ParameterNamePC.IS_HIVAS_RIASZTAS, "IS_HIVAS_RIASZTAS" },
            { ParameterNamePC.IS_GOMB_RIASZTAS, "IS_GOMB_RIASZTAS" },
            { ParameterNamePC.IS_GYUJTAS_RIASZTAS, "IS_GYUJTAS_RIASZTAS" },
            { ParameterNamePC.IS_FENYERZEKELO_RIASZTAS, "IS_FENYERZEKELO_RIASZTAS" },
            { ParameterNamePC.IS_SZABOTAZS_RIASZTAS, "IS_SZABOTAZS_RIASZTAS" },
            { ParameterNamePC.IS_SEBESSEG_HATAR_RIASZTAS, "IS_SEBESSEG_HATAR_RIASZTAS" },
            { ParameterNamePC.IS_FELBORULT_RIASZTAS, "IS_FELBORULT_RIASZTAS" },
            { ParameterNamePC.TEXT_1_H1, "TEXT_1_H1" },
            { ParameterNamePC.TEXT_1_J1, "TEXT_1_J1" },
            { ParameterNamePC.TEXT_1_J2, "TEXT_1_J2" },
            { ParameterNamePC.TEXT_1_J3, "TEXT_1_J3" },
            { ParameterNamePC.TEXT_1_J4, "TEXT_1_J4" },
            { ParameterNamePC.TEXT_1_B1, "TEXT_1_B1" },
            { ParameterNamePC.TEXT_1_B2, "TEXT_1_B2" },
            { ParameterNamePC.TEXT_1_B3, "TEXT_1_B3" },
            { ParameterNamePC.TEXT_1_B4, "TEXT_1_B4" },
            { ParameterNamePC.TEXT_2_H1, "TEXT_2_H1" },
            { ParameterNamePC.TEXT_2_J1, "TEXT_2_J1" },
            { ParameterNamePC.TEXT_2_J2, "TEXT_2_J2" },
            { ParameterNamePC.TEXT_2_J3, "TEXT_2_J3" },
            { ParameterNamePC.TEXT_2_J4, "TEXT_2_J4" },
            { ParameterNamePC.TEXT_2_B1, "TEXT_2_B1" },
            { ParameterNamePC.TEXT_2_B2, "TEXT_2_B2" },
            { ParameterNamePC.TEXT_2_B3, "TEXT_2_B3" },
            { ParameterNamePC.TEXT_2_B4, "TEXT_2_B4" },
            { ParameterNamePC.LITER_KONVERZIO_1, "LITER_KONVERZIO_1" },
            { ParameterNamePC.LITER_KONVERZIO_2, "LITER_KONVERZIO_2" },
            { ParameterNamePC.MOZDONY_ID, "MOZDONY_ID" },
            { ParameterNamePC.MM_LITER_1, "MM_LITER_1" },
            { ParameterNamePC.MM_LITER_2, "MM_LITER_2" },
            { ParameterNamePC.MM_FEK_RPM, "MM_FEK_RPM" },
            { ParameterNamePC.MM_FEK_INPUT, "MM_FEK_INPUT" },
            { ParameterNamePC.MM_FEK_INPUT_POL, "MM_FEK_INPUT_POL" },
            { ParameterNamePC.MM_FEK_RPM_LIMIT, "MM_FEK_RPM_LIMIT" },
            { ParameterNamePC.KULSO_ANTENNA, "KULSO_ANTENNA" },
            { ParameterNamePC.DISPLAY_PORT, "DISPLAY_PORT" },
            { ParameterNamePC.JOGCIM_1, "JOGCIM_1" },
            { ParameterNamePC.JOGCIM_2, "JOGCIM_2" },
            { ParameterNamePC.JOGCIM_3, "JOGCIM_3" },
            { ParameterNamePC.JOGCIM_4, "JOGCIM_4" },
            { ParameterNamePC.JOGCIM_5, "JOGCIM_5" },
            { ParameterNamePC.JOGCIM_6, "JOGCIM_6" },
            { ParameterNamePC.JOGCIM_7, "JOGCIM_7" },
            { ParameterNamePC.JOGCIM_8, "JOGCIM_8" },
            { ParameterNamePC.JOGCIM_9, "JOGCIM_9" },
            { ParameterNamePC.JOGCIM_10, "JOGCIM_10" },
            { ParameterNamePC.JOGCIM_11, "JOGCIM_11" },
            { ParameterNamePC.JOGCIM_12, "JOGCIM_12" },
            { ParameterNamePC.JOGCIM_13, "JOGCIM_13" },
            { ParameterNamePC.JOGCIM_14, "JOGCIM_14" },
            { ParameterNamePC.JOGCIM_15, "JOGCIM_15" },
            { ParameterNamePC.JOGCIM_16, "JOGCIM_16" },
            { ParameterNamePC.LITER_KONVERZIO_3, "LITER_KONVERZIO_3" },
            { ParameterNamePC.MM_LITER_3, "MM_LITER_3" },
            { ParameterNamePC.MM_FORDULATSZAM, "MM_FORDULATSZAM" },
            { ParameterNamePC.FORDULATSZAM_SZORZO, "FORDULATSZAM_SZORZO" },
            { ParameterNamePC.IS_WATCHDOG_RIASZTAS, "IS_WATCHDOG_RIASZTAS" },
            { ParameterNamePC.ZONA_ID, "ZONA_ID" },
            { ParameterNamePC.PAPIRTEKERCS_TELJES_HOSSZ, "PAPIRTEKERCS_TELJES_HOSSZ" },
            { ParameterNamePC.DATUM_IDO_PONTOSITAS_PERIODUSIDO, "DATUM_IDO_PONTOSITAS_PERIODUSIDO" },
            { ParameterNamePC.ESZKOZ_IP, "ESZKOZ_IP" },
            { ParameterNamePC.RENDSZAMFELISMERO_IP, "RENDSZAMFELISMERO_IP" },
            { ParameterNamePC.KAMERA_IP, "KAMERA_IP" },
            { ParameterNamePC.GLCD_GYARI_SZAM, "GLCD_GYARI_SZAM" },
            { ParameterNamePC.LED_MATRIX_GYARI_SZAM, "LED_MATRIX_GYARI_SZAM" },
            { ParameterNamePC.BILLENTYUZET_GYARI_SZAM, "BILLENTYUZET_GYARI_SZAM" },
            { ParameterNamePC.RFID_GYARI_SZAM, "RFID_GYARI_SZAM" },
            { ParameterNamePC.PING_LOGIC_PERIODUSIDO, "PING_LOGIC_PERIODUSIDO" },
            { ParameterNamePC.KREDIT_FIZETES_HATARIDO, "KREDIT_FIZETES_HATARIDO" },
            { ParameterNamePC.IS_HO_PARA_RIASZTAS, "IS_HO_PARA_RIASZTAS" },
            { ParameterNamePC.IS_NYOMAS_RIASZTAS, "IS_NYOMAS_RIASZTAS" },
            { ParameterNamePC.IS_TALAJNEDVESSEG_1_RIASZTAS, "IS_TALAJNEDVESSEG_1_RIASZTAS" },
            { ParameterNamePC.IS_TALAJNEDVESSEG_2_RIASZTAS, "IS_TALAJNEDVESSEG_2_RIASZTAS" },
            { ParameterNamePC.IS_TALAJNEDVESSEG_3_RIASZTAS, "IS_TALAJNEDVESSEG_3_RIASZTAS" },
            { ParameterNamePC.IS_PIRANOMETER_RIASZTAS, "IS_PIRANOMETER_RIASZTAS" },
            { ParameterNamePC.IS_LEVEL_RIASZTAS, "IS_LEVEL_RIASZTAS" },
            { ParameterNamePC.IS_CSAPADEK_RIASZTAS, "IS_CSAPADEK_RIASZTAS" },
            { ParameterNamePC.IS_SZELSEBESSEG_RIASZTAS, "IS_SZELSEBESSEG_RIASZTAS" },
            { ParameterNamePC.IS_SZELIRANY_RIASZTAS, "IS_SZELIRANY_RIASZTAS" },
            { ParameterNamePC.IS_HO_RIASZTAS, "IS_HO_RIASZTAS" },
            { ParameterNamePC.IS_ALLOMAS_DOLES_RIASZTAS, "IS_ALLOMAS_DOLES_RIASZTAS" },
            { ParameterNamePC.GPS_SZELESSEG, "GPS_SZELESSEG" },
            { ParameterNamePC.GPS_HOSSZUSAG, "GPS_HOSSZUSAG" },
            { ParameterNamePC.TALAJNEDVESSEG_1_MELYSEG, "TALAJNEDVESSEG_1_MELYSEG" },
            { ParameterNamePC.TALAJNEDVESSEG_2_MELYSEG, "TALAJNEDVESSEG_2_MELYSEG" },
            { ParameterNamePC.TALAJNEDVESSEG_3_MELYSEG, "TALAJNEDVESSEG_3_MELYSEG" },
            { ParameterNamePC.ESZKOZ_ALLAPOT, "ESZKOZ_ALLAPOT" },
            { ParameterNamePC.NODE1, "NODE1" },
            { ParameterNamePC.NODE2, "NODE2" },
            { ParameterNamePC.NODE3, "NODE3" },
            { ParameterNamePC.NODE4, "NODE4" },
            { ParameterNamePC.NODE5, "NODE5" },
            { ParameterNamePC.NODE6, "NODE6" },
            { ParameterNamePC.NODE7, "NODE7" },
            { ParameterNamePC.NODE8, "NODE8" },
            { ParameterNamePC.NODE9, "NODE9" },
            { ParameterNamePC.NODE10, "NODE10" },
            { ParameterNamePC.IS_CSAPADEK_SZENZOR, "IS_CSAPADEK_SZENZOR" },
            { ParameterNamePC.IS_SZEL_SZENZOR, "IS_SZEL_SZENZOR" },
            { ParameterNamePC.IS_PARATARTALOM_SZENZOR, "IS_PARATARTALOM_SZENZOR" },
            { ParameterNamePC.IS_BESUGARZAS_SZENZOR, "IS_BESUGARZAS_SZENZOR" },
            { ParameterNamePC.IS_TALAJHOMERO_SZENZOR, "IS_TALAJHOMERO_SZENZOR" },
            { ParameterNamePC.IS_TALAJNEDVESSEG_1_SZENZOR, "IS_TALAJNEDVESSEG_1_SZENZOR" },
            { ParameterNamePC.IS_TALAJNEDVESSEG_2_SZENZOR, "IS_TALAJNEDVESSEG_2_SZENZOR" },
            { ParameterNamePC.IS_TALAJNEDVESSEG_3_SZENZOR, "IS_TALAJNEDVESSEG_3_SZENZOR" },
            { ParameterNamePC.IS_LEVEL_SZENZOR, "IS_LEVEL_SZENZOR" },
            { ParameterNamePC.IS_SZENZOR_HIBA_RIASZTAS, "IS_SZENZOR_HIBA_RIASZTAS" },
            { ParameterNamePC.ESO_KALIBRACIO, "ESO_KALIBRACIO" },
            { ParameterNamePC.MM_TANKOLAS_JELZO_INPUT, "MM_TANKOLAS_JELZO_INPUT" },
            { ParameterNamePC.MM_TANKOLAS_JELZO_INPUT_POL, "MM_TANKOLAS_JELZO_INPUT_POL" },
            { ParameterNamePC.MM_FREKVENCIA, "MM_FREKVENCIA" },
            { ParameterNamePC.IS_FAGYAS_RIASZTAS, "IS_FAGYAS_RIASZTAS" },
            { ParameterNamePC.IS_INPUT_1_ALERT, "IS_INPUT_1_ALERT" },
            { ParameterNamePC.IS_INPUT_2_ALERT, "IS_INPUT_2_ALERT" },
            { ParameterNamePC.IS_INPUT_3_ALERT, "IS_INPUT_3_ALERT" },
            { ParameterNamePC.IS_INPUT_4_ALERT, "IS_INPUT_4_ALERT" },
            { ParameterNamePC.IS_INPUT_5_ALERT, "IS_INPUT_5_ALERT" },
            { ParameterNamePC.IS_INPUT_6_ALERT, "IS_INPUT_6_ALERT" },
            { ParameterNamePC.IS_INPUT_7_ALERT, "IS_INPUT_7_ALERT" },
            { ParameterNamePC.IS_INPUT_8_ALERT, "IS_INPUT_8_ALERT" },
            { ParameterNamePC.IS_INPUT_9_ALERT, "IS_INPUT_9_ALERT" },
            { ParameterNamePC.IS_INPUT_10_ALERT, "IS_INPUT_10_ALERT" },
            { ParameterNamePC.IS_INPUT_11_ALERT, "IS_INPUT_11_ALERT" },
            { ParameterNamePC.IS_INPUT_12_ALERT, "IS_INPUT_12_ALERT" },
            { ParameterNamePC.IS_INPUT_13_ALERT, "IS_INPUT_13_ALERT" },
            { ParameterNamePC.IS_INPUT_14_ALERT, "IS_INPUT_14_ALERT" },
            { ParameterNamePC.IS_INPUT_15_ALERT, "IS_INPUT_15_ALERT" },
            { ParameterNamePC.IS_INPUT_16_ALERT, "IS_INPUT_16_ALERT" },
            { ParameterNamePC.IS_DS_TEMP_1_ALERT, "IS_DS_TEMP_1_ALERT" },
            { ParameterNamePC.IS_DS_TEMP_2_ALERT, "IS_DS_TEMP_2_ALERT" },
            { ParameterNamePC.IS_DS_TEMP_3_ALERT, "IS_DS_TEMP_3_ALERT" },
            { ParameterNamePC.IS_DS_TEMP_4_ALERT, "IS_DS_TEMP_4_ALERT" },
            { ParameterNamePC.IS_DS_TEMP_5_ALERT, "IS_DS_TEMP_5_ALERT" },
            { ParameterNamePC.IS_DS_TEMP_6_ALERT, "IS_DS_TEMP_6_ALERT" },
            { ParameterNamePC.IS_DS_TEMP_7_ALERT, "IS_DS_TEMP_7_ALERT" },
            { ParameterNamePC.IS_DS_TEMP_8_ALERT, "IS_DS_TEMP_8_ALERT" },
            { ParameterNamePC.IS_DS_TEMP_9_ALERT, "IS_DS_TEMP_9_ALERT" },
            { ParameterNamePC.IS_DS_TEMP_10_ALERT, "IS_DS_TEMP_10_ALERT" },
            { ParameterNamePC.IS_DS_TEMP_11_ALERT, "IS_DS_TEMP_11_ALERT" },
            { ParameterNamePC.IS_DS_TEMP_12_ALERT, "IS_DS_TEMP_12_ALERT" },
            { ParameterNamePC.IS_DS_TEMP_13_ALERT, "IS_DS_TEMP_13_ALERT" },
            { ParameterNamePC.IS_DS_TEMP_14_ALERT, "IS_DS_TEMP_14_ALERT" },
            { ParameterNamePC.IS_DS_TEMP_15_ALERT, "IS_DS_TEMP_15_ALERT" },
            { ParameterNamePC.IS_DS_TEMP_16_ALERT, "IS_DS_TEMP_16_ALERT" },
            { ParameterNamePC.IS_SHT_HUM_1_ALERT, "IS_SHT_HUM_1_ALERT" },
            { ParameterNamePC.IS_SHT_HUM_2_ALERT, "IS_SHT_HUM_2_ALERT" },
            { ParameterNamePC.IS_SHT_TEMP_1_ALERT, "IS_SHT_TEMP_1_ALERT" },
            { ParameterNamePC.IS_SHT_TEMP_2_ALERT, "IS_SHT_TEMP_2_ALERT" },
            { ParameterNamePC.IS_DOOR_ALERT, "IS_DOOR_ALERT" },
            { ParameterNamePC.IS_PING_ALERT, "IS_PING_ALERT" },
            { ParameterNamePC.IS_CHARGE_ERROR_ALERT, "IS_CHARGE_ERROR_ALERT" },
            { ParameterNamePC.IS_POWER_ERROR_ALERT, "IS_POWER_ERROR_ALERT" },
        };

        /// <summary>
        /// Creates an empty set with no parameters at all. Copy() starts from this constructor and
        /// then replaces both collections, so any parameters added here would be discarded there.
        /// </summary>
        public ParametersPC()
            : base()
        {
            // No creation code in this class puts anything into this list; only the copy paths
            // fill it, with entries taken from the source instance.
            this.ListAzonosErtekuParameterek = new List<AParameter>();
            // Every _create method adds into this dictionary, so it must exist before any _init
            // method runs; that is why the EszkozTipus constructor chains to this() first.
            this.DictParameters = new Dictionary<string, AParameter>();
        }

        /// <summary>
        /// Fills the set for one device type by running exactly one _init method. Several types
        /// share a method: Kullancs and EKullancs both use _initKullancsParameters, and six
        /// RFIDReader4 variants all use _initRFIDReader4Parameters. A new EszkozTipus member needs
        /// its own case here, otherwise construction ends in the default branch and throws.
        /// </summary>
        public ParametersPC(EszkozTipus eszkozTipus)
            : this()
        {
            // This switch alone decides which parameter names a device type gets. Any typed
            // property that reads a name not created here throws KeyNotFoundException from the
            // indexer, not a default value.
            switch (eszkozTipus)
            {
                case EszkozTipus.AtfolyasMero:
                    _initAtfolyasMeroParameters();
                    break;
                // EKullancs falls through to the Kullancs case, so both types end up with
                // identical parameter sets and visibility.
                case EszkozTipus.Kullancs:
                case EszkozTipus.EKullancs:
                    _initKullancsParameters();
                    break;
                case EszkozTipus.Kullancs2:
                    _initKullancs2Parameters();
                    break;
                case EszkozTipus.MultiRFIDReader:
                    _initMultiRFIDReaderParameters();
                    break;
                case EszkozTipus.ParkolohelyFigyelo:
                    _initParkolohelyFigyeloParameters();
                    break;
                case EszkozTipus.ProcesszFigyelo:
                    _initProcesszFigyeloParameters();
                    break;
                case EszkozTipus.RFIDReader:
                    _initRFIDReaderParameters();
                    break;
                case EszkozTipus.TotemOszlop:
                    _initTotemOszlopParameters();
                    break;
                case EszkozTipus.ZonaVezerlo:
                    _initZonaVezerloParameters();
                    break;
                case EszkozTipus.Patrol:
                    _initPatrolParameters();
                    break;
                case EszkozTipus.SMSKuldo:
                    _initSMSKuldoParameters();
                    break;
                case EszkozTipus.Kullancs3NS:
                    _initKullancs3NSParameters();
                    break;
                case EszkozTipus.Kullancs3:
                    _initKullancs3Parameters();
                    break;
                case EszkozTipus.Infopult:
                    _initInfopultParameters();
                    break;
                case EszkozTipus.RTKSentinelRemoteCan:
                    _initRTKSentinelRemoteCanParameters();
                    break;
                case EszkozTipus.RFIDTerminal:
                    _initRFIDTerminalParameters();
                    break;
                // All six RFIDReader4 variants share one parameter set, so the variant does not
                // change which parameters exist or their defaults.
                case EszkozTipus.RFIDReader4:
                case EszkozTipus.RFIDReader4Mifare:
                case EszkozTipus.RFIDReader4Tiris:
                case EszkozTipus.RFIDReader4125KhzMifare:
                case EszkozTipus.RFIDReader4125KhzTiris:
                case EszkozTipus.RFIDReader4125KhzMifareTiris:
                    _initRFIDReader4Parameters();
                    break;
                case EszkozTipus.HNPPR:
                    _initHNPPRParameters();
                    break;
                case EszkozTipus.HNPPR_HOSSZ_MERO:
                    _initHNPPRHosszMeroParameters();
                    break;
                case EszkozTipus.WEATHER_STATION:
                    _initWeatherStationParameters();
                    break;
                case EszkozTipus.TalsaTixWeatherStation:
                    _initTalsaTixWeatherStationParameters();
                    break;
                case EszkozTipus.MunkaidoTerminal:
                    _initMunkaidoTerminalParameters();
                    break;
                case EszkozTipus.TalsaTixWeatherStationBazis:
                    _initTalsaTixWeatherStationBazisParameters();
                    break;
                case EszkozTipus.TalsaTixWeatherStationKisNode:
                    _initTalsaTixWeatherStationKisNodeParameters();
                    break;
                case EszkozTipus.TalsaTixWeatherStationNagyNode:
                    _initTalsaTixWeatherStationNagyNodeParameters();
                    break;
                case EszkozTipus.TalsaTixWeatherStationRTKBazis:
                    _initTalsaTixWeatherStationRTKBazisParameters();
                    break;
                case EszkozTipus.GsmAtjelzo:
                    _initGsmAtjelzoParameters();
                    break;
                case EszkozTipus.Adagolo:
                    _initAdagoloParameters();
                    break;
                // The six 4Pin variants share _initRFIDReader4PinParameters, which creates the
                // same names, visibility and status period value "1000" as
                // _initRFIDReader4Parameters.
                case EszkozTipus.RFIDReader4Pin125Khz:
                case EszkozTipus.RFIDReader4PinMifare:
                case EszkozTipus.RFIDReader4PinTiris:
                case EszkozTipus.RFIDReader4Pin125KhzMifare:
                case EszkozTipus.RFIDReader4Pin125KhzTiris:
                case EszkozTipus.RFIDReader4Pin125KhzMifareTiris:
                    _initRFIDReader4PinParameters();
                    break;
                case EszkozTipus.CALNETIAMeteorologia:
                    _initCALNETIAMeteorologiaParameters();
                    break;
                case EszkozTipus.TalsaTixBSSD:
                    _initTalsaTixBSSDParameters();
                    break;
                // Any value without a case ends here, including an int passed to the int
                // constructor that names no enum member. The message ends with the value as the
                // enum formats it, which for an undefined value is its number.
                default:
                    throw new Exception(string.Format("Ismeretlen tipus: {0}", eszkozTipus));
            }
        }

        /// <summary>
        /// Casts the int to EszkozTipus without checking that it names a member; the only check
        /// comes later, when the switch falls to its default case and throws.
        /// </summary>
        public ParametersPC(int eszkozTipus)
            : this((EszkozTipus)eszkozTipus)
        {
        }

        /// <summary>
        /// Ez végrehajt egy mély másolatot. Ez praktikus olyan esetben, amikor mondjuk jogosultság teszteléséhez kell látni a jogokat befolyásolni képes 
        /// paramétereket, miközben a részpedig nem akarunk módosítani
        /// </summary>
        /// <param name="p"></param>
        public ParametersPC(ParametersPC p)
        {
            // Unlike the other constructors this one does not chain to this(), so it creates both
            // collections itself before filling them.
            this.DictParameters = new Dictionary<string, AParameter>();
            // Each source parameter is stored here as the result of its Copy() rather than as the
            // source object itself, so reassigning values on this instance's entries leaves the
            // source's entries untouched.
            foreach (AParameter par in p.DictParameters.Values)
            {
                // Keys are rebuilt from each value's DBName instead of being taken from the
                // source's keys. Add throws ArgumentException if two source values share a DBName.
                this.DictParameters.Add(par.DBName, par.Copy());
            }
            this.ListAzonosErtekuParameterek = new List<AParameter>();
            // List entries are not copied a second time. Each one is resolved by DBName to the
            // copy already made above, so list and dictionary share objects in the result just as
            // they do in the source. An entry whose DBName has no copy throws
            // KeyNotFoundException.
            foreach (AParameter azonosertSzu in p.ListAzonosErtekuParameterek)
            {
                // The source list's order is kept, because the entries are appended in the order
                // the loop visits them.
                this.ListAzonosErtekuParameterek.Add(this.DictParameters[azonosertSzu.DBName]);
            }
        }

        /// <summary>
        /// Any positive stored value reads as true and 0 reads as false. Every _init method creates
        /// both offline parameters, so this and the next override work on any instance built from a
        /// device type, but they throw on an instance from the parameterless constructor.
        /// </summary>
        public override bool IsRiasztasHaOffline { get { return ((ParameterNumber)this[ParameterNamePC.IS_RIASZTAS_HA_OFFLINE]).GetValue() > 0; } }
        /// <summary>
        /// The created default is "60", so an untouched set returns 60 here; the value is cast to
        /// uint after GetValue.
        /// </summary>
        public override uint RiasztasHaOfflineHatarido { get { return (uint)((ParameterNumber)this[ParameterNamePC.RIASZTAS_HA_OFFLINE_HATARIDO]).GetValue(); } }

        /// <summary>
        /// Only _initTotemOszlopParameters creates UZEMEN_KIVUL, so this getter throws
        /// KeyNotFoundException on every other device type. The number is cast to uint before the
        /// comparison with 0.
        /// </summary>
        public bool IsUzemenKivul { get { return ((uint)((ParameterNumber)this[ParameterNamePC.UZEMEN_KIVUL]).GetValue() > 0); } }
        /// <summary>
        /// PF_UZEMEN_KIVUL exists only in the TotemOszlop and ZonaVezerlo sets. The CheckBox value
        /// goes through the same uint cast as above.
        /// </summary>
        public bool IsPFUzemenKivul { get { return ((uint)((ParameterNumber)this[ParameterNamePC.PF_UZEMEN_KIVUL]).GetValue() > 0); } }
        /// <summary>
        /// The unit depends on the device type. Several _init methods switch this parameter's label
        /// to the millisecond form and set a new value, so RFIDTerminal returns 5000 while
        /// AtfolyasMero keeps the created "30". Types that never create it, such as Kullancs,
        /// Patrol or the KisNode weather set, throw here.
        /// </summary>
        public uint StatuszLekerdezesPeriodusIdo { get { return (uint)((ParameterNumber)this[ParameterNamePC.STATUSZ_KERDEZES_LOGIKA_PERIODUSIDO]).GetValue(); } }
        /// <summary>
        /// Created only for AtfolyasMero, with default "1" and range arguments 1 and 256.
        /// </summary>
        public uint HomersekletOszto { get { return (uint)((ParameterNumber)this[ParameterNamePC.HOMERSEKLETOSZTO]).GetValue(); } }
        /// <summary>
        /// Returns the stored number of the two-option ComboBox built by _createNaploIdoForras,
        /// default 0. It exists for MultiRFIDReader, RFIDTerminal, the RFIDReader4 and 4Pin
        /// variants, and MunkaidoTerminal.
        /// </summary>
        public uint NaploIdoForras { get { return (uint)((ParameterNumber)this[ParameterNamePC.NAPLO_IDO_FORRAS]).GetValue(); } }
        /// <summary>
        /// Reads only the flag; the four coordinate strings attached to it are separate entries.
        /// The flag exists in the Kullancs, EKullancs, Kullancs2, Patrol, Kullancs3,
        /// TalsaTixWeatherStation and TalsaTixWeatherStationBazis sets.
        /// </summary>
        public bool IsTeruletfigyeles { get { return ((ParameterNumber)this[ParameterNamePC.IS_TERULETFIGYELES]).GetValue() > 0; } }
        /// <summary>
        /// The flags from here to IsFelborultRiasztas are created as ParameterErtesites and read
        /// through a cast to ParameterNumber. Mozgas, Tapfeszultseg, Hivas, Gomb, Szabotazs and
        /// Felborult appear in both the Kullancs3 and TalsaTixWeatherStation sets.
        /// </summary>
        public bool IsMozgasRiasztas { get { return ((ParameterNumber)this[ParameterNamePC.IS_MOZGAS_RIASZTAS]).GetValue() > 0; } }
        public bool IsTapfeszultsegRiasztas { get { return ((ParameterNumber)this[ParameterNamePC.IS_TAPFESZULTSEG_RIASZTAS]).GetValue() > 0; } }
        public bool IsHivasRiasztas { get { return ((ParameterNumber)this[ParameterNamePC.IS_HIVAS_RIASZTAS]).GetValue() > 0; } }
        public bool IsGombRiasztas { get { return ((ParameterNumber)this[ParameterNamePC.IS_GOMB_RIASZTAS]).GetValue() > 0; } }
        /// <summary>
        /// The Gyujtas flag is created only by _initKullancs3Parameters.
        /// </summary>
        public bool IsGyujtasRiasztas { get { return ((ParameterNumber)this[ParameterNamePC.IS_GYUJTAS_RIASZTAS]).GetValue() > 0; } }
        /// <summary>
        /// The most widely created flag of this group: Kullancs3, TalsaTixWeatherStation and the
        /// Bazis, RTKBazis, KisNode and NagyNode weather sets all create it.
        /// </summary>
        public bool IsFenyerzekeloRiasztas { get { return ((ParameterNumber)this[ParameterNamePC.IS_FENYERZEKELO_RIASZTAS]).GetValue() > 0; } }
        public bool IsSzabotazsRiasztas { get { return ((ParameterNumber)this[ParameterNamePC.IS_SZABOTAZS_RIASZTAS]).GetValue() > 0; } }
        /// <summary>
        /// Like Gyujtas, the SebessegHatar flag exists only in the Kullancs3 set.
        /// </summary>
        public bool IsSebessegHatarRiasztas { get { return ((ParameterNumber)this[ParameterNamePC.IS_SEBESSEG_HATAR_RIASZTAS]).GetValue() > 0; } }
        public bool IsFelborultRiasztas { get { return ((ParameterNumber)this[ParameterNamePC.IS_FELBORULT_RIASZTAS]).GetValue() > 0; } }
        /// <summary>
        /// KULSO_ANTENNA is a two-option Byte ComboBox with default "0", so an untouched set reads
        /// false. Only Kullancs3 creates it.
        /// </summary>
        public bool IsKulsoAntenna { get { return ((ParameterNumber)this[ParameterNamePC.KULSO_ANTENNA]).GetValue() > 0; } }
        /// <summary>
        /// Only _initPatrolParameters creates the watchdog flag, so this throws on every other
        /// type.
        /// </summary>
        public bool IsWatchdogRiasztas { get { return ((ParameterNumber)this[ParameterNamePC.IS_WATCHDOG_RIASZTAS]).GetValue() > 0; } }
        /// <summary>
        /// The flags from HoPara through Szelirany are created only by
        /// _initTalsaTixWeatherStationParameters.
        /// </summary>
        public bool IsHoParaRiasztas { get { return ((ParameterNumber)this[ParameterNamePC.IS_HO_PARA_RIASZTAS]).GetValue() > 0; } }
        public bool IsNyomasRiasztas { get { return ((ParameterNumber)this[ParameterNamePC.IS_NYOMAS_RIASZTAS]).GetValue() > 0; } }
        public bool IsTalajnedvesseg1Riasztas { get { return ((ParameterNumber)this[ParameterNamePC.IS_TALAJNEDVESSEG_1_RIASZTAS]).GetValue() > 0; } }
        public bool IsTalajnedvesseg2Riasztas { get { return ((ParameterNumber)this[ParameterNamePC.IS_TALAJNEDVESSEG_2_RIASZTAS]).GetValue() > 0; } }
        public bool IsTalajnedvesseg3Riasztas { get { return ((ParameterNumber)this[ParameterNamePC.IS_TALAJNEDVESSEG_3_RIASZTAS]).GetValue() > 0; } }
        public bool IsPiranometerRiasztas { get { return ((ParameterNumber)this[ParameterNamePC.IS_PIRANOMETER_RIASZTAS]).GetValue() > 0; } }
        public bool IsLevelRiasztas { get { return ((ParameterNumber)this[ParameterNamePC.IS_LEVEL_RIASZTAS]).GetValue() > 0; } }
        public bool IsCsapadekRiasztas { get { return ((ParameterNumber)this[ParameterNamePC.IS_CSAPADEK_RIASZTAS]).GetValue() > 0; } }
        public bool IsSzelsebessegRiasztas { get { return ((ParameterNumber)this[ParameterNamePC.IS_SZELSEBESSEG_RIASZTAS]).GetValue() > 0; } }
        public bool IsSzeliranyRiasztas { get { return ((ParameterNumber)this[ParameterNamePC.IS_SZELIRANY_RIASZTAS]).GetValue() > 0; } }
        /// <summary>
        /// IS_HO_RIASZTAS is created by _createIsTalajhomersekletRiasztas, whose method name
        /// differs from the key. It too exists only in the TalsaTixWeatherStation set.
        /// </summary>
        public bool IsHoRiasztas { get { return ((ParameterNumber)this[ParameterNamePC.IS_HO_RIASZTAS]).GetValue() > 0; } }
        /// <summary>
        /// AllomasDoles exists in the TalsaTixWeatherStation, Bazis, RTKBazis, KisNode and NagyNode
        /// sets.
        /// </summary>
        public bool IsAllomasDolesRiasztas { get { return ((ParameterNumber)this[ParameterNamePC.IS_ALLOMAS_DOLES_RIASZTAS]).GetValue() > 0; } }
        /// <summary>
        /// Created for the Bazis, KisNode and NagyNode weather sets.
        /// </summary>
        public bool IsSzenzorHibaRiasztas { get { return ((ParameterNumber)this[ParameterNamePC.IS_SZENZOR_HIBA_RIASZTAS]).GetValue() > 0; } }
        /// <summary>
        /// Only the Bazis set creates IS_FAGYAS_RIASZTAS.
        /// </summary>
        public bool IsFagyasRiasztas { get { return ((ParameterNumber)this[ParameterNamePC.IS_FAGYAS_RIASZTAS]).GetValue() > 0; } }
        /// <summary>
        /// Default "600" from its create method; none of the _init methods that create it change
        /// the value.
        /// </summary>
        public uint DatumIdoPontositasPeriodusIdo { get { return (uint)((ParameterNumber)this[ParameterNamePC.DATUM_IDO_PONTOSITAS_PERIODUSIDO]).GetValue(); } }
        /// <summary>
        /// Created with default "300", but every _init method that creates it then overrides the
        /// value: RTKSentinelRemoteCan sets "0", while the weather sets, GsmAtjelzo and
        /// TalsaTixBSSD set "60".
        /// </summary>
        public uint PingLogicPeriodusIdo { get { return (uint)((ParameterNumber)this[ParameterNamePC.PING_LOGIC_PERIODUSIDO]).GetValue(); } }
        /// <summary>
        /// Created only for WEATHER_STATION, with default "50"; the value passes through a uint
        /// cast.
        /// </summary>
        public uint EsoKalibracio { get { return (uint)((ParameterNumber)this[ParameterNamePC.ESO_KALIBRACIO]).GetValue(); } }
        /// <summary>
        /// GPS_SZELESSEG is stored as a ParameterString, not a ParameterNumber, so the text is
        /// parsed here instead of calling GetValue. It exists for WEATHER_STATION, Bazis, RTKBazis,
        /// KisNode, NagyNode and CALNETIAMeteorologia; on other types the indexer throws before any
        /// parsing starts.
        /// </summary>
        public double GPSSzelesseg {
            get
            {
                // Starting at 0 is not what makes a failed parse return 0; TryParse itself writes
                // 0 to x whenever it fails.
                double x = 0;
                // Commas are turned into points before parsing, and the parse uses the invariant
                // culture. Both "46.2717633" and "46,2717633" read as 46.2717633 under any
                // culture.
                double.TryParse(this[ParameterNamePC.GPS_SZELESSEG].Value.Replace(",", "."), NumberStyles.Float, CultureInfo.InvariantCulture, out x);
                // A grouped number such as "1,234.5" becomes "1.234.5" after the replacement,
                // fails to parse and yields 0. An empty stored text also yields 0.
                return x;
            }
        }
        /// <summary>
        /// Parsed the same way as GPSSzelesseg. It returns 0 when parsing fails.
        /// </summary>
        public double GPSHosszusag
        {
            get
            {
                double x = 0;
                // Same comma-to-point replacement and invariant-culture parse as the latitude above.
                double.TryParse(this[ParameterNamePC.GPS_HOSSZUSAG].Value.Replace(",", "."), NumberStyles.Float, CultureInfo.InvariantCulture, out x);
                // Worked example: a stored "20,15771" becomes "20.15771" and returns 20.15771.
                return x;
            }
        }
        /// <summary>
        /// The sixteen input flags, the DS temperature flags, the SHT flags, and the door, ping,
        /// charge and power flags are only created for TalsaTixBSSD. On any other device type these
        /// properties throw KeyNotFoundException.
        /// </summary>
        public bool IsInputAlert1 { get { return ((ParameterNumber)this[ParameterNamePC.IS_INPUT_1_ALERT]).GetValue() > 0; } }
        /// <summary>
        /// Each IsInputAlertN reads the flag for input N. The sixteen matching creators each pass a
        /// single code, 791 for input 1, rising by one to 806 for input 16.
        /// </summary>
        public bool IsInputAlert2 { get { return ((ParameterNumber)this[ParameterNamePC.IS_INPUT_2_ALERT]).GetValue() > 0; } }
        public bool IsInputAlert3 { get { return ((ParameterNumber)this[ParameterNamePC.IS_INPUT_3_ALERT]).GetValue() > 0; } }
        public bool IsInputAlert4 { get { return ((ParameterNumber)this[ParameterNamePC.IS_INPUT_4_ALERT]).GetValue() > 0; } }
        public bool IsInputAlert5 { get { return ((ParameterNumber)this[ParameterNamePC.IS_INPUT_5_ALERT]).GetValue() > 0; } }
        public bool IsInputAlert6 { get { return ((ParameterNumber)this[ParameterNamePC.IS_INPUT_6_ALERT]).GetValue() > 0; } }
        public bool IsInputAlert7 { get { return ((ParameterNumber)this[ParameterNamePC.IS_INPUT_7_ALERT]).GetValue() > 0; } }
        public bool IsInputAlert8 { get { return ((ParameterNumber)this[ParameterNamePC.IS_INPUT_8_ALERT]).GetValue() > 0; } }
        public bool IsInputAlert9 { get { return ((ParameterNumber)this[ParameterNamePC.IS_INPUT_9_ALERT]).GetValue() > 0; } }
        public bool IsInputAlert10 { get { return ((ParameterNumber)this[ParameterNamePC.IS_INPUT_10_ALERT]).GetValue() > 0; } }
        public bool IsInputAlert11 { get { return ((ParameterNumber)this[ParameterNamePC.IS_INPUT_11_ALERT]).GetValue() > 0; } }
        public bool IsInputAlert12 { get { return ((ParameterNumber)this[ParameterNamePC.IS_INPUT_12_ALERT]).GetValue() > 0; } }
        public bool IsInputAlert13 { get { return ((ParameterNumber)this[ParameterNamePC.IS_INPUT_13_ALERT]).GetValue() > 0; } }
        public bool IsInputAlert14 { get { return ((ParameterNumber)this[ParameterNamePC.IS_INPUT_14_ALERT]).GetValue() > 0; } }
        public bool IsInputAlert15 { get { return ((ParameterNumber)this[ParameterNamePC.IS_INPUT_15_ALERT]).GetValue() > 0; } }
        public bool IsInputAlert16 { get { return ((ParameterNumber)this[ParameterNamePC.IS_INPUT_16_ALERT]).GetValue() > 0; } }
        /// <summary>
        /// The DS temperature flags continue the same run of single codes, from 807 for sensor 1 to
        /// 822 for sensor 16.
        /// </summary>
        public bool IsDsTempAlert1 { get { return ((ParameterNumber)this[ParameterNamePC.IS_DS_TEMP_1_ALERT]).GetValue() > 0; } }
        public bool IsDsTempAlert2 { get { return ((ParameterNumber)this[ParameterNamePC.IS_DS_TEMP_2_ALERT]).GetValue() > 0; } }
        public bool IsDsTempAlert3 { get { return ((ParameterNumber)this[ParameterNamePC.IS_DS_TEMP_3_ALERT]).GetValue() > 0; } }
        public bool IsDsTempAlert4 { get { return ((ParameterNumber)this[ParameterNamePC.IS_DS_TEMP_4_ALERT]).GetValue() > 0; } }
        public bool IsDsTempAlert5 { get { return ((ParameterNumber)this[ParameterNamePC.IS_DS_TEMP_5_ALERT]).GetValue() > 0; } }
        public bool IsDsTempAlert6 { get { return ((ParameterNumber)this[ParameterNamePC.IS_DS_TEMP_6_ALERT]).GetValue() > 0; } }
        public bool IsDsTempAlert7 { get { return ((ParameterNumber)this[ParameterNamePC.IS_DS_TEMP_7_ALERT]).GetValue() > 0; } }
        public bool IsDsTempAlert8 { get { return ((ParameterNumber)this[ParameterNamePC.IS_DS_TEMP_8_ALERT]).GetValue() > 0; } }
        public bool IsDsTempAlert9 { get { return ((ParameterNumber)this[ParameterNamePC.IS_DS_TEMP_9_ALERT]).GetValue() > 0; } }
        public bool IsDsTempAlert10 { get { return ((ParameterNumber)this[ParameterNamePC.IS_DS_TEMP_10_ALERT]).GetValue() > 0; } }
        public bool IsDsTempAlert11 { get { return ((ParameterNumber)this[ParameterNamePC.IS_DS_TEMP_11_ALERT]).GetValue() > 0; } }
        public bool IsDsTempAlert12 { get { return ((ParameterNumber)this[ParameterNamePC.IS_DS_TEMP_12_ALERT]).GetValue() > 0; } }
        public bool IsDsTempAlert13 { get { return ((ParameterNumber)this[ParameterNamePC.IS_DS_TEMP_13_ALERT]).GetValue() > 0; } }
        public bool IsDsTempAlert14 { get { return ((ParameterNumber)this[ParameterNamePC.IS_DS_TEMP_14_ALERT]).GetValue() > 0; } }
        public bool IsDsTempAlert15 { get { return ((ParameterNumber)this[ParameterNamePC.IS_DS_TEMP_15_ALERT]).GetValue() > 0; } }
        public bool IsDsTempAlert16 { get { return ((ParameterNumber)this[ParameterNamePC.IS_DS_TEMP_16_ALERT]).GetValue() > 0; } }
        /// <summary>
        /// The SHT flags use codes 823 to 826, and the door, ping, charge and power flags use 827
        /// to 830. Together the TalsaTixBSSD flags cover the unbroken run 791 to 830.
        /// </summary>
        public bool IsShtHumAlert1 { get { return ((ParameterNumber)this[ParameterNamePC.IS_SHT_HUM_1_ALERT]).GetValue() > 0; } }
        public bool IsShtHumAlert2 { get { return ((ParameterNumber)this[ParameterNamePC.IS_SHT_HUM_2_ALERT]).GetValue() > 0; } }
        public bool IsShtTempAlert1 { get { return ((ParameterNumber)this[ParameterNamePC.IS_SHT_TEMP_1_ALERT]).GetValue() > 0; } }
        public bool IsShtTempAlert2 { get { return ((ParameterNumber)this[ParameterNamePC.IS_SHT_TEMP_2_ALERT]).GetValue() > 0; } }
        public bool IsDoorAlert { get { return ((ParameterNumber)this[ParameterNamePC.IS_DOOR_ALERT]).GetValue() > 0; } }
        public bool IsPingAlert { get { return ((ParameterNumber)this[ParameterNamePC.IS_PING_ALERT]).GetValue() > 0; } }
        public bool IsChargeErrorAlert { get { return ((ParameterNumber)this[ParameterNamePC.IS_CHARGE_ERROR_ALERT]).GetValue() > 0; } }
        public bool IsPowerErrorAlert { get { return ((ParameterNumber)this[ParameterNamePC.IS_POWER_ERROR_ALERT]).GetValue() > 0; } }


        /// <summary>
        /// Looks a parameter up by the enum member's name in the inherited DictParameters, which is
        /// how every typed property above reads its value.
        /// </summary>
        public AParameter this[ParameterNamePC dpn]
        {
            // Throws KeyNotFoundException when the current device type never created that name;
            // there is no fallback value.
            get { return base.DictParameters[dpn.ToString()]; }
            // Adds the entry if the key is missing and replaces it otherwise. Both copy paths
            // rebuild keys from DBName, so an object stored under a key that differs from its own
            // DBName ends up under its DBName in any copy.
            set { base.DictParameters[dpn.ToString()] = value; }
        }

        /// <summary>
        /// Gives the same result as the copy constructor, but starts from an empty instance. The
        /// return type is IParameters, so callers who need the typed properties must cast the
        /// result back to ParametersPC.
        /// </summary>
        public override IParameters Copy()
        {
            ParametersPC p = new ParametersPC();
            // Replaces the dictionary the parameterless constructor just made; the new keys are
            // the values' DBNames, not the source's keys.
            p.DictParameters = new Dictionary<string, AParameter>();
            foreach (AParameter par in this.DictParameters.Values)
            {
                // Each entry is the parameter's own Copy(), so the result does not share
                // dictionary values with this instance.
                p.DictParameters.Add(par.DBName, par.Copy());
            }
            p.ListAzonosErtekuParameterek = new List<AParameter>();
            // Entries are mapped to the new copies by DBName, so an object that is shared between
            // list and dictionary here is also shared in the result. A list entry with no matching
            // copy throws KeyNotFoundException.
            foreach (AParameter azonosertSzu in this.ListAzonosErtekuParameterek)
            {
                p.ListAzonosErtekuParameterek.Add(p.DictParameters[azonosertSzu.DBName]);
            }
            return p;
        }

        /// <summary>
        /// Creates the offline notification flag with default "0" and a two-code list, registers
        /// it, and returns it so the caller can hide it. The group is set after Add; the dictionary
        /// holds this same object, so the change still shows in the set.
        /// </summary>
        private AParameter _createIsRiasztasHaOffline()
        {
            AParameter p = new ParameterErtesites(DictParametersPC[ParameterNamePC.IS_RIASZTAS_HA_OFFLINE], (byte)ParameterNamePC.IS_RIASZTAS_HA_OFFLINE, "0", "Értesítés küldése, ha nincs csatlakozva az eszköz", "", true, new List<int> { 500, 501 });
            this.DictParameters.Add(p.DBName, p);
            p.ParameterGroup = 2; //Opcionális paraméterek
            return p;
        }

        private AParameter _createRiasztasHaOfflineHatarido()
        {
            // Default "60" with range arguments 60 and UInt32.MaxValue, so the default sits
            // exactly on the lower range argument. It is returned so that most _init methods can
            // hide it.
            AParameter par = new ParameterNumber(DictParametersPC[ParameterNamePC.RIASZTAS_HA_OFFLINE_HATARIDO], (byte)ParameterNamePC.RIASZTAS_HA_OFFLINE_HATARIDO, "60", ParameterType.UInt32, "Értesítés küldés határideje [másodperc]", "Ha ennyi másodpercig nincs csatlakozva az eszköz, akkor küld a rendszer értesítést", VisualType.NumBox, true, 60, UInt32.MaxValue);
            this.DictParameters.Add(par.DBName, par);
            par.ParameterGroup = 3; //Kommunikáció
            return par;
        }

        /// <summary>
        /// UZEMEN_KIVUL here and PF_UZEMEN_KIVUL below share label and CheckBox type and differ
        /// only in name and in the boolean argument, true here and false for PF. Neither method
        /// returns its parameter, so callers cannot adjust it after creation.
        /// </summary>
        private void _createUzemenKivul()
        {
            AParameter par = new ParameterNumber(DictParametersPC[ParameterNamePC.UZEMEN_KIVUL], (byte)ParameterNamePC.UZEMEN_KIVUL, "0", ParameterType.UInt32, "Eszköz üzemen kívül helyezése", "", VisualType.CheckBox, true);
            this.DictParameters.Add(par.DBName, par);
        }

        private void _createPFUzemenKivul()
        {
            AParameter par = new ParameterNumber(DictParametersPC[ParameterNamePC.PF_UZEMEN_KIVUL], (byte)ParameterNamePC.PF_UZEMEN_KIVUL, "0", ParameterType.UInt32, "Eszköz üzemen kívül helyezése", "", VisualType.CheckBox, false);
            this.DictParameters.Add(par.DBName, par);
        }
        
        /// <summary>
        /// Default "30" with range arguments 0 and UInt32.MaxValue. It is returned because many
        /// _init methods relabel it, lower MaxValue or replace Value right after creation, so the
        /// created default survives only for some types.
        /// </summary>
        private AParameter _createStatuszKerdezesLogikaPeriodusido()
        {
            AParameter par = new ParameterNumber(DictParametersPC[ParameterNamePC.STATUSZ_KERDEZES_LOGIKA_PERIODUSIDO], (byte)ParameterNamePC.STATUSZ_KERDEZES_LOGIKA_PERIODUSIDO, "30", ParameterType.UInt32, "Státusz lekérdezés periódusideje [másodperc]", "", VisualType.NumBox, true, 0, UInt32.MaxValue);
            this.DictParameters.Add(par.DBName, par);
            return par;
        }

        /// <summary>
        /// Range arguments 1 and 256 with default "1"; AtfolyasMero is the only caller.
        /// </summary>
        private void _createHomersekletoszto()
        {
            AParameter par = new ParameterNumber(DictParametersPC[ParameterNamePC.HOMERSEKLETOSZTO], (byte)ParameterNamePC.HOMERSEKLETOSZTO, "1", ParameterType.UInt32, "Hőmérséklet osztó", "", VisualType.NumBox, true, 1, 256);
            this.DictParameters.Add(par.DBName, par);
        }

        /// <summary>
        /// A ComboBox whose two options are passed as a List&lt;string&gt;, with default "0". The
        /// long description is built by concatenating two string literals.
        /// </summary>
        private void _createNaploIdoForras()
        {
            AParameter par = new ParameterNumber(DictParametersPC[ParameterNamePC.NAPLO_IDO_FORRAS], (byte)ParameterNamePC.NAPLO_IDO_FORRAS, "0", ParameterType.UInt32, "Esemény idejének forrása", "Ha az eszköz van kiválasztva, akkor az eszköz óraja szerint kerül az esemény az adatbázisba. " +
                "Ha a szerver van kiválasztva, akkor a szerver órája szerint kerül az esemény az adatbázisba", VisualType.ComboBox, true, new List<string> { "Eszköz", "Szerver" });
            this.DictParameters.Add(par.DBName, par);
        }

        /// <summary>
        /// Must run before any of the four coordinate creators, because each of them looks this
        /// flag up by name and appends itself to its ListParameters. Calling one of them first
        /// throws KeyNotFoundException.
        /// </summary>
        private void _createIsTeruletfigyeles()
        {
            AParameter p = new ParameterErtesites(DictParametersPC[ParameterNamePC.IS_TERULETFIGYELES], (byte)ParameterNamePC.IS_TERULETFIGYELES, "0", "Terület figyelés", "", true, new List<int> { 258, 259 });
            p.ParameterGroup = 2; //Opcionális paraméterek
            this.DictParameters.Add(p.DBName, p);
        }

        /// <summary>
        /// Stores a coordinate as a ParameterString with default text "0.0" and 32 as its final
        /// argument. The same object is put both into DictParameters and into the
        /// IS_TERULETFIGYELES notification's ListParameters.
        /// </summary>
        private void _createTeruletfigyelesKoordinata1Szelesseg()
        {
            AParameter p = new ParameterString(DictParametersPC[ParameterNamePC.TERULETFIGYELES_KOORDINATA_1_SZELESSEG], (byte)ParameterNamePC.TERULETFIGYELES_KOORDINATA_1_SZELESSEG, "0.0", "Terület 1. szélesség koordinátája", "A téglalap alakú terület 1. szélesség koordinátája (pl: 46.252994)", VisualType.TextBox, true, 32);
            this.DictParameters.Add(p.DBName, p);
            // Setting the group after Add and before the append is safe in either order, since the
            // dictionary and the list both hold this one object.
            p.ParameterGroup = 3; //Kommunikáció
            ((ParameterErtesites)this[ParameterNamePC.IS_TERULETFIGYELES]).ListParameters.Add(p);
        }

        /// <summary>
        /// The remaining three coordinate creators repeat this pattern. The order in which an _init
        /// method calls them decides their order in the flag's ListParameters; every caller uses
        /// 1-latitude, 1-longitude, 2-latitude, 2-longitude.
        /// </summary>
        private void _createTeruletfigyelesKoordinata1Hosszusag()
        {
            AParameter p = new ParameterString(DictParametersPC[ParameterNamePC.TERULETFIGYELES_KOORDINATA_1_HOSSZUSAG], (byte)ParameterNamePC.TERULETFIGYELES_KOORDINATA_1_HOSSZUSAG, "0.0", "Terület 1. hosszúság koordinátája", "A téglalap alakú terület 1. hosszúság koordinátája (pl: 21.141467)", VisualType.TextBox, true, 32);
            this.DictParameters.Add(p.DBName, p);
            p.ParameterGroup = 3; //Kommunikáció
            ((ParameterErtesites)this[ParameterNamePC.IS_TERULETFIGYELES]).ListParameters.Add(p);
        }

        /// <summary>
        /// Coordinate 2's description carries the same example number as coordinate 1's, so only
        /// the name and label tell the two corners apart.
        /// </summary>
        private void _createTeruletfigyelesKoordinata2Szelesseg()
        {
            AParameter p = new ParameterString(DictParametersPC[ParameterNamePC.TERULETFIGYELES_KOORDINATA_2_SZELESSEG], (byte)ParameterNamePC.TERULETFIGYELES_KOORDINATA_2_SZELESSEG, "0.0", "Terület 2. szélesség koordinátája", "A téglalap alakú terület 2. szélesség koordinátája (pl: 46.252994)", VisualType.TextBox, true, 32);
            this.DictParameters.Add(p.DBName, p);
            p.ParameterGroup = 3; //Kommunikáció
            ((ParameterErtesites)this[ParameterNamePC.IS_TERULETFIGYELES]).ListParameters.Add(p);
        }

        private void _createTeruletfigyelesKoordinata2Hosszusag()
        {
            AParameter p = new ParameterString(DictParametersPC[ParameterNamePC.TERULETFIGYELES_KOORDINATA_2_HOSSZUSAG], (byte)ParameterNamePC.TERULETFIGYELES_KOORDINATA_2_HOSSZUSAG, "0.0", "Terület 2. hosszúság koordinátája", "A téglalap alakú terület 2. hosszúság koordinátája (pl: 21.141467)", VisualType.TextBox, true, 32);
            this.DictParameters.Add(p.DBName, p);
            p.ParameterGroup = 3; //Kommunikáció
            ((ParameterErtesites)this[ParameterNamePC.IS_TERULETFIGYELES]).ListParameters.Add(p);
        }

        /// <summary>
        /// Public, unlike most creators, so outside code can call it too. A second call on the same
        /// instance throws ArgumentException from Dictionary.Add, because the DBName is already a
        /// key. It is returned so the caller can hide it, as most _init methods do.
        /// </summary>
        public AParameter _createKuldottSMSDarab()
        {
            AParameter par = new ParameterNumber(DictParametersPC[ParameterNamePC.KULDOTT_SMS_DARAB], (byte)ParameterNamePC.KULDOTT_SMS_DARAB, "0", ParameterType.UInt32, "Küldött SMS-ek száma szerverről", "Ennyi SMS-t küldött a szerver ezzel az eszközzel kapcsolatban", VisualType.TextBox, true);
            this.DictParameters.Add(par.DBName, par);
            par.IsEditable = false;
            par.ParameterGroup = 8; //Szoftver paraméterek
            return par;
        }

        /// <summary>
        /// Range arguments 0 and 100 with default "0". Kullancs, Kullancs2, Kullancs3 and
        /// ProcesszFigyelo leave it visible; the other types hide it.
        /// </summary>
        public AParameter _createKuldottSMSHatar()
        {
            AParameter par = new ParameterNumber(DictParametersPC[ParameterNamePC.KULDOTT_SMS_HATAR], (byte)ParameterNamePC.KULDOTT_SMS_HATAR, "0", ParameterType.UInt32, "Küldött SMS-ek felső határa szerverről", "Maximum ennyi SMS-t küld a szerver egy hónapban ezzel az eszközzel kapcsolatban", VisualType.TextBox, true, 0, 100);
            this.DictParameters.Add(par.DBName, par);
            par.ParameterGroup = 8; //Szoftver paraméterek
            return par;
        }

        /// <summary>
        /// The option list comes from Kullancs3Template.GetKullancs3TemplateNevLista(), which is
        /// called each time this method runs. The parameter is created disabled, and
        /// _initKullancs3Parameters also hides it through the returned object.
        /// </summary>
        public AParameter _createKullancs3Template()
        {
            AParameter par = new ParameterNumber(DictParametersPC[ParameterNamePC.K3_TEMPLATE], (byte)ParameterNamePC.K3_TEMPLATE, "0", ParameterType.UInt16, "Template", "", VisualType.ComboBox, true, Kullancs3Template.GetKullancs3TemplateNevLista());
            this.DictParameters.Add(par.DBName, par);
            par.IsEnabled = false;
            par.ParameterGroup = 8; //Szoftver paraméterek
            return par;
        }

        /// <summary>
        /// The notification creators from here to _createIsFelborultRiasztas share one shape: a
        /// ParameterErtesites with default "0", a true boolean, and a two-element int list as the
        /// last argument. They return nothing, so callers cannot hide or relabel them.
        /// </summary>
        private void _createIsMozgasRiasztas()
        {
            AParameter p = new ParameterErtesites(DictParametersPC[ParameterNamePC.IS_MOZGAS_RIASZTAS], (byte)ParameterNamePC.IS_MOZGAS_RIASZTAS, "0", "Mozgás riasztás", "", true, new List<int> { 508, 509 });
            p.ParameterGroup = 2; //Opcionális paraméterek
            this.DictParameters.Add(p.DBName, p);
        }

        private void _createIsTapfeszultsegRiasztas()
        {
            // Used by Kullancs3 and TalsaTixWeatherStation, like the Mozgas flag above.
            AParameter p = new ParameterErtesites(DictParametersPC[ParameterNamePC.IS_TAPFESZULTSEG_RIASZTAS], (byte)ParameterNamePC.IS_TAPFESZULTSEG_RIASZTAS, "0", "Tápfeszültség riasztás", "", true, new List<int> { 526, 527 });
            p.ParameterGroup = 2; //Opcionális paraméterek
            this.DictParameters.Add(p.DBName, p);
        }

        private void _createIsHivasRiasztas()
        {
            AParameter p = new ParameterErtesites(DictParametersPC[ParameterNamePC.IS_HIVAS_RIASZTAS], (byte)ParameterNamePC.IS_HIVAS_RIASZTAS, "0", "Hívás riasztás bekapcsolása", "", true, new List<int> { 512, 513 });
            p.ParameterGroup = 2; //Opcionális paraméterek
            this.DictParameters.Add(p.DBName, p);
        }

        private void _createIsGombRiasztas()
        {
            AParameter p = new ParameterErtesites(DictParametersPC[ParameterNamePC.IS_GOMB_RIASZTAS], (byte)ParameterNamePC.IS_GOMB_RIASZTAS, "0", "Gomb riasztás bekapcsolása", "", true, new List<int> { 504, 505 });
            p.ParameterGroup = 2; //Opcionális paraméterek
            this.DictParameters.Add(p.DBName, p);
        }

        private void _createIsGyujtasRiasztas()
        {
            // Only Kullancs3 calls this creator.
            AParameter p = new ParameterErtesites(DictParametersPC[ParameterNamePC.IS_GYUJTAS_RIASZTAS], (byte)ParameterNamePC.IS_GYUJTAS_RIASZTAS, "0", "Gyújtás riasztás bekapcsolása", "", true, new List<int> { 514, 515 });
            p.ParameterGroup = 2; //Opcionális paraméterek
            this.DictParameters.Add(p.DBName, p);
        }

        private void _createIsFenyerzekeloRiasztas()
        {
            AParameter p = new ParameterErtesites(DictParametersPC[ParameterNamePC.IS_FENYERZEKELO_RIASZTAS], (byte)ParameterNamePC.IS_FENYERZEKELO_RIASZTAS, "0", "Fényérzékelő riasztás", "", true, new List<int> { 516, 517 });
            p.ParameterGroup = 2; //Opcionális paraméterek
            this.DictParameters.Add(p.DBName, p);
        }

        private void _createIsSzabotazsRiasztas()
        {
            AParameter p = new ParameterErtesites(DictParametersPC[ParameterNamePC.IS_SZABOTAZS_RIASZTAS], (byte)ParameterNamePC.IS_SZABOTAZS_RIASZTAS, "0", "Szabotázs riasztás bekapcsolása", "", true, new List<int> { 520, 521 });
            p.ParameterGroup = 2; //Opcionális paraméterek
            this.DictParameters.Add(p.DBName, p);
        }

        private void _createIsSebessegHatarRiasztas()
        {
            // Only Kullancs3 calls this creator, the same as for Gyujtas.
            AParameter p = new ParameterErtesites(DictParametersPC[ParameterNamePC.IS_SEBESSEG_HATAR_RIASZTAS], (byte)ParameterNamePC.IS_SEBESSEG_HATAR_RIASZTAS, "0", "Sebesség határ riasztás bekapcsolása", "", true, new List<int> { 522, 523 });
            p.ParameterGroup = 2; //Opcionális paraméterek
            this.DictParameters.Add(p.DBName, p);
        }

        private void _createIsFelborultRiasztas()
        {
            AParameter p = new ParameterErtesites(DictParametersPC[ParameterNamePC.IS_FELBORULT_RIASZTAS], (byte)ParameterNamePC.IS_FELBORULT_RIASZTAS, "0", "Felborult riasztás bekapcsolása", "", true, new List<int> { 524, 525 });
            p.ParameterGroup = 2; //Opcionális paraméterek
            this.DictParameters.Add(p.DBName, p);
        }

        /// <summary>
        /// The eighteen TEXT_ creators build ParameterString objects with a false boolean and 33 as
        /// the final argument. Each default is a short placeholder such as "J1" or "B4", and all
        /// eighteen leave ParameterGroup unset.
        /// </summary>
        private void _createText1H1()
        {
            AParameter par = new ParameterString(DictParametersPC[ParameterNamePC.TEXT_1_H1], (byte)ParameterNamePC.TEXT_1_H1, "Fejléc", "Fejléc szöveg", "", VisualType.TextBox, false, 33);
            this.DictParameters.Add(par.DBName, par);
        }

        private void _createText1J1()
        {
            AParameter par = new ParameterString(DictParametersPC[ParameterNamePC.TEXT_1_J1], (byte)ParameterNamePC.TEXT_1_J1, "J1", "Jobb 1 szöveg", "", VisualType.TextBox, false, 33);
            this.DictParameters.Add(par.DBName, par);
        }

        private void _createText1J2()
        {
            AParameter par = new ParameterString(DictParametersPC[ParameterNamePC.TEXT_1_J2], (byte)ParameterNamePC.TEXT_1_J2, "J2", "Jobb 2 szöveg", "", VisualType.TextBox, false, 33);
            this.DictParameters.Add(par.DBName, par);
        }

        private void _createText1J3()
        {
            AParameter par = new ParameterString(DictParametersPC[ParameterNamePC.TEXT_1_J3], (byte)ParameterNamePC.TEXT_1_J3, "J3", "Jobb 3 szöveg", "", VisualType.TextBox, false, 33);
            this.DictParameters.Add(par.DBName, par);
        }

        private void _createText1J4()
        {
            AParameter par = new ParameterString(DictParametersPC[ParameterNamePC.TEXT_1_J4], (byte)ParameterNamePC.TEXT_1_J4, "J4", "Jobb 4 szöveg", "", VisualType.TextBox, false, 33);
            this.DictParameters.Add(par.DBName, par);
        }

        private void _createText1B1()
        {
            AParameter par = new ParameterString(DictParametersPC[ParameterNamePC.TEXT_1_B1], (byte)ParameterNamePC.TEXT_1_B1, "B1", "Bal 1 szöveg", "", VisualType.TextBox, false, 33);
            this.DictParameters.Add(par.DBName, par);
        }

        private void _createText1B2()
        {
            AParameter par = new ParameterString(DictParametersPC[ParameterNamePC.TEXT_1_B2], (byte)ParameterNamePC.TEXT_1_B2, "B2", "Bal 2 szöveg", "", VisualType.TextBox, false, 33);
            this.DictParameters.Add(par.DBName, par);
        }

        private void _createText1B3()
        {
            AParameter par = new ParameterString(DictParametersPC[ParameterNamePC.TEXT_1_B3], (byte)ParameterNamePC.TEXT_1_B3, "B3", "Bal 3 szöveg", "", VisualType.TextBox, false, 33);
            this.DictParameters.Add(par.DBName, par);
        }

        private void _createText1B4()
        {
            AParameter par = new ParameterString(DictParametersPC[ParameterNamePC.TEXT_1_B4], (byte)ParameterNamePC.TEXT_1_B4, "B4", "Bal 4 szöveg", "", VisualType.TextBox, false, 33);
            this.DictParameters.Add(par.DBName, par);
        }

        /// <summary>
        /// The TEXT_2_ creators repeat the TEXT_1_ defaults exactly. Infopult creates all eighteen;
        /// RFIDTerminal and MunkaidoTerminal create only TEXT_1_H1 and TEXT_2_H1.
        /// </summary>
        private void _createText2H1()
        {
            AParameter par = new ParameterString(DictParametersPC[ParameterNamePC.TEXT_2_H1], (byte)ParameterNamePC.TEXT_2_H1, "Fejléc", "Fejléc szöveg", "", VisualType.TextBox, false, 33);
            this.DictParameters.Add(par.DBName, par);
        }

        private void _createText2J1()
        {
            AParameter par = new ParameterString(DictParametersPC[ParameterNamePC.TEXT_2_J1], (byte)ParameterNamePC.TEXT_2_J1, "J1", "Jobb 1 szöveg", "", VisualType.TextBox, false, 33);
            this.DictParameters.Add(par.DBName, par);
        }

        private void _createText2J2()
        {
            AParameter par = new ParameterString(DictParametersPC[ParameterNamePC.TEXT_2_J2], (byte)ParameterNamePC.TEXT_2_J2, "J2", "Jobb 2 szöveg", "", VisualType.TextBox, false, 33);
            this.DictParameters.Add(par.DBName, par);
        }

        private void _createText2J3()
        {
            AParameter par = new ParameterString(DictParametersPC[ParameterNamePC.TEXT_2_J3], (byte)ParameterNamePC.TEXT_2_J3, "J3", "Jobb 3 szöveg", "", VisualType.TextBox, false, 33);
            this.DictParameters.Add(par.DBName, par);
        }

        private void _createText2J4()
        {
            AParameter par = new ParameterString(DictParametersPC[ParameterNamePC.TEXT_2_J4], (byte)ParameterNamePC.TEXT_2_J4, "J4", "Jobb 4 szöveg", "", VisualType.TextBox, false, 33);
            this.DictParameters.Add(par.DBName, par);
        }

        private void _createText2B1()
        {
            AParameter par = new ParameterString(DictParametersPC[ParameterNamePC.TEXT_2_B1], (byte)ParameterNamePC.TEXT_2_B1, "B1", "Bal 1 szöveg", "", VisualType.TextBox, false, 33);
            this.DictParameters.Add(par.DBName, par);
        }

        private void _createText2B2()
        {
            AParameter par = new ParameterString(DictParametersPC[ParameterNamePC.TEXT_2_B2], (byte)ParameterNamePC.TEXT_2_B2, "B2", "Bal 2 szöveg", "", VisualType.TextBox, false, 33);
            this.DictParameters.Add(par.DBName, par);
        }

        private void _createText2B3()
        {
            AParameter par = new ParameterString(DictParametersPC[ParameterNamePC.TEXT_2_B3], (byte)ParameterNamePC.TEXT_2_B3, "B3", "Bal 3 szöveg", "", VisualType.TextBox, false, 33);
            this.DictParameters.Add(par.DBName, par);
        }

        private void _createText2B4()
        {
            AParameter par = new ParameterString(DictParametersPC[ParameterNamePC.TEXT_2_B4], (byte)ParameterNamePC.TEXT_2_B4, "B4", "Bal 4 szöveg", "", VisualType.TextBox, false, 33);
            this.DictParameters.Add(par.DBName, par);
        }

        /// <summary>
        /// The three LITER_KONVERZIO creators default to an empty string and pass 1000 as the final
        /// argument. Adagolo creates only the first of them, Infopult all three.
        /// </summary>
        private void _createLiterKonverzio1()
        {
            AParameter par = new ParameterString(DictParametersPC[ParameterNamePC.LITER_KONVERZIO_1], (byte)ParameterNamePC.LITER_KONVERZIO_1, "", "Liter konverzió", "", VisualType.TextBox, false, 1000);
            this.DictParameters.Add(par.DBName, par);
        }

        private void _createLiterKonverzio2()
        {
            AParameter par = new ParameterString(DictParametersPC[ParameterNamePC.LITER_KONVERZIO_2], (byte)ParameterNamePC.LITER_KONVERZIO_2, "", "Liter konverzió", "", VisualType.TextBox, false, 1000);
            this.DictParameters.Add(par.DBName, par);
        }

        private void _createLiterKonverzio3()
        {
            AParameter par = new ParameterString(DictParametersPC[ParameterNamePC.LITER_KONVERZIO_3], (byte)ParameterNamePC.LITER_KONVERZIO_3, "", "Liter konverzió", "", VisualType.TextBox, false, 1000);
            this.DictParameters.Add(par.DBName, par);
        }

        /// <summary>
        /// Default empty string, with 11 as the final argument; only Infopult creates it.
        /// </summary>
        private void _createMozdonyId()
        {
            AParameter par = new ParameterString(DictParametersPC[ParameterNamePC.MOZDONY_ID], (byte)ParameterNamePC.MOZDONY_ID, "", "Mozdony Id", "", VisualType.TextBox, false, 11);
            this.DictParameters.Add(par.DBName, par);
        }

        /// <summary>
        /// The MM_ Byte parameters below use range arguments 0 and 255, the full span of a byte,
        /// with default "0". They are returned, but no _init method uses the returned value.
        /// </summary>
        public AParameter _createMMLiter1()
        {
            AParameter par = new ParameterNumber(DictParametersPC[ParameterNamePC.MM_LITER_1], (byte)ParameterNamePC.MM_LITER_1, "0", ParameterType.Byte, "Liter 1", "", VisualType.TextBox, false, 0, 255);
            this.DictParameters.Add(par.DBName, par);
            return par;
        }

        public AParameter _createMMLiter2()
        {
            AParameter par = new ParameterNumber(DictParametersPC[ParameterNamePC.MM_LITER_2], (byte)ParameterNamePC.MM_LITER_2, "0", ParameterType.Byte, "Liter 2", "", VisualType.TextBox, false, 0, 255);
            this.DictParameters.Add(par.DBName, par);
            return par;
        }

        public AParameter _createMMLiter3()
        {
            AParameter par = new ParameterNumber(DictParametersPC[ParameterNamePC.MM_LITER_3], (byte)ParameterNamePC.MM_LITER_3, "0", ParameterType.Byte, "Liter 3", "", VisualType.TextBox, false, 0, 255);
            this.DictParameters.Add(par.DBName, par);
            return par;
        }

        public AParameter _createMMFordulatszam()
        {
            AParameter par = new ParameterNumber(DictParametersPC[ParameterNamePC.MM_FORDULATSZAM], (byte)ParameterNamePC.MM_FORDULATSZAM, "0", ParameterType.Byte, "Fordulatszám", "", VisualType.TextBox, false, 0, 255);
            this.DictParameters.Add(par.DBName, par);
            return par;
        }

        /// <summary>
        /// Default "100" as a UInt16, with range arguments 0 and UInt16.MaxValue (65535); only
        /// Infopult creates it.
        /// </summary>
        public AParameter _createFordulatszamSzorzo()
        {
            AParameter par = new ParameterNumber(DictParametersPC[ParameterNamePC.FORDULATSZAM_SZORZO], (byte)ParameterNamePC.FORDULATSZAM_SZORZO, "100", ParameterType.UInt16, "Fordulatszám szorzó", "", VisualType.TextBox, false, 0, UInt16.MaxValue);
            this.DictParameters.Add(par.DBName, par);
            return par;
        }

        public AParameter _createMMFekRPM()
        {
            AParameter par = new ParameterNumber(DictParametersPC[ParameterNamePC.MM_FEK_RPM], (byte)ParameterNamePC.MM_FEK_RPM, "0", ParameterType.Byte, "Fék fordulatszám", "", VisualType.TextBox, false, 0, 255);
            this.DictParameters.Add(par.DBName, par);
            return par;
        }

        public AParameter _createMMFekInput()
        {
            AParameter par = new ParameterNumber(DictParametersPC[ParameterNamePC.MM_FEK_INPUT], (byte)ParameterNamePC.MM_FEK_INPUT, "0", ParameterType.Byte, "Fék input", "", VisualType.TextBox, false, 0, 255);
            this.DictParameters.Add(par.DBName, par);
            return par;
        }

        public AParameter _createMMFekInputPol()
        {
            AParameter par = new ParameterNumber(DictParametersPC[ParameterNamePC.MM_FEK_INPUT_POL], (byte)ParameterNamePC.MM_FEK_INPUT_POL, "0", ParameterType.Byte, "Fék input polaritás", "", VisualType.TextBox, false, 0, 255);
            this.DictParameters.Add(par.DBName, par);
            return par;
        }

        /// <summary>
        /// The MM_TANKOLAS_JELZO pair and MM_FREKVENCIA below follow the same Byte pattern and are
        /// used only by Adagolo.
        /// </summary>
        public AParameter _createMMTankolasJelzoInput()
        {
            AParameter par = new ParameterNumber(DictParametersPC[ParameterNamePC.MM_TANKOLAS_JELZO_INPUT], (byte)ParameterNamePC.MM_TANKOLAS_JELZO_INPUT, "0", ParameterType.Byte, "Tankolás jelző input", "", VisualType.TextBox, false, 0, 255);
            this.DictParameters.Add(par.DBName, par);
            return par;
        }

        public AParameter _createMMTankolasJelzoInputPol()
        {
            AParameter par = new ParameterNumber(DictParametersPC[ParameterNamePC.MM_TANKOLAS_JELZO_INPUT_POL], (byte)ParameterNamePC.MM_TANKOLAS_JELZO_INPUT_POL, "0", ParameterType.Byte, "Tankolás jelző input polaritás", "", VisualType.TextBox, false, 0, 255);
            this.DictParameters.Add(par.DBName, par);
            return par;
        }

        public AParameter _createMMFrekvencia()
        {
            AParameter par = new ParameterNumber(DictParametersPC[ParameterNamePC.MM_FREKVENCIA], (byte)ParameterNamePC.MM_FREKVENCIA, "0", ParameterType.Byte, "Frekvencia", "", VisualType.TextBox, false, 0, 255);
            this.DictParameters.Add(par.DBName, par);
            return par;
        }

        /// <summary>
        /// A UInt16 with the full 0 to 65535 range, unlike the Byte-sized MM_ values above.
        /// </summary>
        public AParameter _createMMFekRPMLimit()
        {
            AParameter par = new ParameterNumber(DictParametersPC[ParameterNamePC.MM_FEK_RPM_LIMIT], (byte)ParameterNamePC.MM_FEK_RPM_LIMIT, "0", ParameterType.UInt16, "Fék fordulatszám határ", "", VisualType.TextBox, false, 0, UInt16.MaxValue);
            this.DictParameters.Add(par.DBName, par);
            return par;
        }

        /// <summary>
        /// Two options and Byte type, default "0". IsKulsoAntenna treats any positive stored value
        /// as true.
        /// </summary>
        private AParameter _createKulsoAntenna()
        {
            AParameter par = new ParameterNumber(DictParametersPC[ParameterNamePC.KULSO_ANTENNA], (byte)ParameterNamePC.KULSO_ANTENNA, "0", ParameterType.Byte, "Külső antenna", "", VisualType.ComboBox, true, new List<string> { "Nincs", "Van" });
            this.DictParameters.Add(par.DBName, par);
            par.ParameterGroup = 8; //Szoftver paraméterek
            return par;
        }

        /// <summary>
        /// A UInt32 NumBox with no range arguments; only RTKSentinelRemoteCan creates it.
        /// </summary>
        private AParameter _createDisplayPort()
        {
            AParameter par = new ParameterNumber(DictParametersPC[ParameterNamePC.DISPLAY_PORT], (byte)ParameterNamePC.DISPLAY_PORT, "0", ParameterType.UInt32, "Display port", "", VisualType.NumBox, true);
            this.DictParameters.Add(par.DBName, par);
            par.ParameterGroup = 8; //Szoftver paraméterek
            return par;
        }

        /// <summary>
        /// Each of the sixteen JOGCIM creators makes a UInt16 NumBox with default "1", a false
        /// boolean and no range arguments. Only RFIDTerminal and MunkaidoTerminal call them, always
        /// all sixteen in numeric order.
        /// </summary>
        private void _createJogcim1()
        {
            AParameter par = new ParameterNumber(DictParametersPC[ParameterNamePC.JOGCIM_1], (byte)ParameterNamePC.JOGCIM_1, "1", ParameterType.UInt16, "Jogcím 1", "", VisualType.NumBox, false);
            this.DictParameters.Add(par.DBName, par);
        }

        private void _createJogcim2()
        {
            AParameter par = new ParameterNumber(DictParametersPC[ParameterNamePC.JOGCIM_2], (byte)ParameterNamePC.JOGCIM_2, "1", ParameterType.UInt16, "Jogcím 2", "", VisualType.NumBox, false);
            this.DictParameters.Add(par.DBName, par);
        }

        private void _createJogcim3()
        {
            AParameter par = new ParameterNumber(DictParametersPC[ParameterNamePC.JOGCIM_3], (byte)ParameterNamePC.JOGCIM_3, "1", ParameterType.UInt16, "Jogcím 3", "", VisualType.NumBox, false);
            this.DictParameters.Add(par.DBName, par);
        }

        private void _createJogcim4()
        {
            AParameter par = new ParameterNumber(DictParametersPC[ParameterNamePC.JOGCIM_4], (byte)ParameterNamePC.JOGCIM_4, "1", ParameterType.UInt16, "Jogcím 4", "", VisualType.NumBox, false);
            this.DictParameters.Add(par.DBName, par);
        }

        private void _createJogcim5()
        {
            AParameter par = new ParameterNumber(DictParametersPC[ParameterNamePC.JOGCIM_5], (byte)ParameterNamePC.JOGCIM_5, "1", ParameterType.UInt16, "Jogcím 5", "", VisualType.NumBox, false); ;
            this.DictParameters.Add(par.DBName, par);
        }

        private void _createJogcim6()
        {
            AParameter par = new ParameterNumber(DictParametersPC[ParameterNamePC.JOGCIM_6], (byte)ParameterNamePC.JOGCIM_6, "1", ParameterType.UInt16, "Jogcím 6", "", VisualType.NumBox, false); ;
            this.DictParameters.Add(par.DBName, par);
        }

        private void _createJogcim7()
        {
            AParameter par = new ParameterNumber(DictParametersPC[ParameterNamePC.JOGCIM_7], (byte)ParameterNamePC.JOGCIM_7, "1", ParameterType.UInt16, "Jogcím 7", "", VisualType.NumBox, false); ;
            this.DictParameters.Add(par.DBName, par);
        }

        private void _createJogcim8()
        {
            AParameter par = new ParameterNumber(DictParametersPC[ParameterNamePC.JOGCIM_8], (byte)ParameterNamePC.JOGCIM_8, "1", ParameterType.UInt16, "Jogcím 8", "", VisualType.NumBox, false); ;
            this.DictParameters.Add(par.DBName, par);
        }

        private void _createJogcim9()
        {
            AParameter par = new ParameterNumber(DictParametersPC[ParameterNamePC.JOGCIM_9], (byte)ParameterNamePC.JOGCIM_9, "1", ParameterType.UInt16, "Jogcím 9", "", VisualType.NumBox, false); ;
            this.DictParameters.Add(par.DBName, par);
        }

        private void _createJogcim10()
        {
            AParameter par = new ParameterNumber(DictParametersPC[ParameterNamePC.JOGCIM_10], (byte)ParameterNamePC.JOGCIM_10, "1", ParameterType.UInt16, "Jogcím 10", "", VisualType.NumBox, false); ;
            this.DictParameters.Add(par.DBName, par);
        }

        private void _createJogcim11()
        {
            AParameter par = new ParameterNumber(DictParametersPC[ParameterNamePC.JOGCIM_11], (byte)ParameterNamePC.JOGCIM_11, "1", ParameterType.UInt16, "Jogcím 11", "", VisualType.NumBox, false); ;
            this.DictParameters.Add(par.DBName, par);
        }

        private void _createJogcim12()
        {
            AParameter par = new ParameterNumber(DictParametersPC[ParameterNamePC.JOGCIM_12], (byte)ParameterNamePC.JOGCIM_12, "1", ParameterType.UInt16, "Jogcím 12", "", VisualType.NumBox, false); ;
            this.DictParameters.Add(par.DBName, par);
        }

        private void _createJogcim13()
        {
            AParameter par = new ParameterNumber(DictParametersPC[ParameterNamePC.JOGCIM_13], (byte)ParameterNamePC.JOGCIM_13, "1", ParameterType.UInt16, "Jogcím 13", "", VisualType.NumBox, false); ;
            this.DictParameters.Add(par.DBName, par);
        }

        private void _createJogcim14()
        {
            AParameter par = new ParameterNumber(DictParametersPC[ParameterNamePC.JOGCIM_14], (byte)ParameterNamePC.JOGCIM_14, "1", ParameterType.UInt16, "Jogcím 14", "", VisualType.NumBox, false); ;
            this.DictParameters.Add(par.DBName, par);
        }

        private void _createJogcim15()
        {
            AParameter par = new ParameterNumber(DictParametersPC[ParameterNamePC.JOGCIM_15], (byte)ParameterNamePC.JOGCIM_15, "1", ParameterType.UInt16, "Jogcím 15", "", VisualType.NumBox, false); ;
            this.DictParameters.Add(par.DBName, par);
        }

        private void _createJogcim16()
        {
            AParameter par = new ParameterNumber(DictParametersPC[ParameterNamePC.JOGCIM_16], (byte)ParameterNamePC.JOGCIM_16, "1", ParameterType.UInt16, "Jogcím 16", "", VisualType.NumBox, false); ;
            this.DictParameters.Add(par.DBName, par);
        }

        /// <summary>
        /// Unlike most notification creators here, this one passes a single code in its list rather
        /// than a pair.
        /// </summary>
        private void _createIsWatchdogRiasztas()
        {
            AParameter p = new ParameterErtesites(DictParametersPC[ParameterNamePC.IS_WATCHDOG_RIASZTAS], (byte)ParameterNamePC.IS_WATCHDOG_RIASZTAS, "0", "Watchdog riasztás bekapcsolása", "", true, new List<int> { 506 });
            p.ParameterGroup = 2; //Opcionális paraméterek
            this.DictParameters.Add(p.DBName, p);
        }

        /// <summary>
        /// Int32 rather than UInt32, so this and the next parameter can hold negative numbers.
        /// HNPPR is the only caller of both.
        /// </summary>
        private void _createZonaId()
        {
            AParameter par = new ParameterNumber(DictParametersPC[ParameterNamePC.ZONA_ID], (byte)ParameterNamePC.ZONA_ID, "0", ParameterType.Int32, "Zóna", "", VisualType.NumBox, true);
            this.DictParameters.Add(par.DBName, par);
        }

        private void _createPapirtekercsTeljesHossz()
        {
            AParameter par = new ParameterNumber(DictParametersPC[ParameterNamePC.PAPIRTEKERCS_TELJES_HOSSZ], (byte)ParameterNamePC.PAPIRTEKERCS_TELJES_HOSSZ, "0", ParameterType.Int32, "Papírtekercs teljes hossz", "", VisualType.NumBox, true);
            this.DictParameters.Add(par.DBName, par);
        }

        /// <summary>
        /// Default "600". RTKSentinelRemoteCan, HNPPR, HNPPRHosszMero, the weather sets that have
        /// periods, GsmAtjelzo and TalsaTixBSSD create it, and none of them change the value.
        /// </summary>
        private AParameter _createDatumIdoPontositasPeriodusido()
        {
            AParameter par = new ParameterNumber(DictParametersPC[ParameterNamePC.DATUM_IDO_PONTOSITAS_PERIODUSIDO], (byte)ParameterNamePC.DATUM_IDO_PONTOSITAS_PERIODUSIDO, "600", ParameterType.UInt32, "Dátum idő pontosítás periódusideje [másodperc]", "", VisualType.NumBox, true, 0, UInt32.MaxValue);
            this.DictParameters.Add(par.DBName, par);
            return par;
        }

        /// <summary>
        /// The three IP creators store text, not numbers, with an empty default and 32 as the final
        /// argument; nothing in this class checks the format.
        /// </summary>
        private void _createEszkozIp()
        {
            AParameter par = new ParameterString(DictParametersPC[ParameterNamePC.ESZKOZ_IP], (byte)ParameterNamePC.ESZKOZ_IP, "", "Eszköz Ip", "", VisualType.TextBox, true, 32);
            this.DictParameters.Add(par.DBName, par);
        }

        private void _createRendszamfelismeroIp()
        {
            AParameter par = new ParameterString(DictParametersPC[ParameterNamePC.RENDSZAMFELISMERO_IP], (byte)ParameterNamePC.RENDSZAMFELISMERO_IP, "", "Rendszámfelismerő Ip", "", VisualType.TextBox, true, 32);
            this.DictParameters.Add(par.DBName, par);
        }

        private void _createKameraIp()
        {
            AParameter par = new ParameterString(DictParametersPC[ParameterNamePC.KAMERA_IP], (byte)ParameterNamePC.KAMERA_IP, "", "Kamera IP címe", "", VisualType.TextBox, true, 32);
            this.DictParameters.Add(par.DBName, par);
        }

        /// <summary>
        /// The four GYARI_SZAM creators are UInt32 with default "0" and range arguments 0 and
        /// UInt32.MaxValue. Only HNPPR creates them.
        /// </summary>
        private AParameter _createGLCDGyariSzam()
        {
            AParameter par = new ParameterNumber(DictParametersPC[ParameterNamePC.GLCD_GYARI_SZAM], (byte)ParameterNamePC.GLCD_GYARI_SZAM, "0", ParameterType.UInt32, "GLCD gyári szám", "", VisualType.NumBox, true, 0, UInt32.MaxValue);
            this.DictParameters.Add(par.DBName, par);
            return par;
        }

        private AParameter _createLedMatrixGyariSzam()
        {
            AParameter par = new ParameterNumber(DictParametersPC[ParameterNamePC.LED_MATRIX_GYARI_SZAM], (byte)ParameterNamePC.LED_MATRIX_GYARI_SZAM, "0", ParameterType.UInt32, "LED Mátrix gyári szám", "", VisualType.NumBox, true, 0, UInt32.MaxValue);
            this.DictParameters.Add(par.DBName, par);
            return par;
        }

        private AParameter _createBillentyuzetGyariSzam()
        {
            AParameter par = new ParameterNumber(DictParametersPC[ParameterNamePC.BILLENTYUZET_GYARI_SZAM], (byte)ParameterNamePC.BILLENTYUZET_GYARI_SZAM, "0", ParameterType.UInt32, "Billentyűzet gyári szám", "", VisualType.NumBox, true, 0, UInt32.MaxValue);
            this.DictParameters.Add(par.DBName, par);
            return par;
        }

        private AParameter _createRFIDGyariSzam()
        {
            AParameter par = new ParameterNumber(DictParametersPC[ParameterNamePC.RFID_GYARI_SZAM], (byte)ParameterNamePC.RFID_GYARI_SZAM, "0", ParameterType.UInt32, "RFID gyári szám", "", VisualType.NumBox, true, 0, UInt32.MaxValue);
            this.DictParameters.Add(par.DBName, par);
            return par;
        }

        /// <summary>
        /// Default "300", which every _init method that creates this parameter then replaces.
        /// </summary>
        private AParameter _createPingLogicPeriodusido()
        {
            AParameter par = new ParameterNumber(DictParametersPC[ParameterNamePC.PING_LOGIC_PERIODUSIDO], (byte)ParameterNamePC.PING_LOGIC_PERIODUSIDO, "300", ParameterType.UInt32, "Pingelés periódusideje [másodperc]", "", VisualType.NumBox, true, 0, UInt32.MaxValue);
            this.DictParameters.Add(par.DBName, par);
            return par;
        }
        
        /// <summary>
        /// Default "15", with HNPPR as its only caller.
        /// </summary>
        private AParameter _createKreditFizetesHatarido()
        {
            AParameter par = new ParameterNumber(DictParametersPC[ParameterNamePC.KREDIT_FIZETES_HATARIDO], (byte)ParameterNamePC.KREDIT_FIZETES_HATARIDO, "15", ParameterType.UInt32, "Kredit fizetés határideje [másodperc]", "", VisualType.NumBox, true, 0, UInt32.MaxValue);
            this.DictParameters.Add(par.DBName, par);
            return par;
        }

        /// <summary>
        /// The sensor-fault notifications from here to _createIsTalajhomersekletRiasztas each take
        /// a distinct two-code list and are created only by the TalsaTixWeatherStation set.
        /// </summary>
        private void _createIsHoParaRiasztas()
        {
            AParameter p = new ParameterErtesites(DictParametersPC[ParameterNamePC.IS_HO_PARA_RIASZTAS], (byte)ParameterNamePC.IS_HO_PARA_RIASZTAS, "0", "Levegő hő és pára szenzor hiba riasztás", "", true, new List<int> { 743, 744 });
            p.ParameterGroup = 2; //Opcionális paraméterek
            this.DictParameters.Add(p.DBName, p);
        }

        private void _createIsNyomasRiasztas()
        {
            AParameter p = new ParameterErtesites(DictParametersPC[ParameterNamePC.IS_NYOMAS_RIASZTAS], (byte)ParameterNamePC.IS_NYOMAS_RIASZTAS, "0", "Nyomás szenzor hiba riasztás", "", true, new List<int> { 745, 746 });
            p.ParameterGroup = 2; //Opcionális paraméterek
            this.DictParameters.Add(p.DBName, p);
        }

        private void _createIsTalajnedvesseg1Riasztas()
        {
            AParameter p = new ParameterErtesites(DictParametersPC[ParameterNamePC.IS_TALAJNEDVESSEG_1_RIASZTAS], (byte)ParameterNamePC.IS_TALAJNEDVESSEG_1_RIASZTAS, "0", "Talajnedvesség szenzor 1 hiba riasztás", "", true, new List<int> { 747, 748 });
            p.ParameterGroup = 2; //Opcionális paraméterek
            this.DictParameters.Add(p.DBName, p);
        }

        private void _createIsTalajnedvesseg2Riasztas()
        {
            AParameter p = new ParameterErtesites(DictParametersPC[ParameterNamePC.IS_TALAJNEDVESSEG_2_RIASZTAS], (byte)ParameterNamePC.IS_TALAJNEDVESSEG_2_RIASZTAS, "0", "Talajnedvesség szenzor 2 hiba riasztás", "", true, new List<int> { 749, 750 });
            p.ParameterGroup = 2; //Opcionális paraméterek
            this.DictParameters.Add(p.DBName, p);
        }

        private void _createIsTalajnedvesseg3Riasztas()
        {
            // This creator's code pair comes after the Szelirany pair in number, not after
            // Talajnedvesseg 2, so the codes do not follow the sensor numbering.
            AParameter p = new ParameterErtesites(DictParametersPC[ParameterNamePC.IS_TALAJNEDVESSEG_3_RIASZTAS], (byte)ParameterNamePC.IS_TALAJNEDVESSEG_3_RIASZTAS, "0", "Talajnedvesség szenzor 3 hiba riasztás", "", true, new List<int> { 761, 762 });
            p.ParameterGroup = 2; //Opcionális paraméterek
            this.DictParameters.Add(p.DBName, p);
        }

        private void _createIsPiranometerRiasztas()
        {
            AParameter p = new ParameterErtesites(DictParametersPC[ParameterNamePC.IS_PIRANOMETER_RIASZTAS], (byte)ParameterNamePC.IS_PIRANOMETER_RIASZTAS, "0", "Piranometer szenzor hiba riasztás", "", true, new List<int> { 751, 752 });
            p.ParameterGroup = 2; //Opcionális paraméterek
            this.DictParameters.Add(p.DBName, p);
        }

        private void _createIsLevelRiasztas()
        {
            AParameter p = new ParameterErtesites(DictParametersPC[ParameterNamePC.IS_LEVEL_RIASZTAS], (byte)ParameterNamePC.IS_LEVEL_RIASZTAS, "0", "Levélnedvesség szenzor hiba riasztás", "", true, new List<int> { 753, 754 });
            p.ParameterGroup = 2; //Opcionális paraméterek
            this.DictParameters.Add(p.DBName, p);
        }

        private void _createIsCsapadekRiasztas()
        {
            AParameter p = new ParameterErtesites(DictParametersPC[ParameterNamePC.IS_CSAPADEK_RIASZTAS], (byte)ParameterNamePC.IS_CSAPADEK_RIASZTAS, "0", "Csapadék szenzor hiba riasztás", "", true, new List<int> { 755, 756 });
            p.ParameterGroup = 2; //Opcionális paraméterek
            this.DictParameters.Add(p.DBName, p);
        }

        private void _createIsSzelsebessegRiasztas()
        {
            AParameter p = new ParameterErtesites(DictParametersPC[ParameterNamePC.IS_SZELSEBESSEG_RIASZTAS], (byte)ParameterNamePC.IS_SZELSEBESSEG_RIASZTAS, "0", "Szélsebesség szenzor hiba riasztás", "", true, new List<int> { 757, 758 });
            p.ParameterGroup = 2; //Opcionális paraméterek
            this.DictParameters.Add(p.DBName, p);
        }

        private void _createIsSzeliranyRiasztas()
        {
            AParameter p = new ParameterErtesites(DictParametersPC[ParameterNamePC.IS_SZELIRANY_RIASZTAS], (byte)ParameterNamePC.IS_SZELIRANY_RIASZTAS, "0", "Szélirány szenzor hiba riasztás", "", true, new List<int> { 759, 760 });
            p.ParameterGroup = 2; //Opcionális paraméterek
            this.DictParameters.Add(p.DBName, p);
        }

        private void _createIsTalajhomersekletRiasztas()
        {
            // Registers under IS_HO_RIASZTAS even though the method name mentions
            // Talajhomerseklet; IsHoRiasztas reads this entry.
            AParameter p = new ParameterErtesites(DictParametersPC[ParameterNamePC.IS_HO_RIASZTAS], (byte)ParameterNamePC.IS_HO_RIASZTAS, "0", "Talajhőmérséklet szenzor hiba riasztás", "", true, new List<int> { 763, 764 });
            p.ParameterGroup = 2; //Opcionális paraméterek
            this.DictParameters.Add(p.DBName, p);
        }

        /// <summary>
        /// The three depth creators default to "30", "60" and "90" in turn, each a UInt32 with
        /// range arguments 0 and UInt32.MaxValue. Every caller creates all three together, in order
        /// 1, 2, 3.
        /// </summary>
        private AParameter _createTalajnedvesseg1Melyseg()
        {
            AParameter par = new ParameterNumber(DictParametersPC[ParameterNamePC.TALAJNEDVESSEG_1_MELYSEG], (byte)ParameterNamePC.TALAJNEDVESSEG_1_MELYSEG, "30", ParameterType.UInt32, "Talajnedvességmérő szenzor 1 mélysége [cm]", "", VisualType.NumBox, true, 0, UInt32.MaxValue);
            this.DictParameters.Add(par.DBName, par);
            return par;
        }

        private AParameter _createTalajnedvesseg2Melyseg()
        {
            AParameter par = new ParameterNumber(DictParametersPC[ParameterNamePC.TALAJNEDVESSEG_2_MELYSEG], (byte)ParameterNamePC.TALAJNEDVESSEG_2_MELYSEG, "60", ParameterType.UInt32, "Talajnedvességmérő szenzor 2 mélysége [cm]", "", VisualType.NumBox, true, 0, UInt32.MaxValue);
            this.DictParameters.Add(par.DBName, par);
            return par;
        }

        private AParameter _createTalajnedvesseg3Melyseg()
        {
            AParameter par = new ParameterNumber(DictParametersPC[ParameterNamePC.TALAJNEDVESSEG_3_MELYSEG], (byte)ParameterNamePC.TALAJNEDVESSEG_3_MELYSEG, "90", ParameterType.UInt32, "Talajnedvességmérő szenzor 3 mélysége [cm]", "", VisualType.NumBox, true, 0, UInt32.MaxValue);
            this.DictParameters.Add(par.DBName, par);
            return par;
        }

        private void _createIsAllomasDolesRiasztas()
        {
            // Two-code list. This flag is created together with the Fenyerzekelo flag in each
            // weather set that has it.
            AParameter p = new ParameterErtesites(DictParametersPC[ParameterNamePC.IS_ALLOMAS_DOLES_RIASZTAS], (byte)ParameterNamePC.IS_ALLOMAS_DOLES_RIASZTAS, "0", "Állomás dőlés riasztás", "", true, new List<int> { 765, 766 });
            p.ParameterGroup = 2; //Opcionális paraméterek
            this.DictParameters.Add(p.DBName, p);
        }

        /// <summary>
        /// Default text "0.0", which GPSSzelesseg parses to 0. The description carries an example
        /// coordinate with a point as the separator.
        /// </summary>
        private void _createGPSSzeleseg()
        {
            AParameter p = new ParameterString(DictParametersPC[ParameterNamePC.GPS_SZELESSEG], (byte)ParameterNamePC.GPS_SZELESSEG, "0.0", "GPS szélesség koordináta fokban:", "Az eszköz telepítési GPS szélesség koordinátája fokban (pl: 46.2717633)", VisualType.TextBox, true, 32);
            this.DictParameters.Add(p.DBName, p);
        }

        /// <summary>
        /// GPSHosszusag parses this text, and the default "0.0" reads as 0.
        /// </summary>
        private void _createGPSHosszusag()
        {
            AParameter p = new ParameterString(DictParametersPC[ParameterNamePC.GPS_HOSSZUSAG], (byte)ParameterNamePC.GPS_HOSSZUSAG, "0.0", "GPS hosszúság koordináta fokban:", "Az eszköz telepítési GPS hosszúság koordinátája fokban (pl: 20.15771)", VisualType.TextBox, true, 32);
            this.DictParameters.Add(p.DBName, p);
        }

        /// <summary>
        /// A Byte ComboBox with two options and default "0". It is returned, but none of the _init
        /// methods adjust it.
        /// </summary>
        private AParameter _createEszkozAllapot()
        {
            AParameter par = new ParameterNumber(DictParametersPC[ParameterNamePC.ESZKOZ_ALLAPOT], (byte)ParameterNamePC.ESZKOZ_ALLAPOT, "0", ParameterType.Byte, "Eszköz állapot", "", VisualType.ComboBox, true, new List<string> { "Aktív", "Inaktív" });
            this.DictParameters.Add(par.DBName, par);
            par.ParameterGroup = 8; //Szoftver paraméterek
            return par;
        }

        /// <summary>
        /// The ten NODE creators build UInt32 TextBox parameters with default "0" and no range
        /// arguments. Bazis and RTKBazis create all ten in numeric order, whatever order the
        /// methods appear in here.
        /// </summary>
        private AParameter _createNode1()
        {
            AParameter par = new ParameterNumber(DictParametersPC[ParameterNamePC.NODE1], (byte)ParameterNamePC.NODE1, "0", ParameterType.UInt32, "Node 1", "", VisualType.TextBox, true);
            this.DictParameters.Add(par.DBName, par);
            par.ParameterGroup = 8; //Szoftver paraméterek
            return par;
        }

        private AParameter _createNode2()
        {
            AParameter par = new ParameterNumber(DictParametersPC[ParameterNamePC.NODE2], (byte)ParameterNamePC.NODE2, "0", ParameterType.UInt32, "Node 2", "", VisualType.TextBox, true);
            this.DictParameters.Add(par.DBName, par);
            par.ParameterGroup = 8; //Szoftver paraméterek
            return par;
        }

        private AParameter _createNode4()
        {
            AParameter par = new ParameterNumber(DictParametersPC[ParameterNamePC.NODE4], (byte)ParameterNamePC.NODE4, "0", ParameterType.UInt32, "Node 4", "", VisualType.TextBox, true);
            this.DictParameters.Add(par.DBName, par);
            par.ParameterGroup = 8; //Szoftver paraméterek
            return par;
        }

        private AParameter _createNode5()
        {
            AParameter par = new ParameterNumber(DictParametersPC[ParameterNamePC.NODE5], (byte)ParameterNamePC.NODE5, "0", ParameterType.UInt32, "Node 5", "", VisualType.TextBox, true);
            this.DictParameters.Add(par.DBName, par);
            par.ParameterGroup = 8; //Szoftver paraméterek
            return par;
        }

        private AParameter _createNode6()
        {
            AParameter par = new ParameterNumber(DictParametersPC[ParameterNamePC.NODE6], (byte)ParameterNamePC.NODE6, "0", ParameterType.UInt32, "Node 6", "", VisualType.TextBox, true);
            this.DictParameters.Add(par.DBName, par);
            par.ParameterGroup = 8; //Szoftver paraméterek
            return par;
        }

        private AParameter _createNode3()
        {
            AParameter par = new ParameterNumber(DictParametersPC[ParameterNamePC.NODE3], (byte)ParameterNamePC.NODE3, "0", ParameterType.UInt32, "Node 3", "", VisualType.TextBox, true);
            this.DictParameters.Add(par.DBName, par);
            par.ParameterGroup = 8; //Szoftver paraméterek
            return par;
        }

        private AParameter _createNode7()
        {
            AParameter par = new ParameterNumber(DictParametersPC[ParameterNamePC.NODE7], (byte)ParameterNamePC.NODE7, "0", ParameterType.UInt32, "Node 7", "", VisualType.TextBox, true);
            this.DictParameters.Add(par.DBName, par);
            par.ParameterGroup = 8; //Szoftver paraméterek
            return par;
        }

        private AParameter _createNode8()
        {
            AParameter par = new ParameterNumber(DictParametersPC[ParameterNamePC.NODE8], (byte)ParameterNamePC.NODE8, "0", ParameterType.UInt32, "Node 8", "", VisualType.TextBox, true);
            this.DictParameters.Add(par.DBName, par);
            par.ParameterGroup = 8; //Szoftver paraméterek
            return par;
        }

        private AParameter _createNode9()
        {
            AParameter par = new ParameterNumber(DictParametersPC[ParameterNamePC.NODE9], (byte)ParameterNamePC.NODE9, "0", ParameterType.UInt32, "Node 9", "", VisualType.TextBox, true);
            this.DictParameters.Add(par.DBName, par);
            par.ParameterGroup = 8; //Szoftver paraméterek
            return par;
        }

        private AParameter _createNode10()
        {
            AParameter par = new ParameterNumber(DictParametersPC[ParameterNamePC.NODE10], (byte)ParameterNamePC.NODE10, "0", ParameterType.UInt32, "Node 10", "", VisualType.TextBox, true);
            this.DictParameters.Add(par.DBName, par);
            par.ParameterGroup = 8; //Szoftver paraméterek
            return par;
        }

        /// <summary>
        /// The nine IS_..._SZENZOR creators are Byte CheckBox parameters with range arguments 0 and
        /// 1 and group 8. The Bazis, KisNode and NagyNode sets create all nine.
        /// </summary>
        private void _createIsCsapadekSzenzor()
        {
            AParameter p = new ParameterNumber(DictParametersPC[ParameterNamePC.IS_CSAPADEK_SZENZOR], (byte)ParameterNamePC.IS_CSAPADEK_SZENZOR, "0", ParameterType.Byte, "Csapadék szenzor aktív", "", VisualType.CheckBox, true, 0, 1);
            p.ParameterGroup = 8; //Szoftver paraméterek
            this.DictParameters.Add(p.DBName, p);
        }

        private void _createIsSzelSzenzor()
        {
            AParameter p = new ParameterNumber(DictParametersPC[ParameterNamePC.IS_SZEL_SZENZOR], (byte)ParameterNamePC.IS_SZEL_SZENZOR, "0", ParameterType.Byte, "Szél szenzor aktív", "", VisualType.CheckBox, true, 0, 1);
            p.ParameterGroup = 8; //Szoftver paraméterek
            this.DictParameters.Add(p.DBName, p);
        }

        private void _createIsParatartalomSzenzor()
        {
            AParameter p = new ParameterNumber(DictParametersPC[ParameterNamePC.IS_PARATARTALOM_SZENZOR], (byte)ParameterNamePC.IS_PARATARTALOM_SZENZOR, "0", ParameterType.Byte, "Páratartalom szenzor aktív", "", VisualType.CheckBox, true, 0, 1);
            p.ParameterGroup = 8; //Szoftver paraméterek
            this.DictParameters.Add(p.DBName, p);
        }

        private void _createIsBesugarzasSzenzor()
        {
            AParameter p = new ParameterNumber(DictParametersPC[ParameterNamePC.IS_BESUGARZAS_SZENZOR], (byte)ParameterNamePC.IS_BESUGARZAS_SZENZOR, "0", ParameterType.Byte, "Besugárzás szenzor aktív", "", VisualType.CheckBox, true, 0, 1);
            p.ParameterGroup = 8; //Szoftver paraméterek
            this.DictParameters.Add(p.DBName, p);
        }

        private void _createIsTalajhomeroSzenzor()
        {
            AParameter p = new ParameterNumber(DictParametersPC[ParameterNamePC.IS_TALAJHOMERO_SZENZOR], (byte)ParameterNamePC.IS_TALAJHOMERO_SZENZOR, "0", ParameterType.Byte, "Talajhőmérő szenzor aktív", "", VisualType.CheckBox, true, 0, 1);
            p.ParameterGroup = 8; //Szoftver paraméterek
            this.DictParameters.Add(p.DBName, p);
        }

        private void _createIsTalajnedvesseg1Szenzor()
        {
            AParameter p = new ParameterNumber(DictParametersPC[ParameterNamePC.IS_TALAJNEDVESSEG_1_SZENZOR], (byte)ParameterNamePC.IS_TALAJNEDVESSEG_1_SZENZOR, "0", ParameterType.Byte, "Talajnedvesseg 1 szenzor aktív", "", VisualType.CheckBox, true, 0, 1);
            p.ParameterGroup = 8; //Szoftver paraméterek
            this.DictParameters.Add(p.DBName, p);
        }

        private void _createIsTalajnedvesseg2Szenzor()
        {
            AParameter p = new ParameterNumber(DictParametersPC[ParameterNamePC.IS_TALAJNEDVESSEG_2_SZENZOR], (byte)ParameterNamePC.IS_TALAJNEDVESSEG_2_SZENZOR, "0", ParameterType.Byte, "Talajnedvesseg 2 szenzor aktív", "", VisualType.CheckBox, true, 0, 1);
            p.ParameterGroup = 8; //Szoftver paraméterek
            this.DictParameters.Add(p.DBName, p);
        }

        private void _createIsTalajnedvesseg3Szenzor()
        {
            AParameter p = new ParameterNumber(DictParametersPC[ParameterNamePC.IS_TALAJNEDVESSEG_3_SZENZOR], (byte)ParameterNamePC.IS_TALAJNEDVESSEG_3_SZENZOR, "0", ParameterType.Byte, "Talajnedvesseg 3 szenzor aktív", "", VisualType.CheckBox, true, 0, 1);
            p.ParameterGroup = 8; //Szoftver paraméterek
            this.DictParameters.Add(p.DBName, p);
        }

        private void _createIsLevelSzenzor()
        {
            AParameter p = new ParameterNumber(DictParametersPC[ParameterNamePC.IS_LEVEL_SZENZOR], (byte)ParameterNamePC.IS_LEVEL_SZENZOR, "0", ParameterType.Byte, "Levél szenzor aktív", "", VisualType.CheckBox, true, 0, 1);
            p.ParameterGroup = 8; //Szoftver paraméterek
            this.DictParameters.Add(p.DBName, p);
        }

        private void _createIsSzenzorHibaRiasztas()
        {
            // Two-code list; created by the Bazis, KisNode and NagyNode sets.
            AParameter p = new ParameterErtesites(DictParametersPC[ParameterNamePC.IS_SZENZOR_HIBA_RIASZTAS], (byte)ParameterNamePC.IS_SZENZOR_HIBA_RIASZTAS, "0", "Szenzor hiba riasztás", "", true, new List<int> { 778, 779});
            p.ParameterGroup = 2; //Opcionális paraméterek
            this.DictParameters.Add(p.DBName, p);
        }

        private void _createIsFagyasRiasztas()
        {
            // Only the Bazis set calls this creator.
            AParameter p = new ParameterErtesites(DictParametersPC[ParameterNamePC.IS_FAGYAS_RIASZTAS], (byte)ParameterNamePC.IS_FAGYAS_RIASZTAS, "0", "Fagyás riasztás", "", true, new List<int> { 783, 784 });
            p.ParameterGroup = 2; //Opcionális paraméterek
            this.DictParameters.Add(p.DBName, p);
        }

        private void _createEsoKalibrcio()
        {
            // Default "50", with range arguments 1 and Int32.MaxValue. The lower argument is 1
            // rather than the 0 used by most numeric parameters here.
            AParameter p = new ParameterNumber(DictParametersPC[ParameterNamePC.ESO_KALIBRACIO], (byte)ParameterNamePC.ESO_KALIBRACIO, "50", ParameterType.UInt32, "100 ml mennyi billenés", "", VisualType.NumBox, true, 1, Int32.MaxValue);
            p.ParameterGroup = 8; //Szoftver paraméterek
            this.DictParameters.Add(p.DBName, p);
        }

        /// <summary>
        /// The forty creators from here to _createPowerErrorRiasztas each pass one code. They are
        /// numbered in the same order _initTalsaTixBSSDParameters calls them: 791 for input 1
        /// through 830 for the power flag.
        /// </summary>
        private void _createInput1Riasztas()
        {
            AParameter p = new ParameterErtesites(DictParametersPC[ParameterNamePC.IS_INPUT_1_ALERT], (byte)ParameterNamePC.IS_INPUT_1_ALERT, "0", "Input 1 riasztás", "", true, new List<int> { 791 });
            p.ParameterGroup = 2; //Opcionális paraméterek
            this.DictParameters.Add(p.DBName, p);
        }
        private void _createInput2Riasztas()
        {
            AParameter p = new ParameterErtesites(DictParametersPC[ParameterNamePC.IS_INPUT_2_ALERT], (byte)ParameterNamePC.IS_INPUT_2_ALERT, "0", "Input 2 riasztás", "", true, new List<int> { 792 });
            p.ParameterGroup = 2; //Opcionális paraméterek
            this.DictParameters.Add(p.DBName, p);
        }
        private void _createInput3Riasztas()
        {
            AParameter p = new ParameterErtesites(DictParametersPC[ParameterNamePC.IS_INPUT_3_ALERT], (byte)ParameterNamePC.IS_INPUT_3_ALERT, "0", "Input 3 riasztás", "", true, new List<int> { 793 });
            p.ParameterGroup = 2; //Opcionális paraméterek
            this.DictParameters.Add(p.DBName, p);
        }
        private void _createInput4Riasztas()
        {
            AParameter p = new ParameterErtesites(DictParametersPC[ParameterNamePC.IS_INPUT_4_ALERT], (byte)ParameterNamePC.IS_INPUT_4_ALERT, "0", "Input 4 riasztás", "", true, new List<int> { 794 });
            p.ParameterGroup = 2; //Opcionális paraméterek
            this.DictParameters.Add(p.DBName, p);
        }
        private void _createInput5Riasztas()
        {
            AParameter p = new ParameterErtesites(DictParametersPC[ParameterNamePC.IS_INPUT_5_ALERT], (byte)ParameterNamePC.IS_INPUT_5_ALERT, "0", "Input 5 riasztás", "", true, new List<int> { 795 });
            p.ParameterGroup = 2; //Opcionális paraméterek
            this.DictParameters.Add(p.DBName, p);
        }
        private void _createInput6Riasztas()
        {
            AParameter p = new ParameterErtesites(DictParametersPC[ParameterNamePC.IS_INPUT_6_ALERT], (byte)ParameterNamePC.IS_INPUT_6_ALERT, "0", "Input 6 riasztás", "", true, new List<int> { 796 });
            p.ParameterGroup = 2; //Opcionális paraméterek
            this.DictParameters.Add(p.DBName, p);
        }
        private void _createInput7Riasztas()
        {
            AParameter p = new ParameterErtesites(DictParametersPC[ParameterNamePC.IS_INPUT_7_ALERT], (byte)ParameterNamePC.IS_INPUT_7_ALERT, "0", "Input 7 riasztás", "", true, new List<int> { 797 });
            p.ParameterGroup = 2; //Opcionális paraméterek
            this.DictParameters.Add(p.DBName, p);
        }
        private void _createInput8Riasztas()
        {
            AParameter p = new ParameterErtesites(DictParametersPC[ParameterNamePC.IS_INPUT_8_ALERT], (byte)ParameterNamePC.IS_INPUT_8_ALERT, "0", "Input 8 riasztás", "", true, new List<int> { 798 });
            p.ParameterGroup = 2; //Opcionális paraméterek
            this.DictParameters.Add(p.DBName, p);
        }
        private void _createInput9Riasztas()
        {
            AParameter p = new ParameterErtesites(DictParametersPC[ParameterNamePC.IS_INPUT_9_ALERT], (byte)ParameterNamePC.IS_INPUT_9_ALERT, "0", "Input 9 riasztás", "", true, new List<int> { 799 });
            p.ParameterGroup = 2; //Opcionális paraméterek
            this.DictParameters.Add(p.DBName, p);
        }
        private void _createInput10Riasztas()
        {
            AParameter p = new ParameterErtesites(DictParametersPC[ParameterNamePC.IS_INPUT_10_ALERT], (byte)ParameterNamePC.IS_INPUT_10_ALERT, "0", "Input 10 riasztás", "", true, new List<int> { 800 });
            p.ParameterGroup = 2; //Opcionális paraméterek
            this.DictParameters.Add(p.DBName, p);
        }
        private void _createInput11Riasztas()
        {
            AParameter p = new ParameterErtesites(DictParametersPC[ParameterNamePC.IS_INPUT_11_ALERT], (byte)ParameterNamePC.IS_INPUT_11_ALERT, "0", "Input 11 riasztás", "", true, new List<int> { 801 });
            p.ParameterGroup = 2; //Opcionális paraméterek
            this.DictParameters.Add(p.DBName, p);
        }
        private void _createInput12Riasztas()
        {
            AParameter p = new ParameterErtesites(DictParametersPC[ParameterNamePC.IS_INPUT_12_ALERT], (byte)ParameterNamePC.IS_INPUT_12_ALERT, "0", "Input 12 riasztás", "", true, new List<int> { 802 });
            p.ParameterGroup = 2; //Opcionális paraméterek
            this.DictParameters.Add(p.DBName, p);
        }
        private void _createInput13Riasztas()
        {
            AParameter p = new ParameterErtesites(DictParametersPC[ParameterNamePC.IS_INPUT_13_ALERT], (byte)ParameterNamePC.IS_INPUT_13_ALERT, "0", "Input 13 riasztás", "", true, new List<int> { 803 });
            p.ParameterGroup = 2; //Opcionális paraméterek
            this.DictParameters.Add(p.DBName, p);
        }
        private void _createInput14Riasztas()
        {
            AParameter p = new ParameterErtesites(DictParametersPC[ParameterNamePC.IS_INPUT_14_ALERT], (byte)ParameterNamePC.IS_INPUT_14_ALERT, "0", "Input 14 riasztás", "", true, new List<int> { 804 });
            p.ParameterGroup = 2; //Opcionális paraméterek
            this.DictParameters.Add(p.DBName, p);
        }
        private void _createInput15Riasztas()
        {
            AParameter p = new ParameterErtesites(DictParametersPC[ParameterNamePC.IS_INPUT_15_ALERT], (byte)ParameterNamePC.IS_INPUT_15_ALERT, "0", "Input 15 riasztás", "", true, new List<int> { 805 });
            p.ParameterGroup = 2; //Opcionális paraméterek
            this.DictParameters.Add(p.DBName, p);
        }
        private void _createInput16Riasztas()
        {
            AParameter p = new ParameterErtesites(DictParametersPC[ParameterNamePC.IS_INPUT_16_ALERT], (byte)ParameterNamePC.IS_INPUT_16_ALERT, "0", "Input 16 riasztás", "", true, new List<int> { 806 });
            p.ParameterGroup = 2; //Opcionális paraméterek
            this.DictParameters.Add(p.DBName, p);
        }
        /// <summary>
        /// The DS temperature creators carry on the code run at 807, right after input 16's 806.
        /// </summary>
        private void _createDsTemp1Riasztas()
        {
            AParameter p = new ParameterErtesites(DictParametersPC[ParameterNamePC.IS_DS_TEMP_1_ALERT], (byte)ParameterNamePC.IS_DS_TEMP_1_ALERT, "0", "Hőmérséklet 1 riasztás", "", true, new List<int> { 807 });
            p.ParameterGroup = 2; //Opcionális paraméterek
            this.DictParameters.Add(p.DBName, p);
        }
        private void _createDsTemp2Riasztas()
        {
            AParameter p = new ParameterErtesites(DictParametersPC[ParameterNamePC.IS_DS_TEMP_2_ALERT], (byte)ParameterNamePC.IS_DS_TEMP_2_ALERT, "0", "Hőmérséklet 2 riasztás", "", true, new List<int> { 808 });
            p.ParameterGroup = 2; //Opcionális paraméterek
            this.DictParameters.Add(p.DBName, p);
        }
        private void _createDsTemp3Riasztas()
        {
            AParameter p = new ParameterErtesites(DictParametersPC[ParameterNamePC.IS_DS_TEMP_3_ALERT], (byte)ParameterNamePC.IS_DS_TEMP_3_ALERT, "0", "Hőmérséklet 3 riasztás", "", true, new List<int> { 809 });
            p.ParameterGroup = 2; //Opcionális paraméterek
            this.DictParameters.Add(p.DBName, p);
        }
        private void _createDsTemp4Riasztas()
        {
            AParameter p = new ParameterErtesites(DictParametersPC[ParameterNamePC.IS_DS_TEMP_4_ALERT], (byte)ParameterNamePC.IS_DS_TEMP_4_ALERT, "0", "Hőmérséklet 4 riasztás", "", true, new List<int> { 810 });
            p.ParameterGroup = 2; //Opcionális paraméterek
            this.DictParameters.Add(p.DBName, p);
        }
        private void _createDsTemp5Riasztas()
        {
            AParameter p = new ParameterErtesites(DictParametersPC[ParameterNamePC.IS_DS_TEMP_5_ALERT], (byte)ParameterNamePC.IS_DS_TEMP_5_ALERT, "0", "Hőmérséklet 5 riasztás", "", true, new List<int> { 811 });
            p.ParameterGroup = 2; //Opcionális paraméterek
            this.DictParameters.Add(p.DBName, p);
        }
        private void _createDsTemp6Riasztas()
        {
            AParameter p = new ParameterErtesites(DictParametersPC[ParameterNamePC.IS_DS_TEMP_6_ALERT], (byte)ParameterNamePC.IS_DS_TEMP_6_ALERT, "0", "Hőmérséklet 6 riasztás", "", true, new List<int> { 812 });
            p.ParameterGroup = 2; //Opcionális paraméterek
            this.DictParameters.Add(p.DBName, p);
        }
        private void _createDsTemp7Riasztas()
        {
            AParameter p = new ParameterErtesites(DictParametersPC[ParameterNamePC.IS_DS_TEMP_7_ALERT], (byte)ParameterNamePC.IS_DS_TEMP_7_ALERT, "0", "Hőmérséklet 7 riasztás", "", true, new List<int> { 813 });
            p.ParameterGroup = 2; //Opcionális paraméterek
            this.DictParameters.Add(p.DBName, p);
        }
        private void _createDsTemp8Riasztas()
        {
            AParameter p = new ParameterErtesites(DictParametersPC[ParameterNamePC.IS_DS_TEMP_8_ALERT], (byte)ParameterNamePC.IS_DS_TEMP_8_ALERT, "0", "Hőmérséklet 8 riasztás", "", true, new List<int> { 814 });
            p.ParameterGroup = 2; //Opcionális paraméterek
            this.DictParameters.Add(p.DBName, p);
        }
        private void _createDsTemp9Riasztas()
        {
            AParameter p = new ParameterErtesites(DictParametersPC[ParameterNamePC.IS_DS_TEMP_9_ALERT], (byte)ParameterNamePC.IS_DS_TEMP_9_ALERT, "0", "Hőmérséklet 9 riasztás", "", true, new List<int> { 815 });
            p.ParameterGroup = 2; //Opcionális paraméterek
            this.DictParameters.Add(p.DBName, p);
        }
        private void _createDsTemp10Riasztas()
        {
            AParameter p = new ParameterErtesites(DictParametersPC[ParameterNamePC.IS_DS_TEMP_10_ALERT], (byte)ParameterNamePC.IS_DS_TEMP_10_ALERT, "0", "Hőmérséklet 10 riasztás", "", true, new List<int> { 816 });
            p.ParameterGroup = 2; //Opcionális paraméterek
            this.DictParameters.Add(p.DBName, p);
        }
        private void _createDsTemp11Riasztas()
        {
            AParameter p = new ParameterErtesites(DictParametersPC[ParameterNamePC.IS_DS_TEMP_11_ALERT], (byte)ParameterNamePC.IS_DS_TEMP_11_ALERT, "0", "Hőmérséklet 11 riasztás", "", true, new List<int> { 817 });
            p.ParameterGroup = 2; //Opcionális paraméterek
            this.DictParameters.Add(p.DBName, p);
        }
        private void _createDsTemp12Riasztas()
        {
            AParameter p = new ParameterErtesites(DictParametersPC[ParameterNamePC.IS_DS_TEMP_12_ALERT], (byte)ParameterNamePC.IS_DS_TEMP_12_ALERT, "0", "Hőmérséklet 12 riasztás", "", true, new List<int> { 818 });
            p.ParameterGroup = 2; //Opcionális paraméterek
            this.DictParameters.Add(p.DBName, p);
        }
        private void _createDsTemp13Riasztas()
        {
            AParameter p = new ParameterErtesites(DictParametersPC[ParameterNamePC.IS_DS_TEMP_13_ALERT], (byte)ParameterNamePC.IS_DS_TEMP_13_ALERT, "0", "Hőmérséklet 13 riasztás", "", true, new List<int> { 819 });
            p.ParameterGroup = 2; //Opcionális paraméterek
            this.DictParameters.Add(p.DBName, p);
        }
        private void _createDsTemp14Riasztas()
        {
            AParameter p = new ParameterErtesites(DictParametersPC[ParameterNamePC.IS_DS_TEMP_14_ALERT], (byte)ParameterNamePC.IS_DS_TEMP_14_ALERT, "0", "Hőmérséklet 14 riasztás", "", true, new List<int> { 820 });
            p.ParameterGroup = 2; //Opcionális paraméterek
            this.DictParameters.Add(p.DBName, p);
        }
        private void _createDsTemp15Riasztas()
        {
            AParameter p = new ParameterErtesites(DictParametersPC[ParameterNamePC.IS_DS_TEMP_15_ALERT], (byte)ParameterNamePC.IS_DS_TEMP_15_ALERT, "0", "Hőmérséklet 15 riasztás", "", true, new List<int> { 821 });
            p.ParameterGroup = 2; //Opcionális paraméterek
            this.DictParameters.Add(p.DBName, p);
        }
        private void _createDsTemp16Riasztas()
        {
            AParameter p = new ParameterErtesites(DictParametersPC[ParameterNamePC.IS_DS_TEMP_16_ALERT], (byte)ParameterNamePC.IS_DS_TEMP_16_ALERT, "0", "Hőmérséklet 16 riasztás", "", true, new List<int> { 822 });
            p.ParameterGroup = 2; //Opcionális paraméterek
            this.DictParameters.Add(p.DBName, p);
        }
        /// <summary>
        /// The SHT creators use 823 to 826, humidity before temperature.
        /// </summary>
        private void _createShtHum1Riasztas()
        {
            AParameter p = new ParameterErtesites(DictParametersPC[ParameterNamePC.IS_SHT_HUM_1_ALERT], (byte)ParameterNamePC.IS_SHT_HUM_1_ALERT, "0", "Hum/Temp páratartalom 1 riasztás", "", true, new List<int> { 823 });
            p.ParameterGroup = 2; //Opcionális paraméterek
            this.DictParameters.Add(p.DBName, p);
        }
        private void _createShtHum2Riasztas()
        {
            AParameter p = new ParameterErtesites(DictParametersPC[ParameterNamePC.IS_SHT_HUM_2_ALERT], (byte)ParameterNamePC.IS_SHT_HUM_2_ALERT, "0", "Hum/Temp páratartalom 2 riasztás", "", true, new List<int> { 824 });
            p.ParameterGroup = 2; //Opcionális paraméterek
            this.DictParameters.Add(p.DBName, p);
        }
        private void _createShtTemp1Riasztas()
        {
            AParameter p = new ParameterErtesites(DictParametersPC[ParameterNamePC.IS_SHT_TEMP_1_ALERT], (byte)ParameterNamePC.IS_SHT_TEMP_1_ALERT, "0", "Hum/Temp hőmérséklet 1 riasztás", "", true, new List<int> { 825 });
            p.ParameterGroup = 2; //Opcionális paraméterek
            this.DictParameters.Add(p.DBName, p);
        }
        private void _createShtTemp2Riasztas()
        {
            AParameter p = new ParameterErtesites(DictParametersPC[ParameterNamePC.IS_SHT_TEMP_2_ALERT], (byte)ParameterNamePC.IS_SHT_TEMP_2_ALERT, "0", "Hum/Temp hőmérséklet 2 riasztás", "", true, new List<int> { 826 });
            p.ParameterGroup = 2; //Opcionális paraméterek
            this.DictParameters.Add(p.DBName, p);
        }
        /// <summary>
        /// Door, ping, charge and power close the run with 827 to 830; all forty use group 2.
        /// </summary>
        private void _createDoorRiasztas()
        {
            AParameter p = new ParameterErtesites(DictParametersPC[ParameterNamePC.IS_DOOR_ALERT], (byte)ParameterNamePC.IS_DOOR_ALERT, "0", "Ajtó nyitás riasztás", "", true, new List<int> { 827 });
            p.ParameterGroup = 2; //Opcionális paraméterek
            this.DictParameters.Add(p.DBName, p);
        }
        private void _createPingRiasztas()
        {
            AParameter p = new ParameterErtesites(DictParametersPC[ParameterNamePC.IS_PING_ALERT], (byte)ParameterNamePC.IS_PING_ALERT, "0", "Ping riasztás", "", true, new List<int> { 828 });
            p.ParameterGroup = 2; //Opcionális paraméterek
            this.DictParameters.Add(p.DBName, p);
        }
        private void _createChargeErrorRiasztas()
        {
            AParameter p = new ParameterErtesites(DictParametersPC[ParameterNamePC.IS_CHARGE_ERROR_ALERT], (byte)ParameterNamePC.IS_CHARGE_ERROR_ALERT, "0", "Töltés riasztás", "", true, new List<int> { 829 });
            p.ParameterGroup = 2; //Opcionális paraméterek
            this.DictParameters.Add(p.DBName, p);
        }
        private void _createPowerErrorRiasztas()
        {
            AParameter p = new ParameterErtesites(DictParametersPC[ParameterNamePC.IS_POWER_ERROR_ALERT], (byte)ParameterNamePC.IS_POWER_ERROR_ALERT, "0", "Nincs táp riasztás", "", true, new List<int> { 830 });
            p.ParameterGroup = 2; //Opcionális paraméterek
            this.DictParameters.Add(p.DBName, p);
        }

        /// <summary>
        /// Hides the offline pair and the SMS counters, and adds the status period with its created
        /// default "30" plus the temperature divisor.
        /// </summary>
        private void _initAtfolyasMeroParameters()
        {
            // IsVisible is set on the returned object, which is the same one now stored in
            // DictParameters, so the hiding takes effect in the set.
            _createIsRiasztasHaOffline().IsVisible = false;
            _createRiasztasHaOfflineHatarido().IsVisible = false;
            _createStatuszKerdezesLogikaPeriodusido();
            _createHomersekletoszto();
            _createKuldottSMSDarab().IsVisible = false;
            _createKuldottSMSHatar().IsVisible = false;
        }

        /// <summary>
        /// Keeps the SMS counters visible while hiding the offline pair, and creates
        /// IS_TERULETFIGYELES before the four coordinates attach themselves to it.
        /// </summary>
        private void _initKullancsParameters()
        {
            _createIsRiasztasHaOffline().IsVisible = false;
            _createRiasztasHaOfflineHatarido().IsVisible = false;
            _createIsTeruletfigyeles();
            _createTeruletfigyelesKoordinata1Szelesseg();
            _createTeruletfigyelesKoordinata1Hosszusag();
            _createTeruletfigyelesKoordinata2Szelesseg();
            _createTeruletfigyelesKoordinata2Hosszusag();
            _createKuldottSMSDarab();
            _createKuldottSMSHatar();
        }

        /// <summary>
        /// Same names, order and visibility as _initKullancsParameters.
        /// </summary>
        private void _initKullancs2Parameters()
        {
            _createIsRiasztasHaOffline().IsVisible = false; //az kullancs esetén is offline mód történik, nem akarom idegesíteni a felhasználót
            _createRiasztasHaOfflineHatarido().IsVisible = false; //az kullancs esetén is offline mód történik, ezért itt kikapcsoljuk
            _createIsTeruletfigyeles();
            _createTeruletfigyelesKoordinata1Szelesseg();
            _createTeruletfigyelesKoordinata1Hosszusag();
            _createTeruletfigyelesKoordinata2Szelesseg();
            _createTeruletfigyelesKoordinata2Hosszusag();
            _createKuldottSMSDarab();
            _createKuldottSMSHatar();
        }

        /// <summary>
        /// Switches the status period to the millisecond label, caps it at 1000 * 480 = 480000 and
        /// replaces the created "30" with "100", so the starting period is 100. A camera IP
        /// follows.
        /// </summary>
        private void _initMultiRFIDReaderParameters()
        {
            _createIsRiasztasHaOffline().IsVisible = false;
            _createRiasztasHaOfflineHatarido().IsVisible = false;
            _createNaploIdoForras();
            _createKuldottSMSDarab().IsVisible = false;
            _createKuldottSMSHatar().IsVisible = false;
            // The as-cast cannot give null here, because _createStatuszKerdezesLogikaPeriodusido
            // always constructs a ParameterNumber.
            ParameterNumber p = _createStatuszKerdezesLogikaPeriodusido() as ParameterNumber;
            p.LabelName = "Státusz lekérdezés periódusideje [millisecundum]";
            p.MaxValue = (1000 * 480); //Tekintve, hogy 100ms-os időközökkel kérdezünk le 8 kimenetet, 4-esével, az eszköz hibatűrését figyelembe véve azt mondjuk, hogy 480 másodpercig terjedhet az intervallum.
            p.Value = "100";
            _createKameraIp();
        }

        /// <summary>
        /// Creates only the four hidden base parameters, with no status period, so
        /// StatuszLekerdezesPeriodusIdo throws for this type.
        /// </summary>
        private void _initParkolohelyFigyeloParameters()
        {
            _createIsRiasztasHaOffline().IsVisible = false;
            _createRiasztasHaOfflineHatarido().IsVisible = false;
            _createKuldottSMSDarab().IsVisible = false;
            _createKuldottSMSHatar().IsVisible = false;
        }

        /// <summary>
        /// The only _init method that leaves all four base parameters visible.
        /// </summary>
        private void _initProcesszFigyeloParameters()
        {
            _createIsRiasztasHaOffline(); //PF-nél ne legyen letiltva
            _createRiasztasHaOfflineHatarido();
            _createKuldottSMSDarab();
            _createKuldottSMSHatar();
        }

        /// <summary>
        /// The ParkolohelyFigyelo set plus a camera IP.
        /// </summary>
        private void _initRFIDReaderParameters()
        {
            _createIsRiasztasHaOffline().IsVisible = false;
            _createRiasztasHaOfflineHatarido().IsVisible = false;
            _createKuldottSMSDarab().IsVisible = false;
            _createKuldottSMSHatar().IsVisible = false;
            _createKameraIp();
        }

        /// <summary>
        /// The only set with UZEMEN_KIVUL; it gets PF_UZEMEN_KIVUL as well.
        /// </summary>
        private void _initTotemOszlopParameters()
        {
            _createIsRiasztasHaOffline().IsVisible = false;
            _createRiasztasHaOfflineHatarido().IsVisible = false;
            _createUzemenKivul();
            _createPFUzemenKivul();
            _createKuldottSMSDarab().IsVisible = false;
            _createKuldottSMSHatar().IsVisible = false;
        }

        /// <summary>
        /// Has PF_UZEMEN_KIVUL but not UZEMEN_KIVUL, so IsUzemenKivul throws for ZonaVezerlo while
        /// IsPFUzemenKivul works.
        /// </summary>
        private void _initZonaVezerloParameters()
        {
            _createIsRiasztasHaOffline().IsVisible = false;
            _createRiasztasHaOfflineHatarido().IsVisible = false;
            _createPFUzemenKivul();
            _createKuldottSMSDarab().IsVisible = false;
            _createKuldottSMSHatar().IsVisible = false;
        }

        /// <summary>
        /// Hides the SMS counters, unlike the Kullancs sets, adds the area monitoring group, and
        /// adds the watchdog flag that no other set has.
        /// </summary>
        private void _initPatrolParameters()
        {
            _createIsRiasztasHaOffline().IsVisible = false;
            _createRiasztasHaOfflineHatarido().IsVisible = false;
            _createKuldottSMSDarab().IsVisible = false;
            _createKuldottSMSHatar().IsVisible = false;
            _createIsTeruletfigyeles();
            _createTeruletfigyelesKoordinata1Szelesseg();
            _createTeruletfigyelesKoordinata1Hosszusag();
            _createTeruletfigyelesKoordinata2Szelesseg();
            _createTeruletfigyelesKoordinata2Hosszusag();
            _createIsWatchdogRiasztas();
        }

        /// <summary>
        /// Leaves the offline pair visible while hiding the SMS counters, the reverse of the
        /// Kullancs sets.
        /// </summary>
        private void _initSMSKuldoParameters()
        {
            _createIsRiasztasHaOffline();
            _createRiasztasHaOfflineHatarido();
            _createKuldottSMSDarab().IsVisible = false;
            _createKuldottSMSHatar().IsVisible = false;
        }

        /// <summary>
        /// Only the four hidden base parameters, just as for ParkolohelyFigyelo.
        /// </summary>
        private void _initKullancs3NSParameters()
        {
            _createIsRiasztasHaOffline().IsVisible = false;
            _createRiasztasHaOfflineHatarido().IsVisible = false;
            _createKuldottSMSDarab().IsVisible = false;
            _createKuldottSMSHatar().IsVisible = false;
        }

        /// <summary>
        /// The largest Kullancs set: area monitoring, visible SMS counters, a hidden and disabled
        /// template, nine notification flags and the external antenna option.
        /// </summary>
        private void _initKullancs3Parameters()
        {
            _createIsRiasztasHaOffline().IsVisible = false;
            _createRiasztasHaOfflineHatarido().IsVisible = false;
            _createIsTeruletfigyeles();
            _createTeruletfigyelesKoordinata1Szelesseg();
            _createTeruletfigyelesKoordinata1Hosszusag();
            _createTeruletfigyelesKoordinata2Szelesseg();
            _createTeruletfigyelesKoordinata2Hosszusag();
            _createKuldottSMSDarab();
            _createKuldottSMSHatar();
            _createKullancs3Template().IsVisible = false;
            _createIsMozgasRiasztas();
            _createIsTapfeszultsegRiasztas();
            _createIsHivasRiasztas();
            _createIsGombRiasztas();
            _createIsGyujtasRiasztas();
            _createIsFenyerzekeloRiasztas();
            _createIsSzabotazsRiasztas();
            _createIsSebessegHatarRiasztas();
            _createIsFelborultRiasztas();
            _createKulsoAntenna();
        }

        /// <summary>
        /// Creates all eighteen texts, the three liter conversions and the MM_ values. The status
        /// period keeps its created label but is capped at 60 * 8 = 480 and starts at 60.
        /// </summary>
        private void _initInfopultParameters()
        {
            _createIsRiasztasHaOffline().IsVisible = false;
            _createRiasztasHaOfflineHatarido().IsVisible = false;
            _createKuldottSMSDarab().IsVisible = false;
            _createKuldottSMSHatar().IsVisible = false;
            _createText1H1();
            _createText1J1();
            _createText1J2();
            _createText1J3();
            _createText1J4();
            _createText1B1();
            _createText1B2();
            _createText1B3();
            _createText1B4();
            _createText2H1();
            _createText2J1();
            _createText2J2();
            _createText2J3();
            _createText2J4();
            _createText2B1();
            _createText2B2();
            _createText2B3();
            _createText2B4();
            _createLiterKonverzio1();
            _createLiterKonverzio2();
            _createMozdonyId();
            _createMMLiter1();
            _createMMLiter2();
            _createMMFekRPM();
            _createMMFekInput();
            _createMMFekInputPol();
            _createMMFekRPMLimit();
            ParameterNumber pnp = _createStatuszKerdezesLogikaPeriodusido() as ParameterNumber;
            pnp.MaxValue = (60 * 8);
            pnp.Value = "60";
            _createLiterKonverzio3();
            _createMMLiter3();
            _createMMFordulatszam();
            _createFordulatszamSzorzo();
        }

        /// <summary>
        /// Adds the display port and the date-time period, and starts both the ping and status
        /// periods at 0 instead of their created defaults of 300 and 30.
        /// </summary>
        private void _initRTKSentinelRemoteCanParameters()
        {
            _createIsRiasztasHaOffline().IsVisible = false;
            _createRiasztasHaOfflineHatarido().IsVisible = false;
            _createKuldottSMSDarab().IsVisible = false;
            _createKuldottSMSHatar().IsVisible = false;
            _createDisplayPort();
            _createDatumIdoPontositasPeriodusido();
            ParameterNumber pnp = _createPingLogicPeriodusido() as ParameterNumber;
            pnp.Value = "0";
            pnp = _createStatuszKerdezesLogikaPeriodusido() as ParameterNumber;
            pnp.Value = "0";
        }

        /// <summary>
        /// Millisecond status period starting at 5000 under the 480000 cap, then two header texts,
        /// the sixteen JOGCIM values and a camera IP.
        /// </summary>
        private void _initRFIDTerminalParameters()
        {
            _createIsRiasztasHaOffline().IsVisible = false;
            _createRiasztasHaOfflineHatarido().IsVisible = false;
            _createKuldottSMSDarab().IsVisible = false;
            _createKuldottSMSHatar().IsVisible = false;
            _createNaploIdoForras();
            ParameterNumber p = _createStatuszKerdezesLogikaPeriodusido() as ParameterNumber;
            p.LabelName = "Státusz lekérdezés periódusideje [millisecundum]";
            p.MaxValue = (1000 * 480); //Tekintve, hogy 100ms-os időközökkel kérdezünk le 8 kimenetet, 4-esével, az eszköz hibatűrését figyelembe véve azt mondjuk, hogy 480 másodpercig terjedhet az intervallum.
            p.Value = "5000";
            _createText1H1();
            _createText2H1();
            _createJogcim1();
            _createJogcim2();
            _createJogcim3();
            _createJogcim4();
            _createJogcim5();
            _createJogcim6();
            _createJogcim7();
            _createJogcim8();
            _createJogcim9();
            _createJogcim10();
            _createJogcim11();
            _createJogcim12();
            _createJogcim13();
            _createJogcim14();
            _createJogcim15();
            _createJogcim16();
            _createKameraIp();
        }

        /// <summary>
        /// Same millisecond status setup as MultiRFIDReader, but starting at 1000, plus the event
        /// time source and a camera IP.
        /// </summary>
        private void _initRFIDReader4Parameters()
        {
            _createIsRiasztasHaOffline().IsVisible = false;
            _createRiasztasHaOfflineHatarido().IsVisible = false;
            _createKuldottSMSDarab().IsVisible = false;
            _createKuldottSMSHatar().IsVisible = false;
            _createNaploIdoForras();
            ParameterNumber p = _createStatuszKerdezesLogikaPeriodusido() as ParameterNumber;
            p.LabelName = "Státusz lekérdezés periódusideje [millisecundum]";
            p.MaxValue = (1000 * 480); //Tekintve, hogy 100ms-os időközökkel kérdezünk le 8 kimenetet, 4-esével, az eszköz hibatűrését figyelembe véve azt mondjuk, hogy 480 másodpercig terjedhet az intervallum.
            p.Value = "1000";
            _createKameraIp();
        }

        /// <summary>
        /// Millisecond status period starting at 1000, followed by zone, paper roll length,
        /// date-time period, three IPs, four serial numbers and the credit deadline.
        /// </summary>
        private void _initHNPPRParameters()
        {
            _createIsRiasztasHaOffline().IsVisible = false;
            _createRiasztasHaOfflineHatarido().IsVisible = false;
            _createKuldottSMSDarab().IsVisible = false;
            _createKuldottSMSHatar().IsVisible = false;
            ParameterNumber p = _createStatuszKerdezesLogikaPeriodusido() as ParameterNumber;
            p.LabelName = "Státusz lekérdezés periódusideje [millisecundum]";
            p.MaxValue = (1000 * 480); //Tekintve, hogy 100ms-os időközökkel kérdezünk le 8 kimenetet, 4-esével, az eszköz hibatűrését figyelembe véve azt mondjuk, hogy 480 másodpercig terjedhet az intervallum.
            p.Value = "1000";
            _createZonaId();
            _createPapirtekercsTeljesHossz();
            _createDatumIdoPontositasPeriodusido();
            _createEszkozIp();
            _createRendszamfelismeroIp();
            _createKameraIp();
            _createGLCDGyariSzam();
            _createLedMatrixGyariSzam();
            _createBillentyuzetGyariSzam();
            _createRFIDGyariSzam();
            _createKreditFizetesHatarido();
        }

        /// <summary>
        /// Millisecond status period starting at 333, under the same 480000 cap, plus the date-time
        /// period.
        /// </summary>
        private void _initHNPPRHosszMeroParameters()
        {
            _createIsRiasztasHaOffline().IsVisible = false;
            _createRiasztasHaOfflineHatarido().IsVisible = false;
            _createKuldottSMSDarab().IsVisible = false;
            _createKuldottSMSHatar().IsVisible = false;
            ParameterNumber p = _createStatuszKerdezesLogikaPeriodusido() as ParameterNumber;
            p.LabelName = "Státusz lekérdezés periódusideje [millisecundum]";
            p.MaxValue = (1000 * 480); //Tekintve, hogy 100ms-os időközökkel kérdezünk le 8 kimenetet, 4-esével, az eszköz hibatűrését figyelembe véve azt mondjuk, hogy 480 másodpercig terjedhet az intervallum.
            p.Value = "333";
            _createDatumIdoPontositasPeriodusido();
        }

        /// <summary>
        /// Ping starts at 60 and status at 0. Adds the GPS text, the three depths, device state and
        /// the rain calibration, which no other set has.
        /// </summary>
        private void _initWeatherStationParameters()
        {
            _createIsRiasztasHaOffline().IsVisible = false;
            _createRiasztasHaOfflineHatarido().IsVisible = false;
            _createKuldottSMSDarab().IsVisible = false;
            _createKuldottSMSHatar().IsVisible = false;
            _createDatumIdoPontositasPeriodusido();
            ParameterNumber pnp = _createPingLogicPeriodusido() as ParameterNumber;
            pnp.Value = "60";
            pnp = _createStatuszKerdezesLogikaPeriodusido() as ParameterNumber;
            pnp.Value = "0";
            _createGPSSzeleseg();
            _createGPSHosszusag();
            _createTalajnedvesseg1Melyseg();
            _createTalajnedvesseg2Melyseg();
            _createTalajnedvesseg3Melyseg();
            _createEszkozAllapot();
            _createEsoKalibrcio();
        }

        /// <summary>
        /// Adds area monitoring and the longest list of notification flags, but no GPS or depth
        /// parameters, so GPSSzelesseg throws for this type.
        /// </summary>
        private void _initTalsaTixWeatherStationParameters()
        {
            _createIsRiasztasHaOffline().IsVisible = false;
            _createRiasztasHaOfflineHatarido().IsVisible = false;
            _createKuldottSMSDarab().IsVisible = false;
            _createKuldottSMSHatar().IsVisible = false;
            _createDatumIdoPontositasPeriodusido();
            ParameterNumber pnp = _createPingLogicPeriodusido() as ParameterNumber;
            pnp.Value = "60";
            pnp = _createStatuszKerdezesLogikaPeriodusido() as ParameterNumber;
            pnp.Value = "0";
            _createIsTeruletfigyeles();
            _createTeruletfigyelesKoordinata1Szelesseg();
            _createTeruletfigyelesKoordinata1Hosszusag();
            _createTeruletfigyelesKoordinata2Szelesseg();
            _createTeruletfigyelesKoordinata2Hosszusag();
            _createIsMozgasRiasztas();
            _createIsTapfeszultsegRiasztas();
            _createIsHivasRiasztas();
            _createIsGombRiasztas();
            _createIsFelborultRiasztas();
            _createIsFenyerzekeloRiasztas();
            _createIsSzabotazsRiasztas();
            _createIsAllomasDolesRiasztas();
            _createIsHoParaRiasztas();
            _createIsNyomasRiasztas();
            _createIsTalajnedvesseg1Riasztas();
            _createIsTalajnedvesseg2Riasztas();
            _createIsTalajnedvesseg3Riasztas();
            _createIsPiranometerRiasztas();
            _createIsLevelRiasztas();
            _createIsCsapadekRiasztas();
            _createIsSzelsebessegRiasztas();
            _createIsSzeliranyRiasztas();
            _createIsTalajhomersekletRiasztas();
            _createEszkozAllapot();
        }

        /// <summary>
        /// Identical to _initRFIDTerminalParameters, name for name and value for value, including
        /// the status value "5000".
        /// </summary>
        private void _initMunkaidoTerminalParameters()
        {
            _createIsRiasztasHaOffline().IsVisible = false;
            _createRiasztasHaOfflineHatarido().IsVisible = false;
            _createKuldottSMSDarab().IsVisible = false;
            _createKuldottSMSHatar().IsVisible = false;
            _createNaploIdoForras();
            ParameterNumber p = _createStatuszKerdezesLogikaPeriodusido() as ParameterNumber;
            p.LabelName = "Státusz lekérdezés periódusideje [millisecundum]";
            p.MaxValue = (1000 * 480); //Tekintve, hogy 100ms-os időközökkel kérdezünk le 8 kimenetet, 4-esével, az eszköz hibatűrését figyelembe véve azt mondjuk, hogy 480 másodpercig terjedhet az intervallum.
            p.Value = "5000";
            _createText1H1();
            _createText2H1();
            _createJogcim1();
            _createJogcim2();
            _createJogcim3();
            _createJogcim4();
            _createJogcim5();
            _createJogcim6();
            _createJogcim7();
            _createJogcim8();
            _createJogcim9();
            _createJogcim10();
            _createJogcim11();
            _createJogcim12();
            _createJogcim13();
            _createJogcim14();
            _createJogcim15();
            _createJogcim16();
            _createKameraIp();
        }

        private void _initTalajScannerParameters()
        {
            _createIsRiasztasHaOffline().IsVisible = false;
            _createRiasztasHaOfflineHatarido().IsVisible = false;
            _createKuldottSMSDarab().IsVisible = false;
            _createKuldottSMSHatar().IsVisible = false;
            _createDatumIdoPontositasPeriodusido();
            ParameterNumber pnp = _createPingLogicPeriodusido() as ParameterNumber;
            pnp.Value = "60";
            pnp = _createStatuszKerdezesLogikaPeriodusido() as ParameterNumber;
            pnp.Value = "0";
        }

        /// <summary>
        /// Uses the same ping and status starting values as the other weather sets. Adds area
        /// monitoring, four notification flags, nine sensor switches, ten NODE values, GPS text and
        /// the three depths.
        /// </summary>
        private void _initTalsaTixWeatherStationBazisParameters()
        {
            _createIsRiasztasHaOffline().IsVisible = false;
            _createRiasztasHaOfflineHatarido().IsVisible = false;
            _createKuldottSMSDarab().IsVisible = false;
            _createKuldottSMSHatar().IsVisible = false;
            _createDatumIdoPontositasPeriodusido();
            ParameterNumber pnp = _createPingLogicPeriodusido() as ParameterNumber;
            pnp.Value = "60";
            pnp = _createStatuszKerdezesLogikaPeriodusido() as ParameterNumber;
            pnp.Value = "0";
            _createIsTeruletfigyeles();
            _createTeruletfigyelesKoordinata1Szelesseg();
            _createTeruletfigyelesKoordinata1Hosszusag();
            _createTeruletfigyelesKoordinata2Szelesseg();
            _createTeruletfigyelesKoordinata2Hosszusag();
            _createIsFenyerzekeloRiasztas();
            _createIsAllomasDolesRiasztas();
            _createIsSzenzorHibaRiasztas();
            _createIsFagyasRiasztas();
            _createEszkozAllapot();
            _createIsCsapadekSzenzor();
            _createIsSzelSzenzor();
            _createIsParatartalomSzenzor();
            _createIsBesugarzasSzenzor();
            _createIsTalajhomeroSzenzor();
            _createIsTalajnedvesseg1Szenzor();
            _createIsTalajnedvesseg2Szenzor();
            _createIsTalajnedvesseg3Szenzor();
            _createIsLevelSzenzor();
            _createNode1();
            _createNode2();
            _createNode3();
            _createNode4();
            _createNode5();
            _createNode6();
            _createNode7();
            _createNode8();
            _createNode9();
            _createNode10();
            _createGPSSzeleseg();
            _createGPSHosszusag();
            _createTalajnedvesseg1Melyseg();
            _createTalajnedvesseg2Melyseg();
            _createTalajnedvesseg3Melyseg();
        }

        /// <summary>
        /// Starts the status period at 120. Has the GPS text and the ten NODE values, but no
        /// depths, sensor switches or area monitoring.
        /// </summary>
        private void _initTalsaTixWeatherStationRTKBazisParameters()
        {
            _createIsRiasztasHaOffline().IsVisible = false;
            _createRiasztasHaOfflineHatarido().IsVisible = false;
            _createKuldottSMSDarab().IsVisible = false;
            _createKuldottSMSHatar().IsVisible = false;
            _createDatumIdoPontositasPeriodusido();
            ParameterNumber pnp = _createPingLogicPeriodusido() as ParameterNumber;
            pnp.Value = "60";
            pnp = _createStatuszKerdezesLogikaPeriodusido() as ParameterNumber;
            pnp.Value = "120";
            _createIsFenyerzekeloRiasztas();
            _createIsAllomasDolesRiasztas();
            _createNode1();
            _createNode2();
            _createNode3();
            _createNode4();
            _createNode5();
            _createNode6();
            _createNode7();
            _createNode8();
            _createNode9();
            _createNode10();
            _createGPSSzeleseg();
            _createGPSHosszusag();
        }

        /// <summary>
        /// Creates no ping, status or date-time parameters, so all three period properties throw
        /// for KisNode.
        /// </summary>
        private void _initTalsaTixWeatherStationKisNodeParameters()
        {
            _createIsRiasztasHaOffline().IsVisible = false;
            _createRiasztasHaOfflineHatarido().IsVisible = false;
            _createKuldottSMSDarab().IsVisible = false;
            _createKuldottSMSHatar().IsVisible = false;
            _createIsCsapadekSzenzor();
            _createIsSzelSzenzor();
            _createIsParatartalomSzenzor();
            _createIsBesugarzasSzenzor();
            _createIsTalajhomeroSzenzor();
            _createIsTalajnedvesseg1Szenzor();
            _createIsTalajnedvesseg2Szenzor();
            _createIsTalajnedvesseg3Szenzor();
            _createIsLevelSzenzor();
            _createEszkozAllapot();
            _createGPSSzeleseg();
            _createGPSHosszusag();
            _createTalajnedvesseg1Melyseg();
            _createTalajnedvesseg2Melyseg();
            _createTalajnedvesseg3Melyseg();
            _createIsFenyerzekeloRiasztas();
            _createIsAllomasDolesRiasztas();
            _createIsSzenzorHibaRiasztas();
        }

        /// <summary>
        /// Holds the same keys as _initTalsaTixWeatherStationKisNodeParameters, created in a
        /// slightly different order.
        /// </summary>
        private void _initTalsaTixWeatherStationNagyNodeParameters()
        {
            _createIsRiasztasHaOffline().IsVisible = false;
            _createRiasztasHaOfflineHatarido().IsVisible = false;
            _createKuldottSMSDarab().IsVisible = false;
            _createKuldottSMSHatar().IsVisible = false;
            _createIsCsapadekSzenzor();
            _createIsSzelSzenzor();
            _createIsParatartalomSzenzor();
            _createIsBesugarzasSzenzor();
            _createIsTalajhomeroSzenzor();
            _createIsTalajnedvesseg1Szenzor();
            _createIsTalajnedvesseg2Szenzor();
            _createIsTalajnedvesseg3Szenzor();
            _createIsLevelSzenzor();
            _createGPSSzeleseg();
            _createGPSHosszusag();
            _createEszkozAllapot();
            _createTalajnedvesseg1Melyseg();
            _createTalajnedvesseg2Melyseg();
            _createTalajnedvesseg3Melyseg();
            _createIsFenyerzekeloRiasztas();
            _createIsAllomasDolesRiasztas();
            _createIsSzenzorHibaRiasztas();
        }
        /// <summary>
        /// Ping starts at 60; status is set to "30", the same as the creator's own default.
        /// </summary>
        private void _initGsmAtjelzoParameters()
        {
            _createIsRiasztasHaOffline().IsVisible = false;
            _createRiasztasHaOfflineHatarido().IsVisible = false;
            _createKuldottSMSDarab().IsVisible = false;
            _createKuldottSMSHatar().IsVisible = false;
            _createDatumIdoPontositasPeriodusido();
            ParameterNumber pnp = _createPingLogicPeriodusido() as ParameterNumber;
            pnp.Value = "60";
            pnp = _createStatuszKerdezesLogikaPeriodusido() as ParameterNumber;
            pnp.Value = "30";
        }

        /// <summary>
        /// Creates only the first liter conversion, MM_LITER_1, the MM_TANKOLAS_JELZO pair and
        /// MM_FREKVENCIA. The status period is capped at 480 and starts at 60, as in Infopult.
        /// </summary>
        private void _initAdagoloParameters()
        {
            _createIsRiasztasHaOffline().IsVisible = false;
            _createRiasztasHaOfflineHatarido().IsVisible = false;
            _createKuldottSMSDarab().IsVisible = false;
            _createKuldottSMSHatar().IsVisible = false;
            _createLiterKonverzio1();
            _createMMLiter1();
            _createMMTankolasJelzoInput();
            _createMMTankolasJelzoInputPol();
            _createMMFrekvencia();
            ParameterNumber pnp = _createStatuszKerdezesLogikaPeriodusido() as ParameterNumber;
            pnp.MaxValue = (60 * 8);
            pnp.Value = "60";
        }

        /// <summary>
        /// Same parameters, order and values as _initRFIDReader4Parameters.
        /// </summary>
        private void _initRFIDReader4PinParameters()
        {
            _createIsRiasztasHaOffline().IsVisible = false;
            _createRiasztasHaOfflineHatarido().IsVisible = false;
            _createKuldottSMSDarab().IsVisible = false;
            _createKuldottSMSHatar().IsVisible = false;
            _createNaploIdoForras();
            ParameterNumber p = _createStatuszKerdezesLogikaPeriodusido() as ParameterNumber;
            p.LabelName = "Státusz lekérdezés periódusideje [millisecundum]";
            p.MaxValue = (1000 * 480); //Tekintve, hogy 100ms-os időközökkel kérdezünk le 8 kimenetet, 4-esével, az eszköz hibatűrését figyelembe véve azt mondjuk, hogy 480 másodpercig terjedhet az intervallum.
            p.Value = "1000";
            _createKameraIp();
        }

        /// <summary>
        /// GPS text, device state and the three depths, without any period parameters.
        /// </summary>
        private void _initCALNETIAMeteorologiaParameters()
        {
            _createIsRiasztasHaOffline().IsVisible = false;
            _createRiasztasHaOfflineHatarido().IsVisible = false;
            _createKuldottSMSDarab().IsVisible = false;
            _createKuldottSMSHatar().IsVisible = false;
            _createGPSSzeleseg();
            _createGPSHosszusag();
            _createEszkozAllapot();
            _createTalajnedvesseg1Melyseg();
            _createTalajnedvesseg2Melyseg();
            _createTalajnedvesseg3Melyseg();
        }

        /// <summary>
        /// Creates the forty single-code flags in code order 791 to 830, then the date-time period,
        /// with ping starting at 60 and status at 120.
        /// </summary>
        private void _initTalsaTixBSSDParameters()
        {
            _createIsRiasztasHaOffline().IsVisible = false;
            _createRiasztasHaOfflineHatarido().IsVisible = false;
            _createKuldottSMSDarab().IsVisible = false;
            _createKuldottSMSHatar().IsVisible = false;
            _createInput1Riasztas();
            _createInput2Riasztas();
            _createInput3Riasztas();
            _createInput4Riasztas();
            _createInput5Riasztas();
            _createInput6Riasztas();
            _createInput7Riasztas();
            _createInput8Riasztas();
            _createInput9Riasztas();
            _createInput10Riasztas();
            _createInput11Riasztas();
            _createInput12Riasztas();
            _createInput13Riasztas();
            _createInput14Riasztas();
            _createInput15Riasztas();
            _createInput16Riasztas();
            _createDsTemp1Riasztas();
            _createDsTemp2Riasztas();
            _createDsTemp3Riasztas();
            _createDsTemp4Riasztas();
            _createDsTemp5Riasztas();
            _createDsTemp6Riasztas();
            _createDsTemp7Riasztas();
            _createDsTemp8Riasztas();
            _createDsTemp9Riasztas();
            _createDsTemp10Riasztas();
            _createDsTemp11Riasztas();
            _createDsTemp12Riasztas();
            _createDsTemp13Riasztas();
            _createDsTemp14Riasztas();
            _createDsTemp15Riasztas();
            _createDsTemp16Riasztas();
            _createShtHum1Riasztas();
            _createShtHum2Riasztas();
            _createShtTemp1Riasztas();
            _createShtTemp2Riasztas();
            _createDoorRiasztas();
            _createPingRiasztas();
            _createChargeErrorRiasztas();
            _createPowerErrorRiasztas();
            _createDatumIdoPontositasPeriodusido();
            ParameterNumber pnp = _createPingLogicPeriodusido() as ParameterNumber;
            pnp.Value = "60";
            pnp = _createStatuszKerdezesLogikaPeriodusido() as ParameterNumber;
            pnp.Value = "120";
        }

    }
}
