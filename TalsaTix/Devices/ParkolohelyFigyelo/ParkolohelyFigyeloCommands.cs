namespace TalsaTix.Devices.ParkolohelyFigyelo
{
    /// <summary>
    /// PARANCS code that writes the monitor's settings; the settings-all code of Command.
    /// </summary>
    public enum ParkolohelyFigyeloProxyCommand : byte
    {
        SETTINGS_SET = Command.SET_SETTINGS_ALL
    }

    /// <summary>
    /// Device command bytes for reading and writing the whole settings packet.
    /// </summary>
    public static class Commands
    {
        public enum General : byte
        {
            GET_PARAMETER = Command.GET_SETTINGS_ALL,
            SET_PARAMETER = Command.SET_SETTINGS_ALL
        }
    }

    /// <summary>
    /// The settings-version write: command SET_SETTING whose first data byte is 0, followed by the
    /// version, as the other readers send it.
    /// </summary>
    public enum RSUCommand : byte
    {
        BEALLITAS_COMMAND = Command.SET_SETTING
    }

    public enum BeallitasCommand : byte
    {
        VERZIO_SET = 0
    }

    /// <summary>
    /// Display packet that carries the device information.
    /// </summary>
    public enum DisplayDBCommand : byte
    {
        DEVICE_INFORMATION = 2
    }

    /// <summary>
    /// Parameter index of the out-of-service setting written to a zone controller's BEALLITAS
    /// row (ZonaVezerloParameterName.UZEMEN_KIVUL).
    /// </summary>
    public enum DeviceParameterType
    {
        PARKOLOHELY_FIGYELO = (int)ZonaVezerlo.ZonaVezerloParameterName.UZEMEN_KIVUL
    }

    /// <summary>
    /// Parameter indexes of the out-of-service settings written to BEALLITAS_PC rows: the parking
    /// monitor's own flag, and the totem display's flag.
    /// </summary>
    public enum PCParameterType
    {
        DEFAULT = (int)ParameterNamePC.PF_UZEMEN_KIVUL,
        TOTEM_OSZLOP = (int)ParameterNamePC.UZEMEN_KIVUL
    }
}
