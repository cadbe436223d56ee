namespace TalsaTix.Devices.TalsaTixWeatherStation
{
    /// <summary>
    /// Raw log record types of the weather station (device type 54), as LogType maps them.
    /// </summary>
    public enum LogTipusok : byte
    {
        Reset = LogType.RESET,
        GyariAllapot = LogType.FACTORY,
        Inic = LogType.INIC,
        DatumIdo = LogType.TIME_CHANGED,
        Debug = LogType.DEBUG,
        SecOffset = LogType.SEC_OFFSET_EXT,
        WeatherMeasure = LogType.TALSATIX_WEATHER_STATION_MERES_130
    }

    /// <summary>
    /// The same raw types under the names the stored log rows are read with.
    /// </summary>
    public enum TalsaTixWeatherStationLogTipus
    {
        TurnOnLog = LogType.RESET,
        TurnOnSoftwareResetLog = LogType.FACTORY,
        TurnOnWatchdogResetLog = LogType.INIC,
        SetDatumIdo = LogType.TIME_CHANGED,
        Debugg = LogType.DEBUG
    }

    /// <summary>
    /// Log file damage codes (LogFileWithFileId.Serult): the common log file uses 5 when the
    /// records cannot be unpacked.
    /// </summary>
    public enum LogHibak : byte
    {
        Nincs = 0,
        FileAnalizalasHiba = 5
    }
}
