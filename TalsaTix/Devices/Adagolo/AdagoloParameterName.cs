/*
 * Names nine byte-valued parameter codes, 0x01 to 0x09, with each value used once.
 */
namespace TalsaTix.Devices.Adagolo
{
    public enum AdagoloParameterName : byte
    {
        MM_ID_0 = 0x01,
        MM_ID_1 = 0x02,
        DIV_RATE = 0x03,
        FUELING_PER_TIME = 0x04,
        TIMER_CLK = 0x05,
        TIMER_VALUE = 0x06,
        FUELING_MIN_TIME = 0x07,
        /// <summary>
        /// MM_ID_2 is 0x08, not next to MM_ID_1 at 0x02, so MM_ID_n codes cannot be found by adding
        /// n to MM_ID_0.
        /// </summary>
        MM_ID_2 = 0x08,
        FUELING_MIN_FREQ = 0x09,
    };
}
