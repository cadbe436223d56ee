namespace TalsaTix.Devices.TalsaTixWeatherStationCommon
{
    /// <summary>
    /// Bits of the measure packets' sensor state and error words, in the order UCBeallitasSzenzorAktiv
    /// reads and writes SZENZOR_AKTIV (bit 6 VIN and bit 10 pressure are not checked here).
    /// </summary>
    public enum SzenzorAllapotBit
    {
        VW_1 = 1 << 0,
        VW_2 = 1 << 1,
        VW_3 = 1 << 2,
        LWm = 1 << 3,
        SoilTStatus = 1 << 4,
        SlrW = 1 << 5,
        WindDir = 1 << 7,
        Rain = 1 << 8,
        WindSpeed = 1 << 9,
        AirTStatus = 1 << 11,
        AirTHygroStatus = 1 << 12
    }

    /// <summary>
    /// Sensor fault bits of the derived data (HibaPC), the same bits WeatherStationDevice sets as
    /// literals; a wind speed fault sets both WS_ms and WindSpeed.
    /// </summary>
    public enum HibaSzenzor : long
    {
        AirTStatus = 1,
        Rain = 2,
        WindDir = 4,
        WS_ms = 8,
        WindSpeed = 16,
        AirTHygroStatus = 32,
        SlrW = 64,
        SoilTStatus = 128,
        VW_1 = 256,
        VW_2 = 512,
        VW_3 = 1024,
        LWMStatus = 2048
    }
}
