/*
 * Names thirteen byte-valued parameter codes, 0x01 to 0x0D, in declaration order without gaps.
 */
namespace TalsaTix.Devices.Infopult
{
    public enum InfopultParameterName : byte
    {
        LOG_MAX_COUNT =0x01,
        LOG_CLOSE_PERIOD_TIME = 0x02,
        LOG_STATUSZ_PERIOD_TIME = 0x03,
        CMD_ALERT_TIME = 0x04,
        STATE_SAVE = 0x05,
        CARD_KEEP_TIME = 0x06,
        ZUMMER_TIME = 0x07,
        TEMPLATE = 0x08,
        KEPERNYO = 0x09,
        /// <summary>
        /// The MM_ID_n codes are 0x0A + n, so MM_ID_0 is 0x0A and MM_ID_3 is 0x0D, the highest
        /// code.
        /// </summary>
        MM_ID_0 = 0x0A,
        MM_ID_1 = 0x0B,
        MM_ID_2 = 0x0C,
        MM_ID_3 = 0x0D,
    };
}
