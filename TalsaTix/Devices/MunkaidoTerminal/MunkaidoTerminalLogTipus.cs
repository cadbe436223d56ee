namespace TalsaTix.Devices.MunkaidoTerminal
{
    /// <summary>
    /// Raw log type codes of the working-time terminal records, read by BaseLogPacket. The values
    /// follow the device type 63 map of LogType (1 to 3 reset, 7 time set, 9 debug, 10 seconds
    /// offset, 20 status, 80 button, 100, 101, 102, 110, 120, 125 card events).
    /// </summary>
    public enum enmLogTipus : byte
    {
        PowerReset = 1,
        Watchdog = 2,
        ProgramStarted = 3,
        DatumIdoValtozas = 7,
        DebugMode = 9,
        IdoEltolas = 10,
        MunkaidoTerminalStatusData = 20,
        GombNyomas = 80,
        KivetelesKartyaAdat = 100,
        MunkalapIndul = 101,
        Jelenlevo = 102,
        Belepes = 110,
        Kilepes = 120,
        Athaladas = 125
    }

    /// <summary>
    /// Serult codes of a log file that could not be read, the same values as LogError.
    /// </summary>
    public enum enmLogResult : byte
    {
        ErrorDataCRC = LogError.CRCError,
        ErrorToBytes = LogError.FileInterpretingError
    }

    /// <summary>
    /// The same raw codes under the names the stored record uses.
    /// </summary>
    public static class PacketLogTipus
    {
        public static class LogType
        {
            public const byte Cold = (byte)enmLogTipus.PowerReset;
            public const byte Warm = (byte)enmLogTipus.Watchdog;
            public const byte Start = (byte)enmLogTipus.ProgramStarted;
            public const byte DatumIdo = (byte)enmLogTipus.DatumIdoValtozas;
            public const byte Debug = (byte)enmLogTipus.DebugMode;
            public const byte FullStatus = (byte)enmLogTipus.MunkaidoTerminalStatusData;
            public const byte Gomb = (byte)enmLogTipus.GombNyomas;
            public const byte Ervenytelen = (byte)enmLogTipus.KivetelesKartyaAdat;
            public const byte AdottZarasAzonosito = (byte)enmLogTipus.MunkalapIndul;
            public const byte Leolvasas = (byte)enmLogTipus.Jelenlevo;
            public const byte Ervenyes = (byte)enmLogTipus.Belepes;
            public const byte AjtoNyitva = (byte)enmLogTipus.Kilepes;
            public const byte ReleAktiv = (byte)enmLogTipus.Athaladas;
        }
    }

    /// <summary>
    /// Device type id of the terminal, as keyed in LogType.
    /// </summary>
    public static class KodTablaElem
    {
        public static class Eszkoz_tipus_ID
        {
            public const int MUNKAIDO_TERMINAL = 63;
        }
    }
}
