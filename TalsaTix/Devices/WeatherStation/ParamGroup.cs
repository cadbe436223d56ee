namespace TalsaTix.Devices.WeatherStation
{
    /// <summary>
    /// Parameter groups of WeatherStationParameters, numbered as in ParameterGroups.
    /// </summary>
    public static class ParamGroup
    {
        public const int Kommunikacio = ParameterGroups.Kommunikacio;
        public const int Menezsment = ParameterGroups.Menedzsment;
        public const int Log = ParameterGroups.Log;
        public const int CR1000 = ParameterGroups.CR1000;
    }
}
