/*
 * Names this base station's byte-valued parameter codes, 0x01 to 0x25, in declaration order
 * without gaps. The #region only folds the enum in the editor and has no effect on the values.
 */
namespace TalsaTix.Devices.TalsaTixWeatherStationBazis
{
    #region Enums
    public enum TalsaTixWeatherStationBazisParameterName : byte
    {
        //LORA parameters:
        LORA_CHANNEL = 0x01,
        /// <summary>
        /// Codes 0x01 to 0x14 have the same names and values as the KisNode and NagyNode enums, so
        /// values in that range agree across the three by number.
        /// </summary>
        LORA_POWER = 0x02,
        LORA_BANDWIDTH = 0x03,
        LORA_SPREADFACTOR = 0x04,
        LORA_LNABOOST = 0x05,
        LORA_CODINGRATE = 0x06,
        LORA_TIMEOUT = 0x07,
        // LOG
        LOG_MAX_COUNT = 0x08,
        LOG_CLOSE_PERIOD_TIME = 0x09,
        LOG_STATUSZ_PERIOD_TIME = 0x0A,

        GSZENZOR_ELDOLES_KUSZOB = 0x0B,
        SZENZOR_AKTIV = 0x0C,
        LEVELNEDVESSEG_KALIBRALAS = 0x0D,
        ESOSZENZOR_KALIBRALAS = 0x0E,

        //MANAGEMENT parameters:
        MNG_RADIO_STATE_TIME = 0x0F,
        MNG_RADIO_PERIOD_TIME = 0x10,
        MNG_MERES_STATE_TIME = 0x11,
        MNG_MERES_PERIOD_TIME = 0x12,
        MNG_GPS_STATE_TIME = 0x13,
        MNG_GPS_RESET_PERIOD_TIME = 0x14,
        /// <summary>
        /// From 0x15 the lists diverge: here 0x15 is MNG_GSM_STATE_TIME, while both node enums give
        /// 0x15 to SZENZOR_AKTIV_2.
        /// </summary>
        MNG_GSM_STATE_TIME = 0x15,
        MNG_GSM_PERIOD_TIME = 0x16,

        // GSM
        GSM_IP_CIM = 0x17,
        GSM_PORT = 0x18,
        GSM_TCP_UDP = 0x19,
        GSM_APN = 0x1A,
        GSM_PPP_FELHASZNALO = 0x1B,
        GSM_PPP_JELSZO = 0x1C,
        GSM_MAX_HIBA_SZAM = 0x1D,
        GSM_TOTAL_HIBA_SZAM = 0x1E,
        MNG_TEL = 0x1F,
        GSM_NO_GPRS_DATA_RESTART = 0x20,

        // DISPLAY
        DISPLAY_POLLING_TIME = 0x21,
        DISPLAY_ENABLE_TIME = 0x22,
        DISPLAY_AUTOPWRMGM = 0x23,

        MNG_ONLINE_MOD_ON = 0x24,
        /// <summary>
        /// SZENZOR_AKTIV_2 is 0x25 here but 0x15 in the node enums, so map this parameter between
        /// devices by name, not by number.
        /// </summary>
        SZENZOR_AKTIV_2 = 0x25,
    }
    #endregion
}
