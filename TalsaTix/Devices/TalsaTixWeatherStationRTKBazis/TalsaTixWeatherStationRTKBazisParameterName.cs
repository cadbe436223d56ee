/*
 * Names this base station's byte-valued parameter codes, 0x01 to 0x0C, in declaration order
 * without gaps.
 */
namespace TalsaTix.Devices.TalsaTixWeatherStationRTKBazis
{
    #region Enums
    public enum TalsaTixWeatherStationRTKBazisParameterName : byte
    {
        // LORA parameters:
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

        // MANAGEMENT parameters:
        MNG_RADIO_STATE_TIME = 0x0B,
        /// <summary>
        /// MNG_RADIO_STATE_TIME is 0x0B here and MNG_RADIO_PERIOD_TIME is 0x0C, but the Bazis and
        /// node enums use 0x0F and 0x10 for the same names. Only codes 0x01 to 0x0A line up with
        /// those enums.
        /// </summary>
        MNG_RADIO_PERIOD_TIME = 0x0C,
    }
    #endregion
}
