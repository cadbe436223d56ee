namespace TalsaTix.Devices.TalsaTixWeatherStationKisNode
{
    /// <summary>
    /// Notifications the small node raises, as the LogType notification codes (they key the fault
    /// list and the ERTESITES rows).
    /// </summary>
    public static class EarszolEvent
    {
        public const int FenyerzekeloValtozas = LogType.FENYERZEKELO_BE;
        public const int FenyerzekeloNormal = LogType.FENYERZEKELO_KI;
        public const int AllomasDold = LogType.ALLOMAS_DOLES_BE;
        public const int AllomasNormal = LogType.ALLOMAS_DOLES_KI;
        public const int SenzorHiba = LogType.SZENZOR_HIBA_BE;
        public const int SenzorJohet = LogType.SZENZOR_HIBA_KI;
    }
}
