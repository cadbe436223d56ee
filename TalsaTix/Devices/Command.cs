/*
 * Holds the tables that turn server-side command codes into the single byte each device type
 * expects, together with display names and the commands offered for selection per device type. The
 * static constructor fills three shared dictionaries in a fixed order. First comes a base set of
 * commands. Then every device type loaded from DBEszkozTipus.GetEszkozTipusok gets an identity
 * mapping of that base set and eight default list entries. Last come further commands and
 * hand-written per-type mappings and list entries. The static methods only read these tables:
 * GetCommand converts a code for a type, GetName looks up a display name, and the list methods
 * return command sets for a type.
 */
using System;
using System.Collections.Generic;
using TalsaTix.DatabaseManager.Entities;

namespace TalsaTix.Devices
{
    /// <summary>
    /// Constants are compile-time values, so reading one does not run the static constructor. The
    /// first access to a property or method does run it. If it throws, every later access fails
    /// with TypeInitializationException, so one bad table entry below disables all command lookup.
    /// </summary>
    public static class Command
    {
        #region Parancsok
        /// <summary>
        /// Byte codes in this region go to devices as they are. For the base-set codes, and for
        /// codes a type maps to themselves, the server code and the device byte are the same
        /// number; e.g. STATUS is 16 on both sides.
        /// </summary>
        public const byte UJRAINDULASOK_SZAMANAK_NULLAZASA = 1;
        /// <summary>
        /// Codes 1 and 5 are both in the base set and in every type's default list, so every type
        /// converts them to themselves.
        /// </summary>
        public const byte KULDOTT_FOGADOTT_CSOMAGOK_NULLAZASA = 5;
        public const byte FLASH_TORLES = 6;
        public const byte FLASH_IRAS = 10;
        /// <summary>
        /// BOOT_LOADER is the first of the eight commands the constructor loop puts into every
        /// device type's selectable list.
        /// </summary>
        public const byte BOOT_LOADER = 12;
        public const byte SEND_MERO_MODUL_SZOFTVERFRISSITES = 14;
        /// <summary>
        /// STATUS, ID, ID_NEW, RESET, SET_SETTING and GET_SETTING are the six codes whose base
        /// entries carry an SMSParancs value, and GetCommandListForSMSSender returns exactly these
        /// six.
        /// </summary>
        public const byte STATUS = 16;
        public const byte ID = 18;
        public const byte SET_ADDRESS = 20;
        public const byte ID_NEW = 22;
        public const byte SET_ADDRESS_ESZKOZ_TIPUSSAL = 24;
        public const byte RESET = 32;
        public const byte GYARI_ALLAPOT = 34;
        public const byte INICIALIZALAS = 36;
        /// <summary>
        /// OFF and SLEEP are not in the base set, so they convert only for types that map them
        /// explicitly (OFF for types 2, 4, 13, 25, 54, 70, 73 and 145). GetCommand(OFF, 1) throws
        /// KeyNotFoundException.
        /// </summary>
        public const byte OFF = 38;
        public const byte SLEEP = 40;
        public const byte KEEP = 42;
        public const byte NAPLO = 48;
        /// <summary>
        /// GET_NAPLO_BACKUP is converted for types 4, 6, 11 and 13; GET_NAPLO_PARTIAL only for type
        /// 4.
        /// </summary>
        public const byte GET_NAPLO_BACKUP = 50;
        public const byte GET_NAPLO_PARTIAL = 52;
        /// <summary>
        /// SEND_FILE_INDEX is converted only for type 11, together with GET_NAPLO_BACKUP; type 11's
        /// list keeps just the eight defaults.
        /// </summary>
        public const byte SEND_FILE_INDEX = 54;
        public const byte SET_SETTING = 64;
        public const byte GET_SETTING = 66;
        public const byte SET_SETTINGS_ALL = 68;
        public const byte GET_SETTINGS_ALL = 70;
        /// <summary>
        /// SET_DATETIME is a default for every type except 22, whose list has it removed again
        /// after the lists are built.
        /// </summary>
        public const byte SET_DATETIME = 72;
        public const byte GET_DATETIME = 74;
        /// <summary>
        /// SET_MERO_MODUL, GET_MERO_MODUL and SEND_SZABAD_HELYEK convert to themselves only for
        /// type 6. Other families reuse 80 and 82 for RELE, data or SMS bytes.
        /// </summary>
        public const byte SET_MERO_MODUL = 80;
        public const byte GET_MERO_MODUL = 82;
        public const byte SEND_SZABAD_HELYEK = 88;
        /// <summary>
        /// PARAMETER_VALASZ shares the value 90 with ZONA_VEZERLO_SEND_MERO_MODUL_KUSZOB_ERTEK and
        /// BSSD_IP_PING_ERRORS. The byte alone does not identify the command; only the pair of byte
        /// and device type does.
        /// </summary>
        public const byte PARAMETER_VALASZ = 90;
        /// <summary>
        /// 96–102 are also the *_TABLA bytes of the RFID-style families and the BSSD_DINAMIKUS
        /// bytes of type 150. These four structure codes are converted to themselves only for type
        /// 4.
        /// </summary>
        public const byte SET_STRUCTURE_PARAMETER = 96;
        public const byte SET_STRUCTURE = 98;
        public const byte SET_STRUCTURE_VERSION = 100;
        public const byte START_STRUCTURE = 102;
        /// <summary>
        /// COMMAND_LINE is converted only for type 5. Its value 160 is also what (byte)100000 gives
        /// (100000 = 390 × 256 + 160), which is why codes above 255 must never pass through the
        /// identity cast in the constructor loop.
        /// </summary>
        public const byte COMMAND_LINE = 160;
        /// <summary>
        /// ASYNC_PARAMETER_VERZIO and ASYNC_WRITE_INDEX are mapped to themselves for types 2, 4, 6,
        /// 13 and 145. ASYNC_STATUS_LOG is mapped only for types 2, 5 and 145.
        /// </summary>
        public const byte ASYNC_PARAMETER_VERZIO = 224;
        public const byte ASYNC_STATUS_LOG = 226;
        public const byte ASYNC_WRITE_INDEX = 228;
        /// <summary>
        /// PING is in the base set, so every device type converts it to 240 and lists it last among
        /// its eight default commands.
        /// </summary>
        public const byte PING = 240;
        /// <summary>
        /// GET_NODE_STATUSZ is converted and listed only for types 70 and 73;
        /// GET_MERO_MODUL_STATUSZ is converted and listed only for type 6.
        /// </summary>
        public const byte GET_NODE_STATUSZ = 244;
        public const byte GET_MERO_MODUL_STATUSZ = 248;
        #endregion

        #region Szerver parancsok
        /// <summary>
        /// Server codes from here on exceed 255, so none can be sent as a byte directly; each needs
        /// an explicit per-type conversion entry. Codes 300–304 get names in DictParancs but no
        /// conversion entry for any type. GetCommand therefore throws KeyNotFoundException for
        /// them, and GetAllCommandList never returns them, though 300 and 301 still appear in type
        /// 6's selectable list.
        /// </summary>
        public const UInt32 ANALOG_ERTEKEK_NULLAZASA = 300;
        public const UInt32 ANALOG_ERTEKEK_MENTESE = 301;
        public const UInt32 KILOMETERORA_KORREKCIO = 302;
        public const UInt32 ROUTER_UTANI_SZOFTVERFRISSITES = 303;
        public const UInt32 ATKULDES_MASIK_SZERVERRE = 304;
        
        /// <summary>
        /// Codes from 100000 upward are device-neutral keys: the same key turns into different
        /// bytes per type. For example, BENTLEVO_TABLA becomes 96 for every RFID-style type, while
        /// TERULETFIGYELES becomes 82 for types 2, 4 and 145.
        /// </summary>
        public const UInt32 BENTLEVO_TABLA = 100000;
        public const UInt32 KARTYA_TABLA = 100001;
        public const UInt32 KARTYA_CSOPORT_TABLA = 100002;
        public const UInt32 INDEX_TABLA = 100003;
        public const UInt32 TERULETFIGYELES = 100004;
        public const UInt32 SMS_KULDES = 100005;
        public const UInt32 SMS_TORLES = 100006;
        public const UInt32 SMS_OLVASAS = 100007;
        public const UInt32 SEND_MERO_MODUL_KUSZOB_ERTEK = 100008;
        public const UInt32 SEND_OSSZES_MERO_MODUL_KUSZOB_ERTEK = 100009;
        /// <summary>
        /// RELE and OC use separate _BE and _KI keys, but several device families map both keys to
        /// one byte (80 for K3, 88 for the RFID readers). The _BE/_KI choice is therefore not
        /// visible in the converted byte.
        /// </summary>
        public const UInt32 RELE_BE = 100010;
        public const UInt32 RELE_KI = 100012;
        public const UInt32 OC_BE = 100014;
        public const UInt32 OC_KI = 100016;
        public const UInt32 SEND_DATAS = 100018;
        public const UInt32 ROUTER_UTANI_SZOFTVERFRISSITES_BE = 100020;
        public const UInt32 ROUTER_UTANI_SZOFTVERFRISSITES_KI = 100022;
        public const UInt32 SEND_MOZGAS_JOGCIM = 100024;
        /// <summary>
        /// From here the constants are int instead of UInt32, so every use as a dictionary key in
        /// the constructor needs an explicit (UInt32) cast. The values are positive, so the cast
        /// keeps them unchanged.
        /// </summary>
        public const int TABLA_KULDES = 100026;
        public const int INDEX_TABLA_PARANCS = 100028;
        public const int PAPIRTEKECS_INICIALIZALAS = 100030;
        public const int SOROMPO_NYITAS = 100032;
        public const int SZERVER_HIBAK_NULLAZASA = 100034;
        public const int KILEPES_ELUTASITAS = 100036;
        public const int SZABAD_HELYEK_SZAMA = 100038;
        public const int VENTILLATOR_BE = 100040;
        public const int VENTILLATOR_KI = 100042;
        public const int UZEMEN_KIVUL_BE = 100044;
        public const int UZEMEN_KIVUL_KI = 100046;
        public const int UZEMEN_KIVUL_BE_SOROMPO_NYITVA = 100048;
        public const int KALIBRALAS = 100050;
        public const int RETESZELES_BE = 100052;
        public const int RETESZELES_KI = 100054;
        public const int ATCSATOLAS = 100056;
        public const int WEATHER_STATION_SEND_DATA = 100058;
        public const int WEATHER_STATION_NODE_INIC = 100060;
        public const int WEATHER_STATION_INSTALL = 100062;
        public const int ONTOZES_BE = 100064;
        public const int ONTOZES_KI = 100066;
        /// <summary>
        /// FLASH_READ through DEVICE_TEST are server keys converted only for type 150. Their
        /// DictParancs entries store the matching BSSD byte in Kod, not the key itself.
        /// </summary>
        public const int FLASH_READ = 100068;
        public const int SERVICE = 100070;
        public const int LOGIN = 100072;
        public const int DYN_DATA_VERSION_SET = 100074;
        public const int OUTPUT_STATE_SET = 100076;
        public const int OUTPUT_STATE_SET_ALL = 100078;
        public const int ALERT_ACKNOWLEDGE = 100084;
        public const int IP_PING_ERRORS = 100086;
        public const int DINAMUKUS_PARAMETER_SET = 100088;
        public const int DINAMUKUS_PARAMETER_GET = 100090;
        public const int DINAMUKUS_PARAMETER_SET_ALL = 100092;
        public const int DINAMUKUS_PARAMETER_GET_ALL = 100094;
        public const int ORNO_INSTALL = 100124;
        public const int ORNO_UNINSTALL = 100126;
        public const int ORNO_QUERY_DATAS = 100128;
        public const int DEVICE_TEST = 100130;
        #endregion

