using TalsaTix.DatabaseManager.Entities;
using TalsaTix.Devices;

namespace TalsaTix.GlobalConstants
{
    /// <summary>
    /// Command bytes and log record types of the RFID terminal. The command bytes are those of
    /// Command; the log types are the codes its BaseLogPacket reads (1 sleep, 2 wake, 3 reset,
    /// 110, 120 and 125 card entry, exit and passage).
    /// </summary>
    public enum RFIDTerminalPacketType : byte
    {
        RFIDTERMINAL_PT_BOOT = 2,
        RFIDTERMINAL_PT_REBOOT = 3,
        RFIDTERMINAL_PT_RESET = Command.RESET,
        RFIDTERMINAL_PT_GYARI = Command.GYARI_ALLAPOT,
        RFIDTERMINAL_PT_INIC = Command.INICIALIZALAS,
        RFIDTERMINAL_PT_LOG_FILE_W_FI = Command.NAPLO,
        RFIDTERMINAL_PT_LOG_FILE_PACKET_WFI = Command.NAPLO,
        RFIDTERMINAL_PT_DATA_WF = Command.RFID_TERMINAL_SET_MOZGAS_JOGCIM,
        RFIDTERMINAL_PT_ID_SR = 69,
        RFIDTERMINAL_PT_ID_HARDCODED = 175,
        RFIDTERMINAL_PT_KARTYA_BEJELENTKEZES_WMI = LogType.BELEPES,
        RFIDTERMINAL_PT_KARTYA_KIJELENTKEZES_WMI = LogType.KILEPES,
        RFIDTERMINAL_PT_KARTYA_ATHALADAS_WMI = LogType.ATHALADAS
    }

    /// <summary>
    /// PARANCS codes that only clear server-side counters.
    /// </summary>
    public enum BabilonPacketType : uint
    {
        BABILON_PT1_NULLAZAS = Command.UJRAINDULASOK_SZAMANAK_NULLAZASA,
        BABILON_PT1_KULDOTT_FOGADOTT = Command.KULDOTT_FOGADOTT_CSOMAGOK_NULLAZASA
    }

    /// <summary>
    /// PARANCS code that sends the movement titles to the terminal's screen.
    /// </summary>
    public enum RFIDTerminalScreens : uint
    {
        JOGCIMVALTOZAS = Command.SEND_MOZGAS_JOGCIM
    }

    public static class Enums
    {
        /// <summary>
        /// Transaction event types of the terminal, the values of TranzakcioEsemenyTipusEnum.
        /// </summary>
        public enum TranzakcioEsemenyTipus : byte
        {
            VENDEG_BELEPES = (byte)TranzakcioEsemenyTipusEnum.Belepes,
            VENDEG_ATHALADAS = (byte)TranzakcioEsemenyTipusEnum.Athaladas,
            VENDEG_KILEPES = (byte)TranzakcioEsemenyTipusEnum.Kilepes
        }
    }
}
