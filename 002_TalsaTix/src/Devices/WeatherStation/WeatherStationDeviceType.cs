namespace TalsaTix.Devices.WeatherStation
{
    /// <summary>
    /// ESZKOZ_TIPUS id of the family, as the 001 Parser.cs switch uses it.
    /// </summary>
    public static class WeatherStationDeviceType
    {
        public const int ID = 46;
    }
}
