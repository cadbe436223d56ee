/*
 * Names seventeen byte-valued parameter codes, 0x01 to 0x11, in order without gaps. The GSM_ block
 * and MNG_TEL use the same names and values, 0x01 to 0x09, as the Kullancs and weather station
 * enums, but each enum is a separate type and needs a cast to convert.
 */
namespace TalsaTix.Devices.GsmAtjelzo
{
    public enum ParameterNameGSMAtjelzo : byte
    {
        GSM_IP_CIM = 0x01,
        GSM_PORT = 0x02,
        GSM_TCP_UDP = 0x03,
        GSM_APN = 0x04,
        GSM_PPP_FELHASZNALO = 0x05,
        GSM_PPP_JELSZO = 0x06,
        GSM_MAX_HIBA_SZAM = 0x07,
        GSM_TOTAL_HIBA_SZAM = 0x08,
        MNG_TEL = 0x09,
        LOG_MAX_COUNT = 0x0A,
        LOG_CLOSE_PERIOD_TIME = 0x0B,
        LOG_STATUSZ_PERIOD_TIME = 0x0C,
        ENIGMA_IP_CIM = 0x0D,
        ENIGMA_PORT = 0x0E,
        ENIGMA_TCP_UDP = 0x0F,
        ENIGMA_KEEP_ALIVE = 0x10,
        ENIGMA_ANSWER_TIMEOUT = 0x11,
    };
}
