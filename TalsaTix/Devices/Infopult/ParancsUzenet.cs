/*
 * Gives the Infopult command codes group names by aliasing the shared Command constants. Each
 * entry is a const, so its value is fixed at compile time of the code that uses it and follows
 * Command only on rebuild. Byte entries must fit a byte for the declaration to compile; the uint
 * entries can hold larger codes.
 */
namespace TalsaTix.Devices.Infopult
{
    /// <summary>
    /// Command codes of the Infopult, grouped as InfopultDevice names them. The byte codes are the
    /// device command bytes of Command; the UInt32 ones are PARANCS codes of server commands.
    /// </summary>
    public static class ParancsUzenet
    {
        public static class ANY
        {
            /// <summary>
            /// ID aliases ID_NEW, not the Command.ID byte that KullancsDevice._getID sends.
            /// </summary>
            public const byte ID = Command.ID_NEW;
            public const byte STATUS = Command.STATUS;
            public const byte PING = Command.PING;
        }

        public static class FirstPackage
        {
            public const byte CLEAR = Command.FLASH_TORLES;
            public const byte FLASHWRITE = Command.FLASH_IRAS;
        }

        public static class EljarasParancs
        {
            public const byte BOOT = Command.BOOT_LOADER;
            public const byte RESET = Command.RESET;
        }

        public static class BDNSZConfig
        {
            public const byte GYARI = Command.GYARI_ALLAPOT;
            public const byte INIC = Command.INICIALIZALAS;
            public const byte SETIDO = Command.SET_DATETIME;
            public const uint EPA = Command.SEND_DATAS;
        }

        public static class FirstDirectParancs
        {
            /// <summary>
            /// START and STOP carry the constants that zero the restart count and the sent and
            /// received packet counters; the two file-write entries below carry the relay
            /// constants.
            /// </summary>
            public const byte START = Command.UJRAINDULASOK_SZAMANAK_NULLAZASA;
            public const byte STOP = Command.KULDOTT_FOGADOTT_CSOMAGOK_NULLAZASA;
            public const uint STARTFILEWRITE = Command.RELE_BE;
            public const uint STOPFILEWRITE = Command.RELE_KI;
        }

        public static class Config
        {
            public const byte SETDATA = Command.INFOPULT_SET_DATA;
            public const byte ASYNC_ANSWER = Command.PARAMETER_VALASZ;
        }

        public static class NaploKeres
        {
            public const byte FILENAPLOOLVASAS = Command.NAPLO;
            public const byte GETLOGFILE = Command.GET_NAPLO_BACKUP;
        }

        public static class SetGet
        {
            public const byte SETALLSETTINGS = Command.SET_SETTINGS_ALL;
            public const byte SHORTGETPARAMS = Command.GET_SETTINGS_ALL;
            public const byte SHORTSETPARAM = Command.SET_SETTING;
        }
    }
}
