/*
 * Byte codes 1–23. Codes 1–12 follow RTKSentinelRemoteCanParameterName, and the enums diverge from
 * 13.
 */
namespace TalsaTix.Devices.WeatherStation
{
    public enum WeatherStationParameterName : byte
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

        LOG_MAX_COUNT = 10,
        LOG_CLOSE_PERIOD_TIME = 11,
        LOG_STATUSZ_PERIOD_TIME = 12,
        LOG_MERES_PERIOD_TIME = 13,

        MNG_WAKE_PERIOD_TIME = 14,
        MNG_WAKE_PERIOD_TIME_LOW = 15,
        MNG_ACTIVE_PERIOD_TIME = 16,
        MNG_SLEEP_PERIOD_TIME = 17,
        MNG_STANDBY_PERIOD_TIME = 18,
        MNG_STANDBY_MEASURE_TIME = 19,
        MNG_ONLINE_MOD_ON = 20,
        MNG_BATTERY_MIN_VOLTAGE = 21,
        CR1000_TABLA_DEFINICIO = 22,

        /// <summary>
        /// Duplicate values compile in C# but make name lookup ambiguous, so the next added member
        /// takes 24.
        /// </summary>
        GSM_NO_GPRS_DATA_RESTART = 23,
    }
}
