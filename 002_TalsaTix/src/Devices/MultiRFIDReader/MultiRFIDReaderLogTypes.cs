namespace TalsaTix.Devices.MultiRFIDReader
{
    /// <summary>
    /// Raw log type codes read by BaseLogPacket. 9, 12 and 19 are the status records that
    /// MultiRFIDReaderDevice books as entry, exit and check; 10 moves the time base of the records
    /// after it (SEC_OFFSET_EXT in LogType).
    /// </summary>
    public static class LogTypes
    {
        public const byte RESET = 1;
        public const byte RESET2 = 2;
        public const byte DEBUG = 6;
        public const byte RESP_LE_H = 9;
        public const byte MULTIIDO = 10;
        public const byte RESP_BE_H = 12;
        public const byte KORDON_ERROR = 15;
        public const byte RESP_KORDON_ERROR = 16;
        public const byte RESP_ALRAM_N = 19;
        public const byte ALTALANOS_LOG = 100;
        public const byte KORDON_OPEN = 101;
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
