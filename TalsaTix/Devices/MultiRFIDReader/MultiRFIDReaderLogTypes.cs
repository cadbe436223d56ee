namespace TalsaTix.Devices.MultiRFIDReader
{
    /// <summary>
    /// Raw log type codes read by BaseLogPacket, in the code space of the device type 9 map of
    /// LogType: 1 and 2 reset, 9 debug, 10 moves the time base of the records after it
    /// (SEC_OFFSET_EXT); the status records 110, 120 and 125 are the entry, exit and passage that
    /// MultiRFIDReaderDevice books; 100 and 101 carry a card number.
    /// </summary>
    public static class LogTypes
    {
        public const byte RESET = LogType.RESET;
        public const byte RESET2 = LogType.FACTORY;
        public const byte DEBUG = LogType.DEBUG;
        public const byte MULTIIDO = LogType.SEC_OFFSET_EXT;
        public const byte ALTALANOS_LOG = LogType.KARTYA_ERVENYTELEN;
        public const byte KORDON_OPEN = LogType.KARTYA_TILTVA_JOG;
        public const byte KORDON_ERROR = LogType.KARTYA_ERKEZETT;
        public const byte RESP_LE_H = LogType.BELEPES;
        public const byte RESP_KORDON_ERROR = 111;
        public const byte RESP_BE_H = LogType.KILEPES;
        public const byte RESP_ALRAM_N = LogType.ATHALADAS;
    }

    /// <summary>
    /// WriteIndex of a log file header that has no file behind it.
    /// </summary>
    public static class LogFilesHandler
    {
        public const ushort EMPTY_CODE = 0xFFFF;
    }

    /// <summary>
    /// Entry identifier sent when the reader could not identify the tag.
    /// </summary>
    public enum MultiRFIDReaderTag
    {
        MUTIRFID_UNKNOWNTAG = 0
    }
}

namespace TalsaTix.Devices.MultiRFIDReader.Enums
{
    /// <summary>
    /// Log types as the server books them, the same codes as LogTypes.
    /// </summary>
    public enum LogTipus
    {
        STARTUP = LogTypes.RESET,
        INIC = LogType.INIC,
        ERROREVENT = LogType.ERROR_CHANGED,
        MULTI_OLVASAS_UGYFELRE_VAR = LogTypes.RESP_LE_H,
        MULTI_OLVASAS_UGYFELRE_VAR_VEGE = LogTypes.RESP_BE_H,
        MUTI_OLVASAS_ATHALADAS = LogTypes.RESP_ALRAM_N,
        MRFR_LOG_HIBAS_BELEPTETES = LogTypes.ALTALANOS_LOG,
        MRFR_LOG_HOZZAFERES = LogTypes.KORDON_OPEN,
        JELOLONAPLOFILE = LogType.JELOLO
    }
}
