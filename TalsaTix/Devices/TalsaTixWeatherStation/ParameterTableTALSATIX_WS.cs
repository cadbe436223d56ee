/*
 * Defines an eight-member direction enum and this station's byte-valued parameter codes, 0x01 to
 * 0x1D, in declaration order without gaps.
 */
namespace TalsaTix.Devices.TalsaTixWeatherStation
{
    /// <summary>
    /// Only ESZAK is set explicitly to 0, and the rest count up from 1 to 7.
    /// TalsaTixWeatherStationCommon declares an identical but separate SzeliranyEnum, so converting
    /// between the two needs a cast.
    /// </summary>
    public enum SzeliranyEnum { ESZAK = 0, ESZAK_KELET, KELET, DEL_KELET, DEL, DEL_NYUGAT, NYUGAT, ESZAK_NYUGAT };

    public enum TalsaTixWeatherStationParameterName : byte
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
        GSM_ON_PERIOD_TIME = 0x0E,
        GSM_OFF_PERIOD_TIME = 0x0F,
        MNG_OFF_MODE = 0x10,
        MNG_ONLINE_MOD_ON = 0x11,
        // LOG

        LOG_MAX_COUNT = 0x12,
        LOG_CLOSE_PERIOD_TIME = 0x13,
        LOG_STATUSZ_PERIOD_TIME = 0x14,
        LOG_MERES_PERIOD_TIME = 0x15,
        // GSENS

        GSENS_TRESHOLD = 0x16,
        GSENS_DEBOUNCE = 0x17,
        GSENS_PERIOD = 0x18,

        MOZGAS_RIASZTAS_FENNTARTASI_IDO = 0x19,
        MNG_GPS_RESET_PERIOD_TIME = 0x1A,

        //SMS feltöltési hibák miatt speciális SMS profil
        RIASZTAS_SMS = 0x1B,
        TEMPLATE = 0x1C,

        /// <summary>
        /// RIASZTAS at 0x1D is the highest code, so a new member takes 0x1E.
        /// </summary>
        RIASZTAS = 0x1D,

    };
}