        #region Rfid olvasó parancsok
        /// <summary>
        /// The bytes 96, 98, 100 and 102 recur unchanged in every RFID-family region below; the
        /// per-type conversion, not these names, decides which byte goes out. This region is used
        /// for type 9.
        /// </summary>
        public const byte RFID_BENTLEVO_TABLA = 96;
        public const byte RFID_KARTYA_TABLA = 98;
        public const byte RFID_KARTYA_CSOPORT_TABLA = 100;
        public const byte RFID_INDEX_TABLA = 102;
        #endregion

        #region Multi rfid parancsok
        /// <summary>
        /// Used only for type 1, where the four *_TABLA keys map to the same bytes as for type 9.
        /// </summary>
        public const byte MULTI_RFID_BENTLEVO_TABLA = 96;
        public const byte MULTI_RFID_KARTYA_TABLA = 98;
        public const byte MULTI_RFID_KARTYA_CSOPORT_TABLA = 100;
        public const byte MULTI_RFID_INDEX_TABLA = 102;
        #endregion

        #region Kullancs parancsok
        // K1-es
        public const byte KULLANCS_TERULETFIGYELES = 82;
        // K2-es
        public const byte KULLANCS2_TERULETFIGYELES = 82;
        #endregion

        #region SMS küldő parancsok
        /// <summary>
        /// Used only for type 22, which converts the three SMS keys to 80, 82 and 84.
        /// </summary>
        public const byte SMS_KULDO_SMS_KULDES = 80;
        public const byte SMS_KULDO_SMS_TORLES = 82;
        public const byte SMS_KULDO_SMS_OLVASAS = 84;
        #endregion

        #region Zóna vezérlő parancsok
        /// <summary>
        /// Used only for type 6, for the two KUSZOB_ERTEK keys.
        /// </summary>
        public const byte ZONA_VEZERLO_SEND_MERO_MODUL_KUSZOB_ERTEK = 90;
        public const byte ZONA_VEZERLO_SEND_OSSZES_MERO_MODUL_KUSZOB_ERTEK = 92;
        #endregion

        #region K3 parancsok
        /// <summary>
        /// Type 25 maps all four RELE and OC keys to 80. For example, GetCommand(RELE_KI, 25) looks
        /// up DictEszkozTipusParancsKonverzio[25][100012] and returns 80.
        /// </summary>
        public const byte K3_RELE_BE = 80;
        public const byte K3_RELE_KI = 80;
        public const byte K3_OC_BE = 80;
        public const byte K3_OC_KI = 80;
        /// <summary>
        /// Both ROUTER_UTANI_SZOFTVERFRISSITES keys convert to 14 for type 25, the same byte as
        /// SEND_MERO_MODUL_SZOFTVERFRISSITES.
        /// </summary>
        public const byte K3_ROUTER_UTANI_SZOFTVERFRISSITES_BE = 14;
        public const byte K3_ROUTER_UTANI_SZOFTVERFRISSITES_KI = 14;
        #endregion

        #region InfoPult parancsok
        /// <summary>
        /// Used for type 24, where SEND_DATAS converts to 80 and both RELE keys to 88.
        /// </summary>
        public const byte INFOPULT_SET_DATA = 80;
        public const byte INFOPULT_GET_DATA = 82;
        public const byte INFOPULT_RELE_BE = 88;
        public const byte INFOPULT_RELE_KI = 88;
        #endregion
        #region RTK_Sentinel_Remote_CAN parancsok
        /// <summary>
        /// Used for type 26, which converts all four RELE and OC keys to 80 but adds nothing to its
        /// selectable list beyond the eight defaults.
        /// </summary>
        public const byte RTK_SENTINEL_REMOTE_CAN_RELE_BE = 80;
        public const byte RTK_SENTINEL_REMOTE_CAN_RELE_KI = 80;
        public const byte RTK_SENTINEL_REMOTE_CAN_OC_BE = 80;
        public const byte RTK_SENTINEL_REMOTE_CAN_OC_KI = 80;
        #endregion

        #region RFID Terminal parancsok
        /// <summary>
        /// Used for type 30; SEND_MOZGAS_JOGCIM converts to 80 and is the one extra entry in that
        /// type's selectable list.
        /// </summary>
        public const byte RFID_TERMINAL_SET_MOZGAS_JOGCIM = 80;
        public const byte RFID_TERMINAL_GET_MOZGAS_JOGCIM = 82;
        public const byte RFID_TERMINAL_RELE_BE = 88;
        public const byte RFID_TERMINAL_RELE_KI = 88;
        public const byte RFID_TERMINAL_BENTLEVO_TABLA = 96;
        public const byte RFID_TERMINAL_KARTYA_TABLA = 98;
        public const byte RFID_TERMINAL_KARTYA_CSOPORT_TABLA = 100;
        public const byte RFID_TERMINAL_INDEX_TABLA = 102;
        #endregion

        #region RFIDReader4 parancsok
        /// <summary>
        /// These bytes serve types 34, 37, 38, 39 and 88–93, which all receive an identical
        /// six-entry mapping.
        /// </summary>
        public const byte RFID_READER4_RELE_BE = 88;
        public const byte RFID_READER4_RELE_KI = 88;
        public const byte RFID_READER4_BENTLEVO_TABLA = 96;
        public const byte RFID_READER4_KARTYA_TABLA = 98;
        public const byte RFID_READER4_KARTYA_CSOPORT_TABLA = 100;
        public const byte RFID_READER4_INDEX_TABLA = 102;
        #endregion

        #region RFIDReader4Mifare parancsok
        /// <summary>
        /// Used for type 35. The values equal the RFID_READER4 ones, so only the names differ.
        /// </summary>
        public const byte RFID_READER4MIFARE_RELE_BE = 88;
        public const byte RFID_READER4MIFARE_RELE_KI = 88;
        public const byte RFID_READER4MIFARE_BENTLEVO_TABLA = 96;
        public const byte RFID_READER4MIFARE_KARTYA_TABLA = 98;
        public const byte RFID_READER4MIFARE_KARTYA_CSOPORT_TABLA = 100;
        public const byte RFID_READER4MIFARE_INDEX_TABLA = 102;
        #endregion

        #region WeatherStation parancsok
        /// <summary>
        /// Type 46 converts ATCSATOLAS to 42, which is the same number as KEEP.
        /// </summary>
        public const byte WEATHER_STATION_ATCSATOLAS = 42;
        #endregion

        #region Talsatix_WeatherStation parancsok
        /// <summary>
        /// Used for type 54 for all four RELE and OC keys; only SLEEP is added to that type's list.
        /// </summary>
        public const byte TALSATIX_WEATHER_STATION_RELE_BE = 80;
        public const byte TALSATIX_WEATHER_STATION_RELE_KI = 80;
        public const byte TALSATIX_WEATHER_STATION_OC_BE = 80;
        public const byte TALSATIX_WEATHER_STATION_OC_KI = 80;
        #endregion

        #region MunkaidoTerminal parancsok
        /// <summary>
        /// Used for type 63, which gets the same keys and byte values as type 30.
        /// </summary>
        public const byte MUNKAIDO_TERMINAL_SET_MOZGAS_JOGCIM = 80;
        public const byte MUNKAIDO_TERMINAL_GET_MOZGAS_JOGCIM = 82;
        public const byte MUNKAIDO_TERMINAL_RELE_BE = 88;
        public const byte MUNKAIDO_TERMINAL_RELE_KI = 88;
        public const byte MUNKAIDO_TERMINAL_BENTLEVO_TABLA = 96;
        public const byte MUNKAIDO_TERMINAL_KARTYA_TABLA = 98;
        public const byte MUNKAIDO_TERMINAL_KARTYA_CSOPORT_TABLA = 100;
        public const byte MUNKAIDO_TERMINAL_INDEX_TABLA = 102;
        #endregion

