namespace TalsaTix.Devices.TalsaTixWeatherStationNagyNode
{
    /// <summary>
    /// ESZKOZ_TIPUS id of the family, as the 001 Parser.cs switch uses it.
    /// </summary>
    public static class TalsaTixWeatherStationNagyNodeDeviceType
    {
        public const int ID = 72;
    }
}
