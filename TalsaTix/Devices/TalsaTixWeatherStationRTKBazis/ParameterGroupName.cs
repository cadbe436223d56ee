namespace TalsaTix.Devices.TalsaTixWeatherStationRTKBazis
{
    /// <summary>
    /// Parameter groups of TalsaTixWeatherStationRTKBazisParameters, numbered as in ParameterGroups.
    /// </summary>
    public enum ParameterGroupName
    {
        RADIO = ParameterGroups.Radio,
        LOGGER = ParameterGroups.Logger,
        BASE = ParameterGroups.Base
    }
}