        #region TalsatixWeatherStationBazisNode parancsok
        public const byte TALSATIX_WEATHER_STATION_BAZIS_NODE_SETTINGS_SET = 76;
        public const byte TALSATIX_WEATHER_STATION_BAZIS_NODE_INIC = 84;
        /// <summary>
        /// Types 70 and 73 convert WEATHER_STATION_INSTALL to this 42; only type 73 also converts
        /// the two ONTOZES keys to 88.
        /// </summary>
        public const byte TALSATIX_WEATHER_STATION_BAZIS_INSTALL = 42;
        public const byte TALSATIX_WEATHER_STATION_BAZIS_ONTOZES_BE = 88;
        public const byte TALSATIX_WEATHER_STATION_BAZIS_ONTOZES_KI = 88;
        #endregion

        #region Adagolo (Tankolo) parancsok
        /// <summary>
        /// Type 77 converts SEND_DATAS to ADAGOLO_SET_DATA.
        /// </summary>
        public const byte ADAGOLO_SET_DATA = 80;
        public const byte ADAGOLO_GET_DATA = 82;
        #endregion

        #region RFIDReader4Pin parancsok
        /// <summary>
        /// Used for type 36.
        /// </summary>
        public const byte RFID_READER4PIN_RELE_BE = 88;
        public const byte RFID_READER4PIN_RELE_KI = 88;
        public const byte RFID_READER4PIN_BENTLEVO_TABLA = 96;
        public const byte RFID_READER4PIN_KARTYA_TABLA = 98;
        public const byte RFID_READER4PIN_KARTYA_CSOPORT_TABLA = 100;
        public const byte RFID_READER4PIN_INDEX_TABLA = 102;
        #endregion

        #region BaziSterilizerSupportDevice parancsok
        /// <summary>
        /// Device bytes for type 150. Each is paired with a server key from the int block above,
        /// both in DictParancs (as Kod) and in type 150's conversion table.
        /// </summary>
        public const byte BSSD_FLASH_READ = 8;
        public const byte BSSD_SERVICE = 26;
        public const byte BSSD_LOGIN = 46;
        public const byte BSSD_DYN_DATA_VERSION_SET = 76;
        public const byte BSSD_OUTPUT_STATE_SET = 80;
        public const byte BSSD_OUTPUT_STATE_SET_ALL = 82;
        public const byte BSSD_ALERT_ACKNOWLEDGE = 88;
        public const byte BSSD_IP_PING_ERRORS = 90;
        public const byte BSSD_DINAMIKUS_PARAMETER_SET = 96;
        public const byte BSSD_DINAMIKUS_PARAMETER_GET = 98;
        public const byte BSSD_DINAMIKUS_PARAMETER_SET_ALL = 100;
        public const byte BSSD_DINAMIKUS_PARAMETER_GET_ALL = 102;
        public const byte BSSD_ORNO_INSTALL = 164;
        public const byte BSSD_ORNO_UNINSTALL = 166;
        public const byte BSSD_ORNO_QUERY_DATAS = 168;
        public const byte BSSD_DEVICE_TEST = 242;
        #endregion

        #region DBParancsok
        /// <summary>
        /// Keyed by server command code; each value carries a display name, and six entries also
        /// carry an SMSParancs string. Keys up to 240 in the base set are also the device bytes.
        /// </summary>
        private static Dictionary<UInt32, DBParancs> _dictParancs = null;
        /// <summary>
        /// The getter hands out the live dictionary. A caller that adds or removes entries changes
        /// what GetName and the list methods return for everyone.
        /// </summary>
        public static Dictionary<UInt32, DBParancs> DictParancs
        {
            get { return _dictParancs; }
            private set { _dictParancs = value; }
        }

        /// <summary>
        /// The outer key is a device type id taken from DBEszkozTipus; the inner map goes from
        /// server command code to the byte sent to that type. A missing type or code makes
        /// GetCommand throw.
        /// </summary>
        private static Dictionary<int, Dictionary<UInt32, byte>> _dictEszkozTipusParancsKonverzio = null;
        public static Dictionary<int, Dictionary<UInt32, byte>> DictEszkozTipusParancsKonverzio
        {
            get { return _dictEszkozTipusParancsKonverzio; }
            private set { _dictEszkozTipusParancsKonverzio = value; }
        }

        /// <summary>
        /// Per device type, the commands offered for selection. The lists share DBParancs instances
        /// with DictParancs. A list need not match its type's conversion table: type 12 lists RELE
        /// keys it has no conversion for, and type 6 lists codes 300 and 301.
        /// </summary>
        private static Dictionary<int, List<DBParancs>> _dictEszkozTipusParancsList = null;
        public static Dictionary<int, List<DBParancs>> DictEszkozTipusParancsList
        {
            get { return _dictEszkozTipusParancsList; }
            private set { _dictEszkozTipusParancsList = value; }
        }

