namespace TalsaTix.Devices.TalsaTixWeatherStationKisNode
{
    /// <summary>
    /// ESZKOZ_TIPUS id of the family, as the 001 Parser.cs switch uses it.
    /// </summary>
    public static class TalsaTixWeatherStationKisNodeDeviceType
    {
        public const int ID = 71;
    }
}
