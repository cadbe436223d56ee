namespace TalsaTix.Devices.TalsaTixWeatherStation
{
    /// <summary>
    /// ESZKOZ_TIPUS id of the family, as the 001 Parser.cs switch uses it.
    /// </summary>
    public static class TalsaTixWeatherStationDeviceType
    {
        public const int ID = 54;
    }
}
