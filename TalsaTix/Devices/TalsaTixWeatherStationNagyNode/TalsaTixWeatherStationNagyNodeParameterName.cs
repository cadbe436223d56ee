/*
 * Names this node's byte-valued parameter codes, 0x01 to 0x15, matching the KisNode enum member
 * for member, in both names and values.
 */
namespace TalsaTix.Devices.TalsaTixWeatherStationNagyNode
{
    #region Enums
    public enum TalsaTixWeatherStationNagyNodeParameterName : byte
    {
        //LORA parameters:
        LORA_CHANNEL = 0x01,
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
        /// 0x15 is the last code, so a new member takes 0x16. Adding the same member to KisNode
        /// keeps the two lists identical.
        /// </summary>
        SZENZOR_AKTIV_2 = 0x15,
    }
    #endregion
}
