namespace TalsaTix.Devices.TalsaTixWeatherStationCommon
{
    /// <summary>
    /// Sensor bits of the SZENZOR_AKTIV word and of the measure packets' sensor state and error
    /// words, in the bit order UCBeallitasSzenzorAktiv reads and writes them.
    /// </summary>
    public enum Masures
    {
        piranosw = 1 << 5,
        battv = 1 << 6,
        analogwindir = 1 << 7,
        impraingout5mm = 1 << 8,
        impwind = 1 << 9,
        bmePressure = 1 << 10,
        temperature = 1 << 11,
        relhumidity = 1 << 12,
        temperature2 = 1 << 13,
        relhumidity2 = 1 << 14
    }
}
