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
            SEND_UDS_LOCAL = 1, // Command.UJRAINDULASOK_SZAMANAK_NULLAZASA
            RESET_KFB_LOCAL = 5, // Command.KULDOTT_FOGADOTT_CSOMAGOK_NULLAZASA
            READ_LOG = 48, // Command.NAPLO
            RESET_NEXT_BOOT = 32, // Command.RESET
            RESTORE_FACTORY_STATE = 34, // Command.GYARI_ALLAPOT
            INIC = 36, // Command.INICIALIZALAS
            OFF = 38, // Command.OFF
            SLEEP = 40, // Command.SLEEP
            KEEP = 42, // Command.KEEP
            SET_PARAMETERS_VERSION = 64, // Command.SET_SETTING
            SET_PARAMETERS = 68, // Command.SET_SETTINGS_ALL
            GET_PARAMETERS = 70, // Command.GET_SETTINGS_ALL
            TIME = 72, // Command.SET_DATETIME
            ASZYNC_PARAMS_VERSION = 90, // Command.PARAMETER_VALASZ
            PING = 240, // Command.PING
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
