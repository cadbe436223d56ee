namespace TalsaTix.Devices.TalsaTixWeatherStationRTKBazis
{
    /// <summary>
    /// ESZKOZ_TIPUS id of the family, as the 001 Parser.cs switch uses it.
    /// </summary>
    public static class TalsaTixWeatherStationRTKBazisDeviceType
    {
        public const int ID = 70;
    }
}
