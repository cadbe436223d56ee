namespace TalsaTix.Devices.Kullancs3NS
{
    /// <summary>
    /// Command bytes of the Kullancs3NS protocol (the shared Command numbers). SEND_UDS_LOCAL and
    /// RESET_KFB_LOCAL are carried out by the server alone: they zero the restart and the packet
    /// counters.
    /// </summary>
    public static class BaseCommand
    {
        public enum ENUM : byte
        {
            SEND_UDS_LOCAL = Command.UJRAINDULASOK_SZAMANAK_NULLAZASA,
            RESET_KFB_LOCAL = Command.KULDOTT_FOGADOTT_CSOMAGOK_NULLAZASA,
            READ_LOG = Command.NAPLO,
            RESET_NEXT_BOOT = Command.RESET,
            RESTORE_FACTORY_STATE = Command.GYARI_ALLAPOT,
            INIC = Command.INICIALIZALAS,
            OFF = Command.OFF,
            SLEEP = Command.SLEEP,
            KEEP = Command.KEEP,
            SET_PARAMETERS_VERSION = Command.SET_SETTING,
            SET_PARAMETERS = Command.SET_SETTINGS_ALL,
            GET_PARAMETERS = Command.GET_SETTINGS_ALL,
            TIME = Command.SET_DATETIME,
            ASZYNC_PARAMS_VERSION = Command.PARAMETER_VALASZ,
            PING = Command.PING,
        }
    }

    /// <summary>
    /// Raw log types the Kullancs3NS server logic acts on (see BaseLogPacket's payload cases).
    /// </summary>
    public static class Kullancs3NSLogType
    {
        public enum Enum : byte
        {
            UNEXPECTED_RESET = 0x06,
            HARDWARE_START = 0x14,
            TAXI_AZONOSITO_BELEPES = 0x66,
        }
    }
}
