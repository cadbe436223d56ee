/*
 * Byte codes 1–16. Codes 1–9 match SMSKuldoParameterName, but LOG_MAX_COUNT is 10 here and 18 in
 * Kullancs3ParameterName.
 */
namespace TalsaTix.Devices.RTKSentinelRemoteCan
{
    public enum RTKSentinelRemoteCanParameterName : byte
    {
        GSM_IP_CIM = 1,
        GSM_PORT = 2,
        GSM_TCP_UDP = 3,
        GSM_APN = 4,
        GSM_PPP_FELHASZNALO = 5,
        GSM_PPP_JELSZO = 6,
        GSM_MAX_HIBA_SZAM = 7,
        GSM_TOTAL_HIBA_SZAM = 8,

        MNG_TEL = 9,

        LOG_MAX_COUNT = 10,
        LOG_CLOSE_PERIOD_TIME = 11,
        LOG_STATUSZ_PERIOD_TIME = 12,

        RIASZTAS_SMS = 13,
        TEMPLATE = 14,
        RIASZTAS = 15,
        UZEMMOD_TIMEOUT = 16,
    }
}
