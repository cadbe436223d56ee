/*
 * Byte codes 1–41. Up to MNG_OFF_MODE (25) they equal Kullancs3NSParameterName, but from
 * DISABLE_GPS on the codes differ, so a value cast from one enum to the other changes meaning.
 */
namespace TalsaTix.Devices.Patrol
{
    public enum PatrolParameterName : byte
    {
        GSM_IP_CIM = 1,
        GSM_PORT = 2,
        GSM_TCP_UDP = 3,
        GSM_APN = 4,
        GSM_PPP_FELHASZNALO = 5,
        GSM_PPP_JELSZO = 6,
        GSM_MAX_HIBA_SZAM = 7,
        GSM_TOTAL_HIBA_SZAM = 8,

        MNG_TEL = 9,
        MNG_WAKE_PERIOD_TIME = 10,
        MNG_ACTIVE_PERIOD_TIME = 11,
        MNG_SLEEP_PERIOD_TIME = 12,
        MNG_STANDBY_PERIOD_TIME = 13,

        LOG_MAX_COUNT = 14,
        LOG_CLOSE_PERIOD_TIME = 15,
        LOG_STATUSZ_PERIOD_TIME = 16,

        KEEP_ALIVE_TIME = 17,
        MNG_GPS_RESET_PERIOD_TIME = 18,
        GPS_HIBERNATE = 19,

        GSENS_TRESHOLD = 20,
        GSENS_DEBOUNCE = 21,
        GSENS_PERIOD = 22,
        MOZGAS_RIASZTAS_FENNTARTASI_IDO = 23,
        MNG_ONLINE_MOD_ON = 24,
        MNG_OFF_MODE = 25,

        DISABLE_GSENSOR = 26,
        DISABLE_RTC = 27,
        DISABLE_SD = 28,
        DISABLE_GPS = 29,
        DISABLE_FLASH = 30,
        DISABLE_LED = 31,

        GSM_ON_PERIOD_TIME = 32,
        GSM_OFF_PERIOD_TIME = 33,

        /// <summary>
        /// Names here reuse other enums' names with different numbers; e.g. KARTYA_MEGTARTAS_IDEJE
        /// is 5 in MunkaidoTerminalParameterName.
        /// </summary>
        KARTYA_MEGTARTAS_IDEJE = 34,
        ZUMMER_IDEJE_OK = 35,
        RFID_ACTIVE_TIME = 36,

        /// <summary>
        /// The five WATCHDOG_ members take codes 37–41, so a new member would start at 42.
        /// </summary>
        WATCHDOG_KEZDESI_ORA = 37,
        WATCHDOG_VEG_ORA = 38,
        WATCHDOG_PERIOD_TIME = 39,
        WATCHDOG_ALERT_TIME = 40,
        WATCHDOG_BEKAPCSOLASA = 41,
    }
}
