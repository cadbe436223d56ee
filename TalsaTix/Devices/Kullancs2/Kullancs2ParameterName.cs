/*
 * Names byte-valued parameter codes 0x01 to 0x2E, and every code in that range is used exactly
 * once. Declaration order is not value order, so read the whole list before choosing a new code.
 * The next free code is 0x2F.
 */
namespace TalsaTix.Devices.Kullancs2
{
    public enum Kullancs2ParameterName : byte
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
        
        // LOG

        LOG_MAX_COUNT = 0x0E,
        LOG_CLOSE_PERIOD_TIME = 0x0F,
        KEEP_ALIVE_TIME = 0x10,
        MNG_GPS_RESET_PERIOD_TIME = 0x11,
        
        GPS_ALERT_DISTANCE = 0x12,

        // GSENS

        GSENS_TRESHOLD = 0x13,
        GSENS_DEBOUNCE = 0x14,
        GSENS_PERIOD = 0x15,

        MNG_ONLINE_MOD_ON = 0x16,
        MNG_OFF_MODE = 0x17,

        //KOPOGÁSI RIASZTÁS
        MOZGAS_RIASZTAS = 0x26,
        /// <summary>
        /// This code (0x27) and MOZGAS_RIASZTAS above it (0x26) are higher than the DISABLE_ codes
        /// 0x18 to 0x1D declared after them.
        /// </summary>
        MOZGAS_RIASZTAS_FENNTARTASI_IDO = 0x27,
        // Szenzorok tiltása
        DISABLE_GSENSOR = 0x18,
        DISABLE_TEMP_W1 = 0x19,
        DISABLE_TEMP_TCN75 = 0x1A,
        DISABLE_LED = 0x1B,
        DISABLE_GPS = 0x1C,
        DISABLE_SD = 0x1D,

        /// <summary>
        /// MM_ID_n is 0x1E + n, so MM_ID_2 is 0x20 and MM_ID_3 is 0x21.
        /// </summary>
        MM_ID_0 = 0x1E,
        MM_ID_1 = 0x1F,
        MM_ID_2 = 0x20,
        MM_ID_3 = 0x21,

        STRUKTURA_INICIALIZALAS_IDO = 0x22,
        GSM_ON_PERIOD_TIME = 0x23,
        GSM_OFF_PERIOD_TIME = 0x24,

        GPS_HIBERNATE = 0x28,
        //SMS feltöltési hibák miatt speciális SMS profil
        MOZGAS_RIASZTAS_SMS = 0x29,

        GPS_VALOS_LED = 0x2A,

        SZAKADO_SZAL_RIASZTAS = 0x2B,
        
        /// <summary>
        /// DISABLE_RS485 is 0x25, apart from the other DISABLE_ codes at 0x18 to 0x1D, so the
        /// DISABLE_ codes are not one range.
        /// </summary>
        DISABLE_RS485 = 0x25,
        MM_POWER = 0x2C,

        MM_W1_LEVEL = 0x2D,
        MM_W1_TRESHOLD = 0x2E,
    };

}
