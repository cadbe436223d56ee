/*
 * Byte-sized parameter codes 1–30, plus uint constants 0–4 in a separate static class. Because the
 * enum's base type is byte, any added code must stay at or below 255. Casting an undefined byte to
 * this enum still succeeds, so use Enum.IsDefined where only listed codes are valid.
 */
namespace TalsaTix.Devices.Kullancs3
{
    public enum Kullancs3ParameterName : byte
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
        MNG_WAKE_PERIOD_TIME = 10,
        MNG_ACTIVE_PERIOD_TIME = 11,
        MNG_SLEEP_PERIOD_TIME = 12,
        MNG_STANDBY_PERIOD_TIME = 13,
        GSM_ON_PERIOD_TIME = 14,
        GSM_OFF_PERIOD_TIME = 15,
        MNG_OFF_MODE = 16,
        MNG_ONLINE_MOD_ON = 17,

        LOG_MAX_COUNT = 18,
        LOG_CLOSE_PERIOD_TIME = 19,
        LOG_STATUSZ_PERIOD_TIME = 20,
        LOG_MERES_PERIOD_TIME = 21,

        GSENS_TRESHOLD = 22,
        GSENS_DEBOUNCE = 23,
        GSENS_PERIOD = 24,
        MOZGAS_RIASZTAS_FENNTARTASI_IDO = 25,
        MNG_GPS_RESET_PERIOD_TIME = 26,
        RIASZTAS_SMS = 27,
        TEMPLATE = 28,
        RIASZTAS = 29,
        RFID_KIKAPCSOLAS_KESLETETES = 30,
    }

    /// <summary>
    /// These are plain uint constants, not enum members, so nothing limits a value to 0–4 at
    /// compile time.
    /// </summary>
    public static class Kullancs3TemplateTipus
    {
        public const uint TESZT = 0;
        public const uint NYOMKOVETO = 1;
        public const uint NYOMKOVETO_HOMERO_SZINTJEL = 2;
        public const uint ROUTER = 3;
        public const uint NYOMKOVETO_RFID = 4;
    }
}
