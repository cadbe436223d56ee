using TalsaTix.HelperLibrary;

namespace TalsaTix.Log
{
    /// <summary>
    /// Infopult log record types that InfopultDevice acts on when it stores a log file.
    /// </summary>
    public static class LogIndetifier
    {
        public enum FirstLogMessage : byte
        {
            RESETSTART = (byte)Enum_LOG_TIPUS.RESET_NORMAL
        }

        /// <summary>
        /// Card records, which carry a PacketKartya.
        /// </summary>
        public enum KartyaFizikai : byte
        {
            RFID = (byte)Enum_LOG_TIPUS.KARTYA_BEOLVASAS,
            RFIDV = (byte)Enum_LOG_TIPUS.KARTYA_ELFOGADAS
        }
    }
}
