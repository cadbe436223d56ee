/*
 * Byte codes 1–18, identical member for member to RFIDTerminalParameterName. A change to one enum
 * does not change the other.
 */
namespace TalsaTix.Devices.MunkaidoTerminal
{
    public enum MunkaidoTerminalParameterName : byte
    {
        LOG_MAX_COUNT = 1,
        LOG_CLOSE_PERIOD_TIME = 2,
        LOG_STATUSZ_PERIOD_TIME = 3,

        LED_VILLOGAS = 4,
        KARTYA_MEGTARTAS_IDEJE = 5,
        FUNKCIO = 6,
        RELE_IDO = 7,
        ZUMMER_IDO_OK = 8,
        ZUMMER_IDO_HIBA = 9,
        KEPERNYO_IDO_OK = 10,
        KEPERNYO_IDO_HIBA = 11,
        SOROS_PORT_SEBESSEG = 12,
        UZEMMOD = 13,
        SZINKRONIZALAS = 14,
        RELE_INVERTALAS = 15,
        TEMPLATE = 16,
        VILAGITAS_IDO = 17,
        MENU_IDO = 18,
    }
}
