namespace TalsaTix.Devices.TalsaTixWeatherStationBazis
{
    /// <summary>
    /// ESZKOZ_TIPUS id of the family, as the 001 Parser.cs switch uses it.
    /// </summary>
    public static class TalsaTixWeatherSationBazisDeviceType
    {
        public const int ID = 73;
    }
}