        /// <summary>
        /// Order matters here. The base entries must exist before the per-type loop copies them,
        /// and every later DictParancs addition must come after the loop. Otherwise the loop would
        /// also copy codes above 255 through the byte cast, and the explicit Add calls below would
        /// throw ArgumentException on duplicate keys.
        /// </summary>
        static Command()
        {

            #region DictParancs Elemek
            DictParancs = new Dictionary<UInt32, DBParancs>();

            // Base set: 21 codes, all at most 240, which the loop below gives every device type as
            // identity mappings.
            DictParancs.Add(6, new DBParancs { Kod = 6, Nev = "Memória törlés" });
            DictParancs.Add(10, new DBParancs { Kod = 10, Nev = "Memória írás" });
            DictParancs.Add(12, new DBParancs { Kod = 12, Nev = "Szoftverfrissítés" });
            // SMSParancs is set only on the six entries returned by GetCommandListForSMSSender;
            // the string is stored as written.
            DictParancs.Add(16, new DBParancs { Kod = 16, Nev = "Státusz", SMSParancs = "10FF01" });
            DictParancs.Add(18, new DBParancs { Kod = 18, Nev = "Eszköz azonosító", SMSParancs = "12FF01" });
            DictParancs.Add(20, new DBParancs { Kod = 20, Nev = "Eszköz címzése" });
            DictParancs.Add(22, new DBParancs { Kod = 22, Nev = "Eszköz azonosító új", SMSParancs = "16FF01" });
            DictParancs.Add(24, new DBParancs { Kod = 24, Nev = "Eszköz címzése új" });
            DictParancs.Add(32, new DBParancs { Kod = 32, Nev = "Reset", SMSParancs = "20FF0152455345540000000000" });
            DictParancs.Add(34, new DBParancs { Kod = 34, Nev = "Gyári állapot" });
            DictParancs.Add(36, new DBParancs { Kod = 36, Nev = "Inicializálás" });
            DictParancs.Add(48, new DBParancs { Kod = 48, Nev = "Napló lekérdezése" });
            DictParancs.Add(64, new DBParancs { Kod = 64, Nev = "Paraméter beállítása", SMSParancs = "40FF01" });
            DictParancs.Add(66, new DBParancs { Kod = 66, Nev = "Paraméter lekérdezése", SMSParancs = "42FF01" });
            DictParancs.Add(68, new DBParancs { Kod = 68, Nev = "Összes paraméter beállítása" });
            DictParancs.Add(70, new DBParancs { Kod = 70, Nev = "Összes paraméter lekérdezése" });
            DictParancs.Add(72, new DBParancs { Kod = 72, Nev = "Dátum idő beállítása" });
            DictParancs.Add(74, new DBParancs { Kod = 74, Nev = "Dátum idő kiolvasása" });
            DictParancs.Add(240, new DBParancs { Kod = 240, Nev = "Ping" });
            // Codes 1 and 5 are added after the others but still before the loop, so they are part
            // of the base set.
            DictParancs.Add(1, new DBParancs { Kod = 1, Nev = "Újraindulások számának nullázása" });
            DictParancs.Add(5, new DBParancs { Kod = 5, Nev = "Küldött fogadott csomagok nullázása" });
            #endregion

            #region DictEszkozTipusParancsKonverzio Elemek (Dictionary<int, Dictionary<UInt32, byte>>)
            // Both per-type tables are created here, after the base set and before the loop that
            // fills one entry per type in each.
            DictEszkozTipusParancsKonverzio = new Dictionary<int, Dictionary<UInt32, byte>>();
            DictEszkozTipusParancsList = new Dictionary<int, List<DBParancs>>();

            // Each type id returned must be distinct, since Add throws on a repeated key. Every id
            // indexed later in this constructor (1, 2, 4, 5, 6, 9, 11, 12, 13, 22, 24, 25, 26, 30,
            // 34–39, 46, 54, 63, 70, 73, 77, 88–93, 145, 150) must be among them, or the indexer
            // throws KeyNotFoundException.
            foreach (DBEszkozTipus eszkozTipus in DBEszkozTipus.GetEszkozTipusok())
            {
                DictEszkozTipusParancsKonverzio.Add(eszkozTipus.Id, new Dictionary<uint, byte>());
                foreach (UInt32 key in DictParancs.Keys)
                {
                    // The cast is exact because every base key is at most 240; e.g. key 72 maps to
                    // byte 72.
                    DictEszkozTipusParancsKonverzio[eszkozTipus.Id].Add(key, (byte)key);
                }
                // Every type starts with the same eight default entries in this order:
                // BOOT_LOADER, RESET, GYARI_ALLAPOT, INICIALIZALAS, SET_DATETIME,
                // UJRAINDULASOK_SZAMANAK_NULLAZASA, KULDOTT_FOGADOTT_CSOMAGOK_NULLAZASA, PING.
                // Type-specific additions below are appended after them.
                DictEszkozTipusParancsList.Add(eszkozTipus.Id, new List<DBParancs>());
                DictEszkozTipusParancsList[eszkozTipus.Id].Add(DictParancs[BOOT_LOADER]);
                DictEszkozTipusParancsList[eszkozTipus.Id].Add(DictParancs[RESET]);
                DictEszkozTipusParancsList[eszkozTipus.Id].Add(DictParancs[GYARI_ALLAPOT]);
                DictEszkozTipusParancsList[eszkozTipus.Id].Add(DictParancs[INICIALIZALAS]);
                DictEszkozTipusParancsList[eszkozTipus.Id].Add(DictParancs[SET_DATETIME]);
                DictEszkozTipusParancsList[eszkozTipus.Id].Add(DictParancs[UJRAINDULASOK_SZAMANAK_NULLAZASA]);
                DictEszkozTipusParancsList[eszkozTipus.Id].Add(DictParancs[KULDOTT_FOGADOTT_CSOMAGOK_NULLAZASA]);
                DictEszkozTipusParancsList[eszkozTipus.Id].Add(DictParancs[PING]);
            }
            #endregion

            #region Parancsok
            // Commands from here are added after the loop, so they convert only for types given an
            // explicit entry below.
            DictParancs.Add(SEND_MERO_MODUL_SZOFTVERFRISSITES, new DBParancs { Kod = SEND_MERO_MODUL_SZOFTVERFRISSITES, Nev = "Mérő modul szoftverfrissítés" });
            DictParancs.Add(OFF, new DBParancs { Kod = OFF, Nev = "Off" });
            DictParancs.Add(SLEEP, new DBParancs { Kod = SLEEP, Nev = "Alvás" });
            DictParancs.Add(KEEP, new DBParancs { Kod = KEEP, Nev = "Ébren maradás" });
            DictParancs.Add(GET_NAPLO_BACKUP, new DBParancs { Kod = GET_NAPLO_BACKUP, Nev = "Napló file olvasása SD kártyáról" });
            DictParancs.Add(GET_NAPLO_PARTIAL, new DBParancs { Kod = GET_NAPLO_PARTIAL, Nev = "Napló file részleges olvasása" });
            DictParancs.Add(SEND_FILE_INDEX, new DBParancs { Kod = SEND_FILE_INDEX, Nev = "File index küldése" });
            DictParancs.Add(SET_MERO_MODUL, new DBParancs { Kod = SET_MERO_MODUL, Nev = "Mérő modulok küldése" });
            DictParancs.Add(GET_MERO_MODUL, new DBParancs { Kod = GET_MERO_MODUL, Nev = "Mérő modulok lekérdezése" });
            DictParancs.Add(SEND_SZABAD_HELYEK, new DBParancs { Kod = SEND_SZABAD_HELYEK, Nev = "Szabad helyek számának küldése" });
            DictParancs.Add(PARAMETER_VALASZ, new DBParancs { Kod = PARAMETER_VALASZ, Nev = "Paraméter válasz" });
            DictParancs.Add(SET_STRUCTURE_PARAMETER, new DBParancs { Kod = SET_STRUCTURE_PARAMETER, Nev = "Struktúra paraméterek beállítása" });
            DictParancs.Add(SET_STRUCTURE, new DBParancs { Kod = SET_STRUCTURE, Nev = "Struktúrák beállítása" });
            DictParancs.Add(SET_STRUCTURE_VERSION, new DBParancs { Kod = SET_STRUCTURE_VERSION, Nev = "Struktúra verzió beállítása" });
            DictParancs.Add(START_STRUCTURE, new DBParancs { Kod = START_STRUCTURE, Nev = "Struktúra start parancs" });
            DictParancs.Add(COMMAND_LINE, new DBParancs { Kod = COMMAND_LINE, Nev = "Parancssori parancs" });
            DictParancs.Add(ASYNC_PARAMETER_VERZIO, new DBParancs { Kod = ASYNC_PARAMETER_VERZIO, Nev = "Aszinkron paraméter verzió" });
            DictParancs.Add(ASYNC_STATUS_LOG, new DBParancs { Kod = ASYNC_STATUS_LOG, Nev = "Aszinkron státusz" });
            DictParancs.Add(ASYNC_WRITE_INDEX, new DBParancs { Kod = ASYNC_WRITE_INDEX, Nev = "Aszinkron új napló" });
            DictParancs.Add(GET_NODE_STATUSZ, new DBParancs { Kod = GET_NODE_STATUSZ, Nev = "Node státusz lekérdezés" });
            DictParancs.Add(GET_MERO_MODUL_STATUSZ, new DBParancs { Kod = GET_MERO_MODUL_STATUSZ, Nev = "Mérő modul státusz lekérdezés" });

            
            // These five use UInt32 constants, so no cast is needed, unlike the int block from
            // ATCSATOLAS onwards.
            DictParancs.Add(ANALOG_ERTEKEK_NULLAZASA, new DBParancs { Kod = ANALOG_ERTEKEK_NULLAZASA, Nev = "Analóg értékek nullázása" });
            DictParancs.Add(ANALOG_ERTEKEK_MENTESE, new DBParancs { Kod = ANALOG_ERTEKEK_MENTESE, Nev = "Analóg értékek mentése" });
            DictParancs.Add(KILOMETERORA_KORREKCIO, new DBParancs { Kod = KILOMETERORA_KORREKCIO, Nev = "Kilóméteróra korrekció" });
            DictParancs.Add(ROUTER_UTANI_SZOFTVERFRISSITES, new DBParancs { Kod = ROUTER_UTANI_SZOFTVERFRISSITES, Nev = "Router mögötti eszköz szoftverfrissítése" });
            DictParancs.Add(ATKULDES_MASIK_SZERVERRE, new DBParancs { Kod = ATKULDES_MASIK_SZERVERRE, Nev = "Átküldés másik szerverre" });
            // The *_TABLA, SMS and RELE/OC keys get names here; their bytes come only from the
            // per-type entries further down.
            DictParancs.Add(BENTLEVO_TABLA, new DBParancs { Kod = BENTLEVO_TABLA, Nev = "Bentlévő tábla küldése" });
            Command.DictParancs.Add(KARTYA_TABLA, new DBParancs { Kod = KARTYA_TABLA, Nev = "Kártya tábla küldése" });
            Command.DictParancs.Add(KARTYA_CSOPORT_TABLA, new DBParancs { Kod = KARTYA_CSOPORT_TABLA, Nev = "Kártya csoport tábla küldése" });
            Command.DictParancs.Add(INDEX_TABLA, new DBParancs { Kod = INDEX_TABLA, Nev = "Index tábla küldése" });
            Command.DictParancs.Add(TERULETFIGYELES, new DBParancs { Kod = TERULETFIGYELES, Nev = "Terület figyelés" });
            Command.DictParancs.Add(SMS_KULDES, new DBParancs { Kod = SMS_KULDES, Nev = "SMS küldés" });
            Command.DictParancs.Add(SMS_OLVASAS, new DBParancs { Kod = SMS_OLVASAS, Nev = "SMS olvasás" });
            Command.DictParancs.Add(SMS_TORLES, new DBParancs { Kod = SMS_TORLES, Nev = "SMS törlés" });
            Command.DictParancs.Add(SEND_MERO_MODUL_KUSZOB_ERTEK, new DBParancs { Kod = SEND_MERO_MODUL_KUSZOB_ERTEK, Nev = "Mérő modul küszöb érték beállíáts" });
            Command.DictParancs.Add(SEND_OSSZES_MERO_MODUL_KUSZOB_ERTEK, new DBParancs { Kod = SEND_OSSZES_MERO_MODUL_KUSZOB_ERTEK, Nev = "Összes Mérő modul küszöb érték beállíáts" });
            Command.DictParancs.Add(RELE_BE, new DBParancs { Kod = RELE_BE, Nev = "Relé be" });
            Command.DictParancs.Add(RELE_KI, new DBParancs { Kod = RELE_KI, Nev = "Relé ki" });
            Command.DictParancs.Add(OC_BE, new DBParancs { Kod = OC_BE, Nev = "OC be" });
            Command.DictParancs.Add(OC_KI, new DBParancs { Kod = OC_KI, Nev = "OC ki" });
            Command.DictParancs.Add(ROUTER_UTANI_SZOFTVERFRISSITES_BE, new DBParancs { Kod = ROUTER_UTANI_SZOFTVERFRISSITES_BE, Nev = "Router utáni szoftverfrissítés be" });
            Command.DictParancs.Add(ROUTER_UTANI_SZOFTVERFRISSITES_KI, new DBParancs { Kod = ROUTER_UTANI_SZOFTVERFRISSITES_KI, Nev = "Router utáni szoftverfrissítés ki" });
            Command.DictParancs.Add(SEND_DATAS, new DBParancs { Kod = SEND_DATAS, Nev = "Adatok küldése" });
            Command.DictParancs.Add(SEND_MOZGAS_JOGCIM, new DBParancs { Kod = SEND_MOZGAS_JOGCIM, Nev = "Mozgás jogcímek küldése" });
            // For ATCSATOLAS and the WEATHER_STATION and ONTOZES codes, Kod equals the key, as in
            // the entries above.
            Command.DictParancs.Add((UInt32)ATCSATOLAS, new DBParancs { Kod = (UInt32)ATCSATOLAS, Nev = "Átcsatolás" });
            Command.DictParancs.Add((UInt32)WEATHER_STATION_SEND_DATA, new DBParancs { Kod = (UInt32)WEATHER_STATION_SEND_DATA, Nev = "Node adatok küldése" });
            Command.DictParancs.Add((UInt32)WEATHER_STATION_NODE_INIC, new DBParancs { Kod = (UInt32)WEATHER_STATION_NODE_INIC, Nev = "Node inicializálás" });
            Command.DictParancs.Add((UInt32)WEATHER_STATION_INSTALL, new DBParancs { Kod = (UInt32)WEATHER_STATION_INSTALL, Nev = "Installálási üzemmód beállítása" });
            Command.DictParancs.Add((UInt32)ONTOZES_BE, new DBParancs { Kod = (UInt32)ONTOZES_BE, Nev = "Öntözés be" });
            Command.DictParancs.Add((UInt32)ONTOZES_KI, new DBParancs { Kod = (UInt32)ONTOZES_KI, Nev = "Öntözés ki" });
            // Here key and Kod differ: the entry for key 100068 has Kod 8 (BSSD_FLASH_READ). Code
            // reading Kod from an entry returned by GetAllCommandList(150) therefore sees the
            // device byte. Most of these have an empty Nev, so GetName(100068) returns an empty
            // string rather than the number.
            Command.DictParancs.Add((UInt32)FLASH_READ, new DBParancs { Kod = BSSD_FLASH_READ, Nev = "" });
            Command.DictParancs.Add((UInt32)SERVICE, new DBParancs { Kod = BSSD_SERVICE, Nev = "" });
            Command.DictParancs.Add((UInt32)LOGIN, new DBParancs { Kod = BSSD_LOGIN, Nev = "" });
            Command.DictParancs.Add((UInt32)DYN_DATA_VERSION_SET, new DBParancs { Kod = BSSD_DYN_DATA_VERSION_SET, Nev = "" });
            // OUTPUT_STATE_SET and ALERT_ACKNOWLEDGE are the only entries in this block with a
            // non-empty Nev.
            Command.DictParancs.Add((UInt32)OUTPUT_STATE_SET, new DBParancs { Kod = BSSD_OUTPUT_STATE_SET, Nev = "Kimenet bekapcsolás" });
            Command.DictParancs.Add((UInt32)OUTPUT_STATE_SET_ALL, new DBParancs { Kod = BSSD_OUTPUT_STATE_SET_ALL, Nev = "" });
            Command.DictParancs.Add((UInt32)ALERT_ACKNOWLEDGE, new DBParancs { Kod = BSSD_ALERT_ACKNOWLEDGE, Nev = "Riasztás nyugtázás" });
            Command.DictParancs.Add((UInt32)IP_PING_ERRORS, new DBParancs { Kod = BSSD_IP_PING_ERRORS, Nev = "" });
            Command.DictParancs.Add((UInt32)DINAMUKUS_PARAMETER_SET, new DBParancs { Kod = BSSD_DINAMIKUS_PARAMETER_SET, Nev = "" });
            Command.DictParancs.Add((UInt32)DINAMUKUS_PARAMETER_GET, new DBParancs { Kod = BSSD_DINAMIKUS_PARAMETER_GET, Nev = "" });
            Command.DictParancs.Add((UInt32)DINAMUKUS_PARAMETER_SET_ALL, new DBParancs { Kod = BSSD_DINAMIKUS_PARAMETER_SET_ALL, Nev = "" });
            Command.DictParancs.Add((UInt32)DINAMUKUS_PARAMETER_GET_ALL, new DBParancs { Kod = BSSD_DINAMIKUS_PARAMETER_GET_ALL, Nev = "" });
            Command.DictParancs.Add((UInt32)ORNO_INSTALL, new DBParancs { Kod = BSSD_ORNO_INSTALL, Nev = "" });
            Command.DictParancs.Add((UInt32)ORNO_UNINSTALL, new DBParancs { Kod = BSSD_ORNO_UNINSTALL, Nev = "" });
            Command.DictParancs.Add((UInt32)ORNO_QUERY_DATAS, new DBParancs { Kod = BSSD_ORNO_QUERY_DATAS, Nev = "" });
            Command.DictParancs.Add((UInt32)DEVICE_TEST, new DBParancs { Kod = BSSD_DEVICE_TEST, Nev = "" });
            #endregion

            #region DictEszkozTipusParancsKonverzio feltöltése Command-ból
            // Each explicit entry extends the identity map made by the loop. A key already present
            // there (any of the 21 base codes) or added twice for the same type makes Add throw
            // and aborts class initialisation.
            DictEszkozTipusParancsKonverzio[11].Add(GET_NAPLO_BACKUP, GET_NAPLO_BACKUP);
            DictEszkozTipusParancsKonverzio[11].Add(SEND_FILE_INDEX, SEND_FILE_INDEX);
            DictEszkozTipusParancsKonverzio[2].Add(OFF, OFF);
            DictEszkozTipusParancsKonverzio[2].Add(SLEEP, SLEEP);
            DictEszkozTipusParancsKonverzio[2].Add(PARAMETER_VALASZ, PARAMETER_VALASZ);
            DictEszkozTipusParancsKonverzio[2].Add(ASYNC_PARAMETER_VERZIO, ASYNC_PARAMETER_VERZIO);
            DictEszkozTipusParancsKonverzio[2].Add(ASYNC_STATUS_LOG, ASYNC_STATUS_LOG);
            DictEszkozTipusParancsKonverzio[2].Add(ASYNC_WRITE_INDEX, ASYNC_WRITE_INDEX);
            // TERULETFIGYELES (100004) converts to 82 for type 2; for type 6 the same byte 82
            // means GET_MERO_MODUL.
            DictEszkozTipusParancsKonverzio[2].Add(TERULETFIGYELES, KULLANCS_TERULETFIGYELES);
            DictEszkozTipusParancsKonverzio[4].Add(OFF, OFF);
            DictEszkozTipusParancsKonverzio[4].Add(SLEEP, SLEEP);
            DictEszkozTipusParancsKonverzio[4].Add(GET_NAPLO_BACKUP, GET_NAPLO_BACKUP);
            DictEszkozTipusParancsKonverzio[4].Add(GET_NAPLO_PARTIAL, GET_NAPLO_PARTIAL);
            DictEszkozTipusParancsKonverzio[4].Add(PARAMETER_VALASZ, PARAMETER_VALASZ);
            DictEszkozTipusParancsKonverzio[4].Add(SET_STRUCTURE_PARAMETER, SET_STRUCTURE_PARAMETER);
            DictEszkozTipusParancsKonverzio[4].Add(SET_STRUCTURE, SET_STRUCTURE);
            DictEszkozTipusParancsKonverzio[4].Add(SET_STRUCTURE_VERSION, SET_STRUCTURE_VERSION);
            DictEszkozTipusParancsKonverzio[4].Add(START_STRUCTURE, START_STRUCTURE);
            DictEszkozTipusParancsKonverzio[4].Add(ASYNC_PARAMETER_VERZIO, ASYNC_PARAMETER_VERZIO);
            DictEszkozTipusParancsKonverzio[4].Add(ASYNC_WRITE_INDEX, ASYNC_WRITE_INDEX);
            DictEszkozTipusParancsKonverzio[4].Add(TERULETFIGYELES, KULLANCS_TERULETFIGYELES);
            // Type 9 converts the four *_TABLA keys; e.g. KARTYA_TABLA 100001 becomes 98.
            DictEszkozTipusParancsKonverzio[9].Add(BENTLEVO_TABLA, RFID_BENTLEVO_TABLA);
            DictEszkozTipusParancsKonverzio[9].Add(KARTYA_TABLA, RFID_KARTYA_TABLA);
            DictEszkozTipusParancsKonverzio[9].Add(KARTYA_CSOPORT_TABLA, RFID_KARTYA_CSOPORT_TABLA);
            DictEszkozTipusParancsKonverzio[9].Add(INDEX_TABLA, RFID_INDEX_TABLA);
            DictEszkozTipusParancsKonverzio[1].Add(BENTLEVO_TABLA, MULTI_RFID_BENTLEVO_TABLA);
            DictEszkozTipusParancsKonverzio[1].Add(KARTYA_TABLA, MULTI_RFID_KARTYA_TABLA);
            DictEszkozTipusParancsKonverzio[1].Add(KARTYA_CSOPORT_TABLA, MULTI_RFID_KARTYA_CSOPORT_TABLA);
            DictEszkozTipusParancsKonverzio[1].Add(INDEX_TABLA, MULTI_RFID_INDEX_TABLA);
            DictEszkozTipusParancsKonverzio[5].Add(COMMAND_LINE, COMMAND_LINE);
            DictEszkozTipusParancsKonverzio[5].Add(ASYNC_STATUS_LOG, ASYNC_STATUS_LOG);
            // Type 6 gets eleven explicit entries, the identity ones for its module commands plus
            // two converted KUSZOB_ERTEK keys.
            DictEszkozTipusParancsKonverzio[6].Add(SEND_MERO_MODUL_SZOFTVERFRISSITES, SEND_MERO_MODUL_SZOFTVERFRISSITES);
            DictEszkozTipusParancsKonverzio[6].Add(GET_NAPLO_BACKUP, GET_NAPLO_BACKUP);
            DictEszkozTipusParancsKonverzio[6].Add(SET_MERO_MODUL, SET_MERO_MODUL);
            DictEszkozTipusParancsKonverzio[6].Add(GET_MERO_MODUL, GET_MERO_MODUL);
            DictEszkozTipusParancsKonverzio[6].Add(SEND_SZABAD_HELYEK, SEND_SZABAD_HELYEK);
            DictEszkozTipusParancsKonverzio[6].Add(PARAMETER_VALASZ, PARAMETER_VALASZ);
            DictEszkozTipusParancsKonverzio[6].Add(ASYNC_PARAMETER_VERZIO, ASYNC_PARAMETER_VERZIO);
            DictEszkozTipusParancsKonverzio[6].Add(ASYNC_WRITE_INDEX, ASYNC_WRITE_INDEX);
            DictEszkozTipusParancsKonverzio[6].Add(GET_MERO_MODUL_STATUSZ, GET_MERO_MODUL_STATUSZ);
            // Type 6 also maps PARAMETER_VALASZ to 90 above, so for this type two different server
            // keys yield the same byte.
            DictEszkozTipusParancsKonverzio[6].Add(SEND_MERO_MODUL_KUSZOB_ERTEK, ZONA_VEZERLO_SEND_MERO_MODUL_KUSZOB_ERTEK);
            DictEszkozTipusParancsKonverzio[6].Add(SEND_OSSZES_MERO_MODUL_KUSZOB_ERTEK, ZONA_VEZERLO_SEND_OSSZES_MERO_MODUL_KUSZOB_ERTEK);
            DictEszkozTipusParancsKonverzio[13].Add(OFF, OFF);
            DictEszkozTipusParancsKonverzio[13].Add(SLEEP, SLEEP);
            DictEszkozTipusParancsKonverzio[13].Add(KEEP, KEEP);
            DictEszkozTipusParancsKonverzio[13].Add(GET_NAPLO_BACKUP, GET_NAPLO_BACKUP);
            DictEszkozTipusParancsKonverzio[13].Add(PARAMETER_VALASZ, PARAMETER_VALASZ);
            DictEszkozTipusParancsKonverzio[13].Add(ASYNC_PARAMETER_VERZIO, ASYNC_PARAMETER_VERZIO);
            DictEszkozTipusParancsKonverzio[13].Add(ASYNC_WRITE_INDEX, ASYNC_WRITE_INDEX);
            // Type 22 has no OFF or SLEEP entry, only the three SMS keys.
            DictEszkozTipusParancsKonverzio[22].Add(SMS_KULDES, SMS_KULDO_SMS_KULDES);
            DictEszkozTipusParancsKonverzio[22].Add(SMS_TORLES, SMS_KULDO_SMS_TORLES);
            DictEszkozTipusParancsKonverzio[22].Add(SMS_OLVASAS, SMS_KULDO_SMS_OLVASAS);
            DictEszkozTipusParancsKonverzio[25].Add(OFF, OFF);
            DictEszkozTipusParancsKonverzio[25].Add(SLEEP, SLEEP);
            // Type 25 also lists these four keys for selection, so each selected RELE or OC
            // command converts to 80.
            DictEszkozTipusParancsKonverzio[25].Add(RELE_BE, K3_RELE_BE);
            DictEszkozTipusParancsKonverzio[25].Add(RELE_KI, K3_RELE_KI);
            DictEszkozTipusParancsKonverzio[25].Add(OC_BE, K3_OC_BE);
            DictEszkozTipusParancsKonverzio[25].Add(OC_KI, K3_OC_KI);
            // The ROUTER_UTANI_SZOFTVERFRISSITES keys are converted for type 25 but not added to
            // its selectable list, so among the list methods only GetAllCommandList(25) returns
            // them.
            DictEszkozTipusParancsKonverzio[25].Add(ROUTER_UTANI_SZOFTVERFRISSITES_BE, K3_ROUTER_UTANI_SZOFTVERFRISSITES_BE);
            DictEszkozTipusParancsKonverzio[25].Add(ROUTER_UTANI_SZOFTVERFRISSITES_KI, K3_ROUTER_UTANI_SZOFTVERFRISSITES_KI);
            // Type 24 converts SEND_DATAS to 80 and the RELE keys to 88, and lists all three.
            DictEszkozTipusParancsKonverzio[24].Add(SEND_DATAS, INFOPULT_SET_DATA);
            DictEszkozTipusParancsKonverzio[24].Add(RELE_BE, INFOPULT_RELE_BE);
            DictEszkozTipusParancsKonverzio[24].Add(RELE_KI, INFOPULT_RELE_KI);
            DictEszkozTipusParancsKonverzio[26].Add(RELE_BE, RTK_SENTINEL_REMOTE_CAN_RELE_BE);
            DictEszkozTipusParancsKonverzio[26].Add(RELE_KI, RTK_SENTINEL_REMOTE_CAN_RELE_KI);
            DictEszkozTipusParancsKonverzio[26].Add(OC_BE, RTK_SENTINEL_REMOTE_CAN_OC_BE);
            DictEszkozTipusParancsKonverzio[26].Add(OC_KI, RTK_SENTINEL_REMOTE_CAN_OC_KI);
            DictEszkozTipusParancsKonverzio[30].Add(SEND_MOZGAS_JOGCIM, RFID_TERMINAL_SET_MOZGAS_JOGCIM);
            DictEszkozTipusParancsKonverzio[30].Add(BENTLEVO_TABLA, RFID_TERMINAL_BENTLEVO_TABLA);
            DictEszkozTipusParancsKonverzio[30].Add(KARTYA_TABLA, RFID_TERMINAL_KARTYA_TABLA);
            DictEszkozTipusParancsKonverzio[30].Add(KARTYA_CSOPORT_TABLA, RFID_TERMINAL_KARTYA_CSOPORT_TABLA);
            DictEszkozTipusParancsKonverzio[30].Add(INDEX_TABLA, RFID_TERMINAL_INDEX_TABLA);
            DictEszkozTipusParancsKonverzio[30].Add(RELE_BE, RFID_TERMINAL_RELE_BE);
            DictEszkozTipusParancsKonverzio[30].Add(RELE_KI, RFID_TERMINAL_RELE_KI);
            // Types 34, 35 and 36 each get the same six keys, each with its own family constants.
            DictEszkozTipusParancsKonverzio[34].Add(BENTLEVO_TABLA, RFID_READER4_BENTLEVO_TABLA);
            DictEszkozTipusParancsKonverzio[34].Add(KARTYA_TABLA, RFID_READER4_KARTYA_TABLA);
            DictEszkozTipusParancsKonverzio[34].Add(KARTYA_CSOPORT_TABLA, RFID_READER4_KARTYA_CSOPORT_TABLA);
            DictEszkozTipusParancsKonverzio[34].Add(INDEX_TABLA, RFID_READER4_INDEX_TABLA);
            DictEszkozTipusParancsKonverzio[34].Add(RELE_BE, RFID_READER4_RELE_BE);
            DictEszkozTipusParancsKonverzio[34].Add(RELE_KI, RFID_READER4_RELE_KI);
            DictEszkozTipusParancsKonverzio[36].Add(BENTLEVO_TABLA, RFID_READER4PIN_BENTLEVO_TABLA);
            DictEszkozTipusParancsKonverzio[36].Add(KARTYA_TABLA, RFID_READER4PIN_KARTYA_TABLA);
            DictEszkozTipusParancsKonverzio[36].Add(KARTYA_CSOPORT_TABLA, RFID_READER4PIN_KARTYA_CSOPORT_TABLA);
            DictEszkozTipusParancsKonverzio[36].Add(INDEX_TABLA, RFID_READER4PIN_INDEX_TABLA);
            DictEszkozTipusParancsKonverzio[36].Add(RELE_BE, RFID_READER4PIN_RELE_BE);
            DictEszkozTipusParancsKonverzio[36].Add(RELE_KI, RFID_READER4PIN_RELE_KI);
            DictEszkozTipusParancsKonverzio[35].Add(BENTLEVO_TABLA, RFID_READER4MIFARE_BENTLEVO_TABLA);
            DictEszkozTipusParancsKonverzio[35].Add(KARTYA_TABLA, RFID_READER4MIFARE_KARTYA_TABLA);
            DictEszkozTipusParancsKonverzio[35].Add(KARTYA_CSOPORT_TABLA, RFID_READER4MIFARE_KARTYA_CSOPORT_TABLA);
            DictEszkozTipusParancsKonverzio[35].Add(INDEX_TABLA, RFID_READER4MIFARE_INDEX_TABLA);
            DictEszkozTipusParancsKonverzio[35].Add(RELE_BE, RFID_READER4MIFARE_RELE_BE);
            DictEszkozTipusParancsKonverzio[35].Add(RELE_KI, RFID_READER4MIFARE_RELE_KI);
            // Types 37, 38 and 39 reuse the RFID_READER4 constants.
            DictEszkozTipusParancsKonverzio[37].Add(BENTLEVO_TABLA, RFID_READER4_BENTLEVO_TABLA);
            DictEszkozTipusParancsKonverzio[37].Add(KARTYA_TABLA, RFID_READER4_KARTYA_TABLA);
            DictEszkozTipusParancsKonverzio[37].Add(KARTYA_CSOPORT_TABLA, RFID_READER4_KARTYA_CSOPORT_TABLA);
            DictEszkozTipusParancsKonverzio[37].Add(INDEX_TABLA, RFID_READER4_INDEX_TABLA);
            DictEszkozTipusParancsKonverzio[37].Add(RELE_BE, RFID_READER4_RELE_BE);
            DictEszkozTipusParancsKonverzio[37].Add(RELE_KI, RFID_READER4_RELE_KI);
            DictEszkozTipusParancsKonverzio[38].Add(BENTLEVO_TABLA, RFID_READER4_BENTLEVO_TABLA);
            DictEszkozTipusParancsKonverzio[38].Add(KARTYA_TABLA, RFID_READER4_KARTYA_TABLA);
            DictEszkozTipusParancsKonverzio[38].Add(KARTYA_CSOPORT_TABLA, RFID_READER4_KARTYA_CSOPORT_TABLA);
            DictEszkozTipusParancsKonverzio[38].Add(INDEX_TABLA, RFID_READER4_INDEX_TABLA);
            DictEszkozTipusParancsKonverzio[38].Add(RELE_BE, RFID_READER4_RELE_BE);
            DictEszkozTipusParancsKonverzio[38].Add(RELE_KI, RFID_READER4_RELE_KI);
            DictEszkozTipusParancsKonverzio[39].Add(BENTLEVO_TABLA, RFID_READER4_BENTLEVO_TABLA);
            DictEszkozTipusParancsKonverzio[39].Add(KARTYA_TABLA, RFID_READER4_KARTYA_TABLA);
            DictEszkozTipusParancsKonverzio[39].Add(KARTYA_CSOPORT_TABLA, RFID_READER4_KARTYA_CSOPORT_TABLA);
            DictEszkozTipusParancsKonverzio[39].Add(INDEX_TABLA, RFID_READER4_INDEX_TABLA);
            DictEszkozTipusParancsKonverzio[39].Add(RELE_BE, RFID_READER4_RELE_BE);
            DictEszkozTipusParancsKonverzio[39].Add(RELE_KI, RFID_READER4_RELE_KI);
            DictEszkozTipusParancsKonverzio[46].Add(SLEEP, SLEEP);
            // The key is an int constant, cast to UInt32 to match the inner dictionary.
            DictEszkozTipusParancsKonverzio[46].Add((UInt32)ATCSATOLAS, WEATHER_STATION_ATCSATOLAS);
            DictEszkozTipusParancsKonverzio[54].Add(SLEEP, SLEEP);
            DictEszkozTipusParancsKonverzio[54].Add(OFF, OFF);
            DictEszkozTipusParancsKonverzio[54].Add(RELE_BE, TALSATIX_WEATHER_STATION_RELE_BE);
            DictEszkozTipusParancsKonverzio[54].Add(RELE_KI, TALSATIX_WEATHER_STATION_RELE_KI);
            DictEszkozTipusParancsKonverzio[54].Add(OC_BE, TALSATIX_WEATHER_STATION_OC_BE);
            DictEszkozTipusParancsKonverzio[54].Add(OC_KI, TALSATIX_WEATHER_STATION_OC_KI);
            DictEszkozTipusParancsKonverzio[63].Add(SEND_MOZGAS_JOGCIM, MUNKAIDO_TERMINAL_SET_MOZGAS_JOGCIM);
            DictEszkozTipusParancsKonverzio[63].Add(BENTLEVO_TABLA, MUNKAIDO_TERMINAL_BENTLEVO_TABLA);
            DictEszkozTipusParancsKonverzio[63].Add(KARTYA_TABLA, MUNKAIDO_TERMINAL_KARTYA_TABLA);
            DictEszkozTipusParancsKonverzio[63].Add(KARTYA_CSOPORT_TABLA, MUNKAIDO_TERMINAL_KARTYA_CSOPORT_TABLA);
            DictEszkozTipusParancsKonverzio[63].Add(INDEX_TABLA, MUNKAIDO_TERMINAL_INDEX_TABLA);
            DictEszkozTipusParancsKonverzio[63].Add(RELE_BE, MUNKAIDO_TERMINAL_RELE_BE);
            DictEszkozTipusParancsKonverzio[63].Add(RELE_KI, MUNKAIDO_TERMINAL_RELE_KI);
            DictEszkozTipusParancsKonverzio[73].Add(SLEEP, SLEEP);
            DictEszkozTipusParancsKonverzio[73].Add(OFF, OFF);
            DictEszkozTipusParancsKonverzio[73].Add(GET_NODE_STATUSZ, GET_NODE_STATUSZ);
            // Type 73 converts the WEATHER_STATION_INSTALL and ONTOZES keys; type 70 below gets
            // the same set without ONTOZES.
            DictEszkozTipusParancsKonverzio[73].Add((UInt32)WEATHER_STATION_INSTALL, TALSATIX_WEATHER_STATION_BAZIS_INSTALL);
            DictEszkozTipusParancsKonverzio[73].Add((UInt32)ONTOZES_BE, TALSATIX_WEATHER_STATION_BAZIS_ONTOZES_BE);
            DictEszkozTipusParancsKonverzio[73].Add((UInt32)ONTOZES_KI, TALSATIX_WEATHER_STATION_BAZIS_ONTOZES_KI);
            DictEszkozTipusParancsKonverzio[70].Add(SLEEP, SLEEP);
            DictEszkozTipusParancsKonverzio[70].Add(OFF, OFF);
            DictEszkozTipusParancsKonverzio[70].Add(GET_NODE_STATUSZ, GET_NODE_STATUSZ);
            DictEszkozTipusParancsKonverzio[70].Add((UInt32)WEATHER_STATION_INSTALL, TALSATIX_WEATHER_STATION_BAZIS_INSTALL);
            // Type 77 has a single explicit entry.
            DictEszkozTipusParancsKonverzio[77].Add(SEND_DATAS, ADAGOLO_SET_DATA);
            // Types 88 to 93 repeat the RFID_READER4 mapping unchanged.
            DictEszkozTipusParancsKonverzio[88].Add(BENTLEVO_TABLA, RFID_READER4_BENTLEVO_TABLA);
            DictEszkozTipusParancsKonverzio[88].Add(KARTYA_TABLA, RFID_READER4_KARTYA_TABLA);
            DictEszkozTipusParancsKonverzio[88].Add(KARTYA_CSOPORT_TABLA, RFID_READER4_KARTYA_CSOPORT_TABLA);
            DictEszkozTipusParancsKonverzio[88].Add(INDEX_TABLA, RFID_READER4_INDEX_TABLA);
            DictEszkozTipusParancsKonverzio[88].Add(RELE_BE, RFID_READER4_RELE_BE);
            DictEszkozTipusParancsKonverzio[88].Add(RELE_KI, RFID_READER4_RELE_KI);
            DictEszkozTipusParancsKonverzio[89].Add(BENTLEVO_TABLA, RFID_READER4_BENTLEVO_TABLA);
            DictEszkozTipusParancsKonverzio[89].Add(KARTYA_TABLA, RFID_READER4_KARTYA_TABLA);
            DictEszkozTipusParancsKonverzio[89].Add(KARTYA_CSOPORT_TABLA, RFID_READER4_KARTYA_CSOPORT_TABLA);
            DictEszkozTipusParancsKonverzio[89].Add(INDEX_TABLA, RFID_READER4_INDEX_TABLA);
            DictEszkozTipusParancsKonverzio[89].Add(RELE_BE, RFID_READER4_RELE_BE);
            DictEszkozTipusParancsKonverzio[89].Add(RELE_KI, RFID_READER4_RELE_KI);
            DictEszkozTipusParancsKonverzio[90].Add(BENTLEVO_TABLA, RFID_READER4_BENTLEVO_TABLA);
            DictEszkozTipusParancsKonverzio[90].Add(KARTYA_TABLA, RFID_READER4_KARTYA_TABLA);
            DictEszkozTipusParancsKonverzio[90].Add(KARTYA_CSOPORT_TABLA, RFID_READER4_KARTYA_CSOPORT_TABLA);
            DictEszkozTipusParancsKonverzio[90].Add(INDEX_TABLA, RFID_READER4_INDEX_TABLA);
            DictEszkozTipusParancsKonverzio[90].Add(RELE_BE, RFID_READER4_RELE_BE);
            DictEszkozTipusParancsKonverzio[90].Add(RELE_KI, RFID_READER4_RELE_KI);
            DictEszkozTipusParancsKonverzio[91].Add(BENTLEVO_TABLA, RFID_READER4_BENTLEVO_TABLA);
            DictEszkozTipusParancsKonverzio[91].Add(KARTYA_TABLA, RFID_READER4_KARTYA_TABLA);
            DictEszkozTipusParancsKonverzio[91].Add(KARTYA_CSOPORT_TABLA, RFID_READER4_KARTYA_CSOPORT_TABLA);
            DictEszkozTipusParancsKonverzio[91].Add(INDEX_TABLA, RFID_READER4_INDEX_TABLA);
            DictEszkozTipusParancsKonverzio[91].Add(RELE_BE, RFID_READER4_RELE_BE);
            DictEszkozTipusParancsKonverzio[91].Add(RELE_KI, RFID_READER4_RELE_KI);
            DictEszkozTipusParancsKonverzio[92].Add(BENTLEVO_TABLA, RFID_READER4_BENTLEVO_TABLA);
            DictEszkozTipusParancsKonverzio[92].Add(KARTYA_TABLA, RFID_READER4_KARTYA_TABLA);
            DictEszkozTipusParancsKonverzio[92].Add(KARTYA_CSOPORT_TABLA, RFID_READER4_KARTYA_CSOPORT_TABLA);
            DictEszkozTipusParancsKonverzio[92].Add(INDEX_TABLA, RFID_READER4_INDEX_TABLA);
            DictEszkozTipusParancsKonverzio[92].Add(RELE_BE, RFID_READER4_RELE_BE);
            DictEszkozTipusParancsKonverzio[92].Add(RELE_KI, RFID_READER4_RELE_KI);
            DictEszkozTipusParancsKonverzio[93].Add(BENTLEVO_TABLA, RFID_READER4_BENTLEVO_TABLA);
            DictEszkozTipusParancsKonverzio[93].Add(KARTYA_TABLA, RFID_READER4_KARTYA_TABLA);
            DictEszkozTipusParancsKonverzio[93].Add(KARTYA_CSOPORT_TABLA, RFID_READER4_KARTYA_CSOPORT_TABLA);
            DictEszkozTipusParancsKonverzio[93].Add(INDEX_TABLA, RFID_READER4_INDEX_TABLA);
            DictEszkozTipusParancsKonverzio[93].Add(RELE_BE, RFID_READER4_RELE_BE);
            DictEszkozTipusParancsKonverzio[93].Add(RELE_KI, RFID_READER4_RELE_KI);
            // Type 145 repeats type 2's set, converting TERULETFIGYELES through
            // KULLANCS2_TERULETFIGYELES, which has the same value 82.
            DictEszkozTipusParancsKonverzio[145].Add(OFF, OFF);
            DictEszkozTipusParancsKonverzio[145].Add(SLEEP, SLEEP);
            DictEszkozTipusParancsKonverzio[145].Add(PARAMETER_VALASZ, PARAMETER_VALASZ);
            DictEszkozTipusParancsKonverzio[145].Add(ASYNC_PARAMETER_VERZIO, ASYNC_PARAMETER_VERZIO);
            DictEszkozTipusParancsKonverzio[145].Add(ASYNC_STATUS_LOG, ASYNC_STATUS_LOG);
            DictEszkozTipusParancsKonverzio[145].Add(ASYNC_WRITE_INDEX, ASYNC_WRITE_INDEX);
            DictEszkozTipusParancsKonverzio[145].Add(TERULETFIGYELES, KULLANCS2_TERULETFIGYELES);
            // Type 150 maps sixteen int server keys to BSSD bytes; e.g. DEVICE_TEST 100130 becomes
            // 242. No base code is overridden, since all keys here exceed 255.
            DictEszkozTipusParancsKonverzio[150].Add((UInt32)FLASH_READ, BSSD_FLASH_READ);
            DictEszkozTipusParancsKonverzio[150].Add((UInt32)SERVICE, BSSD_SERVICE);
            DictEszkozTipusParancsKonverzio[150].Add((UInt32)LOGIN, BSSD_LOGIN);
            DictEszkozTipusParancsKonverzio[150].Add((UInt32)DYN_DATA_VERSION_SET, BSSD_DYN_DATA_VERSION_SET);
            DictEszkozTipusParancsKonverzio[150].Add((UInt32)OUTPUT_STATE_SET, BSSD_OUTPUT_STATE_SET);
            DictEszkozTipusParancsKonverzio[150].Add((UInt32)OUTPUT_STATE_SET_ALL, BSSD_OUTPUT_STATE_SET_ALL);
            DictEszkozTipusParancsKonverzio[150].Add((UInt32)ALERT_ACKNOWLEDGE, BSSD_ALERT_ACKNOWLEDGE);
            DictEszkozTipusParancsKonverzio[150].Add((UInt32)IP_PING_ERRORS, BSSD_IP_PING_ERRORS);
            DictEszkozTipusParancsKonverzio[150].Add((UInt32)DINAMUKUS_PARAMETER_SET, BSSD_DINAMIKUS_PARAMETER_SET);
            DictEszkozTipusParancsKonverzio[150].Add((UInt32)DINAMUKUS_PARAMETER_GET, BSSD_DINAMIKUS_PARAMETER_GET);
            DictEszkozTipusParancsKonverzio[150].Add((UInt32)DINAMUKUS_PARAMETER_SET_ALL, BSSD_DINAMIKUS_PARAMETER_SET_ALL);
            DictEszkozTipusParancsKonverzio[150].Add((UInt32)DINAMUKUS_PARAMETER_GET_ALL, BSSD_DINAMIKUS_PARAMETER_GET_ALL);
            DictEszkozTipusParancsKonverzio[150].Add((UInt32)ORNO_INSTALL, BSSD_ORNO_INSTALL);
            DictEszkozTipusParancsKonverzio[150].Add((UInt32)ORNO_UNINSTALL, BSSD_ORNO_UNINSTALL);
            DictEszkozTipusParancsKonverzio[150].Add((UInt32)ORNO_QUERY_DATAS, BSSD_ORNO_QUERY_DATAS);
            DictEszkozTipusParancsKonverzio[150].Add((UInt32)DEVICE_TEST, BSSD_DEVICE_TEST);
            #endregion

            #region DictEszkozTipusParancsList feltöltése Command-ból

            // List additions are appended after the eight defaults and are not checked against the
            // conversion table. An entry listed here but not converted makes GetCommand throw for
            // that type.
            DictEszkozTipusParancsList[2].Add(DictParancs[OFF]);
            DictEszkozTipusParancsList[2].Add(DictParancs[SLEEP]);
            DictEszkozTipusParancsList[4].Add(DictParancs[OFF]);
            DictEszkozTipusParancsList[4].Add(DictParancs[SLEEP]);
            DictEszkozTipusParancsList[6].Add(DictParancs[SEND_MERO_MODUL_SZOFTVERFRISSITES]);
            DictEszkozTipusParancsList[6].Add(DictParancs[GET_MERO_MODUL_STATUSZ]);
            // ANALOG_ERTEKEK_NULLAZASA and ANALOG_ERTEKEK_MENTESE (300, 301) are selectable for
            // type 6 but have no conversion entry.
            DictEszkozTipusParancsList[6].Add(DictParancs[ANALOG_ERTEKEK_NULLAZASA]);
            DictEszkozTipusParancsList[6].Add(DictParancs[ANALOG_ERTEKEK_MENTESE]);
            // Only SEND_OSSZES_MERO_MODUL_KUSZOB_ERTEK is listed for type 6, while both
            // KUSZOB_ERTEK keys are converted.
            DictEszkozTipusParancsList[6].Add(DictParancs[SEND_OSSZES_MERO_MODUL_KUSZOB_ERTEK]);
            DictEszkozTipusParancsList[13].Add(DictParancs[OFF]);
            DictEszkozTipusParancsList[13].Add(DictParancs[SLEEP]);
            DictEszkozTipusParancsList[13].Add(DictParancs[KEEP]);
            // Remove finds the entry because the loop added the very object stored in DictParancs,
            // leaving type 22's list with seven entries. If the object were absent, Remove would
            // return false and change nothing.
            DictEszkozTipusParancsList[22].Remove(DictParancs[SET_DATETIME]);
            DictEszkozTipusParancsList[25].Add(DictParancs[OFF]);
            DictEszkozTipusParancsList[25].Add(DictParancs[SLEEP]);
            DictEszkozTipusParancsList[25].Add(DictParancs[RELE_BE]);
            DictEszkozTipusParancsList[25].Add(DictParancs[RELE_KI]);
            DictEszkozTipusParancsList[25].Add(DictParancs[OC_BE]);
            DictEszkozTipusParancsList[25].Add(DictParancs[OC_KI]);
            DictEszkozTipusParancsList[24].Add(DictParancs[RELE_BE]);
            DictEszkozTipusParancsList[24].Add(DictParancs[RELE_KI]);
            DictEszkozTipusParancsList[24].Add(DictParancs[SEND_DATAS]);
            DictEszkozTipusParancsList[30].Add(DictParancs[SEND_MOZGAS_JOGCIM]);
            DictEszkozTipusParancsList[46].Add(DictParancs[SLEEP]);
            // Indexing DictParancs with the cast key works because 100056 was added above; a
            // missing key would throw here.
            DictEszkozTipusParancsList[46].Add(DictParancs[(UInt32)ATCSATOLAS]);
            DictEszkozTipusParancsList[54].Add(DictParancs[SLEEP]);
            DictEszkozTipusParancsList[63].Add(DictParancs[SEND_MOZGAS_JOGCIM]);
            DictEszkozTipusParancsList[73].Add(DictParancs[SLEEP]);
            DictEszkozTipusParancsList[73].Add(DictParancs[GET_NODE_STATUSZ]);
            DictEszkozTipusParancsList[73].Add(DictParancs[(UInt32)WEATHER_STATION_INSTALL]);
            DictEszkozTipusParancsList[70].Add(DictParancs[SLEEP]);
            DictEszkozTipusParancsList[70].Add(DictParancs[GET_NODE_STATUSZ]);
            DictEszkozTipusParancsList[70].Add(DictParancs[(UInt32)WEATHER_STATION_INSTALL]);
            // Type 12 gets relay commands in its list without conversion entries: GSMAtjelzoDevice
            // sends them itself as its control packet.
            DictEszkozTipusParancsList[12].Add(DictParancs[RELE_BE]);
            // Type 12 has no explicit conversion entries, so GetAllCommandList(12) returns only
            // the 21 base commands and omits these two.
            DictEszkozTipusParancsList[12].Add(DictParancs[RELE_KI]);
            DictEszkozTipusParancsList[145].Add(DictParancs[OFF]);
            DictEszkozTipusParancsList[145].Add(DictParancs[SLEEP]);
            #endregion
        }
        #endregion

