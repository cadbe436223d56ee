/*
 * Byte codes 1–9, numbered like the first nine members of several other device parameter enums.
 */
namespace TalsaTix.Devices.SMSKuldo
{
    public enum SMSKuldoParameterName : byte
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
    }
}
