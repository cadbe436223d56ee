namespace TalsaTix.Devices.TalsaTixWeatherStationNagyNode
{
    /// <summary>
    /// Notifications the large node raises, as the LogType notification codes (they key the fault
    /// list and the ERTESITES rows); the station alarm is the tilt alarm the settings switch on.
    /// </summary>
    public static class ErrorType
    {
        public const int LOGNET_ALLOMASRAJOTT_ID = LogType.ALLOMAS_DOLES_BE;
        public const int LOGNET_ALLOMASRAJONNAN_ID = LogType.ALLOMAS_DOLES_KI;
        public const int SZENZOR_SZENZORHIBA_ID = LogType.SZENZOR_HIBA_BE;
        public const int SZENZOR_SZENZORHIBAVEGE_ID = LogType.SZENZOR_HIBA_KI;
    }
}
