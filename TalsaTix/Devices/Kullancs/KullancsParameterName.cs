/*
 * Names byte-valued parameter codes 0x01 to 0x1C, grouped under the section comments and numbered
 * in declaration order without gaps. The next free code is 0x1D, and the byte type caps the list
 * at 0xFF.
 */
namespace TalsaTix.Devices.Kullancs
{
    public enum KullancsParameterName : byte
    {
        // GSM

        GSM_IP_CIM = 0x01,
        GSM_PORT = 0x02,
        GSM_TCP_UDP = 0x03,
        GSM_APN = 0x04,
        GSM_PPP_FELHASZNALO = 0x05,
        GSM_PPP_JELSZO = 0x06,
        GSM_MAX_HIBA_SZAM = 0x07,
        GSM_TOTAL_HIBA_SZAM = 0x08,

        // MNG
        MNG_TEL = 0x09,
        MNG_WAKE_PERIOD_TIME = 0x0A,
        MNG_ACTIVE_PERIOD_TIME = 0x0B,
        MNG_SLEEP_PERIOD_TIME = 0x0C,
        MNG_STANDBY_PERIOD_TIME = 0x0D,
        /// <summary>
        /// Codes 0x01 to 0x0D match Kullancs2 name for name. From 0x0E the two lists diverge:
        /// KEEP_ALIVE_TIME is 0x19 here but 0x10 there. Convert between the two enums by name, not
        /// by casting the number.
        /// </summary>
        MNG_GPS_RESET_PERIOD_TIME = 0x0E,
        MNG_LOG_STATUS_PERIOD_TIME = 0x0F,
        MNG_LOG_WRITE_PERIOD_TIME = 0x10,
        MNG_LED_ON = 0x11,
        MNG_ONLINE_MOD_ON = 0x12,
        MNG_HIBERNATE_MOD_ON = 0x13,

        // GSENS
        GSENS_TRESHOLD = 0x14,
        GSENS_DEBOUNCE = 0x15,
        GSENS_PERIOD = 0x16,

        // VELOCITY
        VELOCITY_AVERAGE_DIV = 0x17,
        VELOCITY_ALERT_TRESHOLD = 0x18,

        KEEP_ALIVE_TIME = 0x19,
        GPS_ALERT_DISTANCE = 0x1A,

        IS_HOMERO_FIGYELES = 0x1B,
        IS_FIX_TAP = 0x1C,

    };
}
