/*
 * Byte codes 1–24. LOG_MAX_COUNT and LOG_CLOSE_PERIOD_TIME take 1 and 2, as in
 * MunkaidoTerminalParameterName. The DISABLE_ codes start at 3, whereas DISABLE_GSENSOR is 26 in
 * Kullancs3NSParameterName.
 */
namespace TalsaTix.Devices.ZonaVezerlo
{
    public enum ZonaVezerloParameterName : byte
    {
        LOG_MAX_COUNT = 1,
        LOG_CLOSE_PERIOD_TIME = 2,

        DISABLE_GSENSOR = 3,
        DISABLE_TEMP_W1 = 4,
        DISABLE_TEMP_TCN75 = 5,
        DISABLE_LED = 6,
        DISABLE_GPS = 7,
        DISABLE_SD = 8,
        DISABLE_RS485 = 9,

        STRUKTURA_INICIALIZALAS_IDO = 10,

        MM_POLLING_TIME = 11,
        MM_POLLING_PAUSE_TIME = 12,
        MM_MAX_ERROR_COUNT = 13,
        MM_ANALOG_LEVEL = 14,
        MM_LOG_DEBUG = 15,
        MM_LOG_DEBUG_TIME = 16,
        UZEMEN_KIVUL = 17,
        MM_LED_VILLOGAS_SEBESSEG = 18,
        MM_ANALOG_LED_VILLOGAS_TURES = 19,
        MM_PWM_LIGHT = 20,
        KIJELZO_GYARI_SZAM = 21,
        KIJELZO_UZEMMOD = 22,
        MM_ANALOG_FORCE_LEVEL = 23,
        TESZT_UZEM = 24,
    }
}
