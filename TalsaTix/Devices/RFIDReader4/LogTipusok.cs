namespace TalsaTix.Devices.RFIDReader4
{
    /// <summary>
    /// Raw log type codes of the RFID Reader4 records. The values are the case literals of the
    /// record classes (1 to 3 reset, 7 time set, 9 debug, 10 seconds offset, 20 status, 80 button,
    /// 100, 101, 102, 110, 120, 125 card events) and the device type 34 map of LogType.
    /// </summary>
    public enum LogTipusok : byte
    {
        ResetCold = 1,
        ResetWarm = 2,
        ResetHandshake = 3,
        DatumIdoBeallit = 7,
        DEBUG = 9,
        NapValtas = 10,
        RFIDReader4Status = 20,
        GombLenyomva = 80,
        NemEnged = 100,
        Tiltott = 101,
        Azonosítatlan = 102,
        Engedelyezett = 110,
        NemRegisztraltKartyaCsoport = 120,
        NyitvatartasonKivul = 125
    }

    /// <summary>
    /// Serult codes of a log file that could not be read, the same values as LogError.
    /// </summary>
    public enum ErrorCimke : byte
    {
        LogHibaAzAdatHibasCRC = LogError.CRCError,
        LogHibaNemKepviselhetoAzido = LogError.FileInterpretingError
    }
}
