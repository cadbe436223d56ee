/*
 * Byte codes 1–37. Codes 1–25 equal those in PatrolParameterName, after which the two enums
 * diverge: DISABLE_GPS is 30 here and 29 in Patrol.
 */
namespace TalsaTix.Devices.Kullancs3NS
{
    public enum Kullancs3NSParameterName : byte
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
        /// <summary>
        /// DISABLE_CAN at 29 pushes the later DISABLE_ codes one above Patrol's, and DISABLE_GSM at
        /// 31 has no Patrol member.
        /// </summary>
        DISABLE_CAN = 29,
        DISABLE_GPS = 30,
        DISABLE_GSM = 31,
        DISABLE_FLASH = 32,
        DISABLE_LED = 33,

        GSM_ON_PERIOD_TIME = 34,
        GSM_OFF_PERIOD_TIME = 35,
        GPS_VALOS_LED = 36,
        RFID_KIKAPCSOLAS_KESLETETES = 37,
    }
}