        #region Statikus metódusok
        /// <summary>
        /// Returns the stored name when the code is known, even if that name is empty
        /// (GetName(100070) gives an empty string). Otherwise it returns the decimal text; e.g.
        /// GetName(7) gives "7".
        /// </summary>
        public static string GetName(UInt32 command)
        {
            if (DictParancs.ContainsKey(command))
                return DictParancs[command].Nev;
            return command.ToString();
        }

        /// <summary>
        /// Two lookups with no fallback: an unknown type, or a code not converted for that type,
        /// throws KeyNotFoundException. For example, GetCommand(100010, 25) gives 80,
        /// GetCommand(16, 9) gives 16 through the identity map, and GetCommand(100010, 9) throws.
        /// </summary>
        public static byte GetCommand(UInt32 parancsKod, int eszkozTipus)
        {
            return DictEszkozTipusParancsKonverzio[eszkozTipus][parancsKod];
        }
        /// <summary>
        /// Casts the enum to its int value, so enum members must equal the DBEszkozTipus ids used
        /// as keys.
        /// </summary>
        public static byte GetCommand(UInt32 parancsKod, EszkozTipus eszkozTipus)
        {
            return GetCommand(parancsKod, (int)eszkozTipus);
        }
        /// <summary>
        /// Returns the stored list itself, not a copy, so changes made by a caller persist for
        /// every later caller. Throws KeyNotFoundException for an unknown type.
        /// </summary>
        public static List<DBParancs> GetCommandList(int eszkozTipus)
        {
            return DictEszkozTipusParancsList[eszkozTipus];
        }
        public static List<DBParancs> GetCommandList(EszkozTipus eszkozTipus)
        {
            return GetCommandList((int)eszkozTipus);
        }
        /// <summary>
        /// Builds a fresh list of the DBParancs entries for every code the type can convert, in the
        /// order the inner dictionary enumerates its keys. Every conversion key is also a
        /// DictParancs key, so the inner lookup does not fail; for type 9 the result holds the 21
        /// base commands plus the four *_TABLA commands.
        /// </summary>
        public static List<DBParancs> GetAllCommandList(int eszkozTipus)
        {
            List<DBParancs> ret = new List<DBParancs>();
            foreach (UInt32 key in DictEszkozTipusParancsKonverzio[eszkozTipus].Keys)
            {
                ret.Add(DictParancs[key]);
            }

            return ret;
        }
        public static List<DBParancs> GetAllCommandList(EszkozTipus eszkozTipus)
        {
            return GetAllCommandList((int)eszkozTipus);
        }
        /// <summary>
        /// Ignores eszkozTipus and returns a new list of the six commands with an SMSParancs value,
        /// in the fixed order ID, ID_NEW, STATUS, RESET, SET_SETTING, GET_SETTING.
        /// </summary>
        public static List<DBParancs> GetCommandListForSMSSender(int eszkozTipus)
        {
            List<DBParancs> ret = new List<DBParancs>();
            ret.Add(DictParancs[ID]);
            ret.Add(DictParancs[ID_NEW]);
            ret.Add(DictParancs[STATUS]);
            ret.Add(DictParancs[RESET]);
            ret.Add(DictParancs[SET_SETTING]);
            ret.Add(DictParancs[GET_SETTING]);
            return ret;
        }
        public static List<DBParancs> GetCommandListForSMSSender(EszkozTipus eszkozTipus)
        {
            return GetCommandListForSMSSender((int)eszkozTipus);
        }
        #endregion
    }
}
