namespace TalsaTix.Devices.RTKSentinelRemoteCan
{
    /// <summary>
    /// Raw log record types of the RTK Sentinel remote CAN device, as its BaseLogPacket picks the
    /// payload for them.
    /// </summary>
    public static class Constants
    {
        public const byte RESETPACKETRekordIDVal = LogType.RESET;
        public const byte RESETPACKETRekordId = LogType.FACTORY;
        public const byte RESETPACKETRekordIdFileId = LogType.INIC;
        public const byte PACKETDATUMIDOJEL = LogType.TIME_CHANGED;
        public const byte DEBUGPACKET = LogType.DEBUG;
    }

    /// <summary>
    /// The same types as stored in the LOG_TIPUS column (the common block keeps its numbers).
    /// </summary>
    public static class DatabaseDict
    {
        public enum NaploRekordTipusok
        {
            ResetPacketRekordIDVal = LogType.RESET,
            ResetPacketRekordId = LogType.FACTORY,
            ResetPacketRekordIdFileIndex = LogType.INIC,
            DATUM_IDO = LogType.TIME_CHANGED
        }
    }
}
